/*
 * Installs or removes a package file by copying it into, or deleting it from, a per-user or global
 * package directory, based on the command-line arguments. Run parses the arguments into the static
 * fields of Setup. Program exposes those fields through properties that Run itself reads back, so
 * each field must be set before the property over it is used. Failures go through Program.error,
 * which shows a message and exits with code 1, and success exits with code 0.
 */
namespace PackageInstaller
{
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Text;
    using System;
    using System.IO;
    using VSLab;

    internal static class Setup
    {
        internal static string[] CommandLineArgs;
        internal static string PackageSourcePath;
        internal static int PackageArgIndex;
        internal static string CachedFilePath;
        internal static string PackageDirectory;
        internal static string PackageFileName;
        internal static object ExitResult;

        public static void Run()
        {
            CommandLineArgs = System.Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable path at index 0, so 2 to 4 entries means one
            // package path plus up to two switches.
            if ((Program.Arguments.Length < 2) || (Program.Arguments.Length > 4))
            {
                Program.error<Unit>("Invalid number of arguments.\n");
            }
            Program.RemoveRequested = false;
            Program.UseUserScope = true;
            // This is set before the next line reads it back through Program.PackageArgIndex; for
            // example, three entries give index 2, the last one.
            PackageArgIndex = Program.Arguments.Length - 1;
            PackageSourcePath = Program.Arguments[Program.PackageArgIndex];
            if (Program.Arguments.Length > 2)
            {
                // Only the entries between the executable and the package path are scanned, and a
                // later -user or -global overrides an earlier one.
                for (int i = 1; i < Program.Arguments.Length - 1; i++)
                {
                    string str = Program.Arguments[i];
                    if (string.Equals(str, "-user"))
                    {
                        Program.UserScope = true;
                    }
                    else if (string.Equals(str, "-global"))
                    {
                        Program.UserScope = false;
                    }
                    else if (string.Equals(str, "-remove"))
                    {
                        Program.remove = true;
                    }
                    else
                    {
                        Program.error<Unit>(Printf.sprintf<Format<FastFunc<string, string>, Unit, string, string, string>, FastFunc<string, string>>(new Format<FastFunc<string, string>, Unit, string, string, string>("Invalid switch %s")).Invoke(str));
                    }
                }
            }
            // Removal skips the package check, so a package can be removed without a readable
            // source file.
            if (!Program.remove && !Packages.CheckPackage(Program.SourceFile))
            {
                Program.error<Unit>("Invalid package.");
            }
            if (Program.UserScope)
            {
                PackageDirectory = Packages.UserPackageDir;
            }
            else
            {
                PackageDirectory = Packages.GlobalPackageDir;
            }
            PackageFileName = new FileInfo(Program.SourceFile).Name;
            // The two parts are joined by plain concatenation, so any separator between directory
            // and name comes from the directory string.
            CachedFilePath = Program.PackageDirectory + Program.PackageFileName;
            try
            {
                if (Program.remove)
                {
                    if (!File.Exists(Program.CachedFile))
                    {
                        Program.error<Unit>("Package not present in cache!");
                    }
                    File.Delete(Program.CachedFile);
                }
                else
                {
                    // The third argument lets the copy overwrite an existing cached copy of the
                    // same name.
                    File.Copy(Program.SourceFile, Program.CachedFile, true);
                }
            }
            catch (Exception)
            {
                // Any exception from the copy or the delete is reported here as one generic
                // failure.
                Program.error<Unit>("Operation failed");
            }
            ExitResult = Pervasives.exit<object>(0);
        }
    }
}
