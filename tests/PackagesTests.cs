/*
 * Calls the Packages and VSLab.Environment API in the test process. It checks which files count as
 * packages, where the install, global and user package folders lie, and what LoadPackages runs and
 * records when the user folder holds one package and one non-package file.
 */
using System;
using System.IO;
using VSLab;
using Xunit;

namespace Tests
{
    public class PackagesTests
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(PackagesTests).Assembly.Location);

        [Fact]
        public void OnlyAnAssemblyHoldingAPackageIsAPackage()
        {
            string text = Path.GetTempFileName();
            Assert.True(Packages.CheckPackage(Path.Combine(Bin, "VSLab.dll")));
            Assert.False(Packages.CheckPackage(Path.Combine(Bin, "FSharp.Core.dll")));
            // An empty temporary file and a missing path are both answered with false rather than
            // an exception.
            Assert.False(Packages.CheckPackage(text));
            Assert.False(Packages.CheckPackage(Path.Combine(Bin, "missing.dll")));
        }

        [Fact]
        public void PackageFoldersStandInTheirFolders()
        {
            char sep = Path.DirectorySeparatorChar;
            Assert.Equal(Bin + sep, VSLab.Environment.VSLabInstallDir());
            Assert.Equal(Bin + sep + "packages" + sep, Packages.GlobalPackageDir);
            Assert.Equal(VSLab.Environment.VSLabUserDataDir + "packages" + sep, Packages.UserPackageDir);
            Assert.StartsWith(VSLab.Environment.CommonVSLabApplicationData + sep, VSLab.Environment.VSLabUserDataDir);
            Assert.True(Directory.Exists(Packages.UserPackageDir));
        }

        [Fact]
        public void LoadingPackagesOpensTheirNamesAndRecordsThem()
        {
            string package = Path.Combine(Packages.UserPackageDir, "LoadTest.dll");
            File.Copy(Path.Combine(Bin, "VSLab.dll"), package, true);
            File.WriteAllText(Path.Combine(Packages.UserPackageDir, "NotAPackage.dll"), "text");
            // Executed is shared through Host.VS, so it is cleared to count only the commands from
            // this load.
            Host.VS.Executed.Clear();
            // The copied package and the non-package file are deleted in finally, so a failing
            // load does not leave them in the shared user folder.
            try
            {
                Packages.LoadPackages();
            }
            finally
            {
                File.Delete(package);
                File.Delete(Path.Combine(Packages.UserPackageDir, "NotAPackage.dll"));
            }
            // Only the copy is recorded, as loaded; the non-package file gets no entry.
            Assert.Equal(2, Host.VS.Executed.FindAll(c => c.Equals(Tuple.Create("VSLabAddin+Addin.FSIExec", "open VSLab.Chart3D"))).Count);
            Assert.True(Packages.PackageStates[package]);
            Assert.Single(Packages.PackageStates);
        }
    }
}
