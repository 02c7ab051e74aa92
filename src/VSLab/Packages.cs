using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.FSharp.Core;

namespace VSLab
{
    /// <summary>
    /// VSLab packages: assemblies holding subclasses of Package, cached in the global and the user package folder.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Packages
    {
        [Serializable]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public abstract class Package
        {
            /// <summary>Opens the package's namespaces in F# Interactive.</summary>
            public virtual void OpenNames()
            {
            }
        }

        public static string InstallDir
        {
            get { return StartupCode.Packages.InstallDir; }
        }

        public static string GlobalPackageDir
        {
            get { return StartupCode.Packages.InstallPackagesDir; }
        }

        public static string UserPackageDir
        {
            get { return StartupCode.Packages.UserPackagesDir; }
        }

        public static Dictionary<string, bool> PackageStates
        {
            get { return StartupCode.Packages.PackageStates; }
        }

        /// <summary>
        /// Only concrete subclasses, since LoadPackages instantiates each one.
        /// </summary>
        internal static Type[] PackageTypes(Assembly assembly)
        {
            return assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Package)) && !t.IsAbstract).ToArray();
        }

        /// <summary>True when the file loads as an assembly holding a subclass of Package.</summary>
        public static bool CheckPackage(string path)
        {
            try
            {
                // Any failure counts as "not a package", including files that are not .NET
                // assemblies.
                return PackageTypes(Assembly.LoadFrom(path)).Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Loads the packages of the global and then the user folder and opens their names.</summary>
        public static void LoadPackages()
        {
            // The global folder comes first, so the user packages' OpenNames run after the global
            // ones.
            foreach (string dir in new string[] { GlobalPackageDir, UserPackageDir })
            {
                foreach (string file in Directory.GetFiles(dir, "*.dll"))
                {
                    if (CheckPackage(file))
                    {
                        // LoadFrom on the same path hands back the assembly CheckPackage already
                        // loaded.
                        foreach (Type t in PackageTypes(Assembly.LoadFrom(file)))
                            ((Package)Activator.CreateInstance(t)).OpenNames();
                        // Only files holding packages get an entry; the other DLLs get none.
                        PackageStates[file] = true;
                    }
                }
            }
        }
    }
}
