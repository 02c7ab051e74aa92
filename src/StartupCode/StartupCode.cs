/*
 * Three static classes set up shared state in their static constructors, which run once, on first
 * use of each class. One installs the hidden-function populator, one resets environment data and
 * default options and records user folders, and one records package folders and an empty
 * package-state map. The classes that record folders also create their user directory when it is
 * missing.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace StartupCode
{
    /// <summary>
    /// Registers the function which builds the packages' synorexs.
    /// </summary>
    internal static class Synorexs
    {
        static Synorexs()
        {
            // The populator is stored in a shared static field, so every later reader of that
            // field gets this one instance.
            global::VSLab.Environment.populateHiddenFun = new global::VSLab.Synorexs.HiddenFunPopulator();
        }
    }

    /// <summary>
    /// Global state of the VSLab environment.
    /// </summary>
    internal static class Environment
    {
        internal static readonly List<UserControl> LoadedControls;
        internal static readonly string UserDataRoot;
        internal static readonly string RoamingAppDataPath;

        static Environment()
        {
            global::VSLab.Environment.DatiOK = 0;
            global::VSLab.Environment.DatiConPriorita = null;
            LoadedControls = new List<UserControl>();
            global::VSLab.Environment.Options = new global::VSLab.Environment.EnvironmentOptions();
            RoamingAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            // Each backslash is swapped for the platform separator, so on a system using '/', a
            // trailing "\" becomes "/".
            UserDataRoot = (global::VSLab.Environment.CommonVSLabApplicationData + "\\Valravio\\VSLab\\").Replace('\\', Path.DirectorySeparatorChar);
            // The check skips creation when the folder exists; CreateDirectory also makes any
            // missing parent folders.
            if (!Directory.Exists(global::VSLab.Environment.VSLabUserDataDir))
            {
                Directory.CreateDirectory(global::VSLab.Environment.VSLabUserDataDir);
            }
        }
    }

    /// <summary>
    /// Package folders and the state of each package.
    /// </summary>
    internal static class Packages
    {
        internal static readonly Dictionary<string, bool> PackageStates;
        internal static readonly string InstallPackagesDir;
        internal static readonly string InstallDir;
        internal static readonly string UserPackagesDir;

        static Packages()
        {
            // The map starts empty, with no package states.
            PackageStates = new Dictionary<string, bool>();
            InstallDir = global::VSLab.Environment.VSLabInstallDir();
            InstallPackagesDir = (global::VSLab.Packages.InstallDir + "packages\\").Replace('\\', Path.DirectorySeparatorChar);
            UserPackagesDir = (global::VSLab.Environment.VSLabUserDataDir + "packages\\").Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(global::VSLab.Packages.UserPackageDir))
            {
                Directory.CreateDirectory(global::VSLab.Packages.UserPackageDir);
            }
        }
    }
}
