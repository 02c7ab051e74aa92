/*
 * Runs install-package.exe under mono as a separate process, giving each test its own random
 * temporary folder as XDG_CONFIG_HOME. It checks the exit code and whether the package file lands
 * in the packages folder below that folder. Where the installer is expected to show a message box,
 * xdotool waits for the window titled VSLab package installer and presses Return so the process
 * can exit. The assembly-level attribute turns off parallel test runs for the whole test assembly.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>install-package, run as its users run it, with its user folder under a fresh XDG_CONFIG_HOME.</summary>
    public class InstallPackageTests
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(InstallPackageTests).Assembly.Location);
        /// <summary>
        /// A new random folder per test instance, so user installs from one test never show up in
        /// another.
        /// </summary>
        readonly string config = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        string UserPackages
        {
            get { return Path.Combine(config, "Valravio", "VSLab", "packages"); }
        }

        /// <summary>Runs install-package; where it shows its message box, answers it as a user would.</summary>
        int Run(bool answerMessageBox, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "install-package.exe " + string.Join(" ", args));
            start.WorkingDirectory = Bin;
            start.UseShellExecute = false;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = config;
            using (Process installer = Process.Start(start))
            {
                if (answerMessageBox)
                {
                    // search --sync blocks until the visible window exists, so Return is not
                    // pressed before the box shows.
                    Xdotool("search --sync --onlyvisible --name \"VSLab package installer\"");
                    Xdotool("key Return");
                }
                // The process must end within 30 seconds; its exit code, 0 or 1 in these tests, is
                // the result.
                Assert.True(installer.WaitForExit(30000));
                return installer.ExitCode;
            }
        }

        static void Xdotool(string args)
        {
            ProcessStartInfo start = new ProcessStartInfo("xdotool", args);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process xdotool = Process.Start(start))
                xdotool.WaitForExit(30000);
        }

        [Fact]
        public void InstallCopiesThePackageIntoTheUserFolder()
        {
            Assert.Equal(0, Run(false, "-user", "VSLab.dll"));
            Assert.True(File.Exists(Path.Combine(UserPackages, "VSLab.dll")));
        }

        [Fact]
        public void RemoveTakesThePackageOut()
        {
            // The package is first installed without -user. Removing it with -user then still
            // exits 0 and leaves no copy in the user folder.
            Assert.Equal(0, Run(false, "VSLab.dll"));
            Assert.Equal(0, Run(false, "-remove", "-user", "VSLab.dll"));
            Assert.False(File.Exists(Path.Combine(UserPackages, "VSLab.dll")));
        }

        [Fact]
        public void AFileThatIsNoPackageIsRefused()
        {
            Assert.Equal(1, Run(true, "-user", "FSharp.Core.dll"));
            Assert.False(File.Exists(Path.Combine(UserPackages, "FSharp.Core.dll")));
        }

        [Fact]
        public void AnUnknownSwitchIsRefused()
        {
            Assert.Equal(1, Run(true, "-everyone", "VSLab.dll"));
            Assert.False(File.Exists(Path.Combine(UserPackages, "VSLab.dll")));
        }

        [Fact]
        public void RemovingAPackageNotInTheCacheFails()
        {
            Assert.Equal(1, Run(true, "-remove", "-user", "VSLab.dll"));
        }
    }
}
