/*
 * Serves as the installer's entry point and accessors. Main hands control to Setup.Run, the
 * properties read or write the static fields Run fills in, and error reports a problem in a
 * message box before exiting.
 */
using System.Windows.Forms;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text;
using PackageInstaller;

public static class Program
{
    internal static bool RemoveRequested;
    internal static bool UseUserScope;

    /// <summary>
    /// Windows Forms message boxes expect a single-threaded apartment thread.
    /// </summary>
    [System.STAThread]
    public static void Main()
    {
        Setup.Run();
    }

    public static string[] Arguments
    {
        get
        {
            return Setup.CommandLineArgs;
        }
    }

    /// <summary>
    /// Appends the usage text to s, shows it, then exits with code 1; the generic return type lets
    /// callers use it wherever any type is expected.
    /// </summary>
    public static T error<T>(string s)
    {
        MessageBox.Show(Printf.sprintf<Format<FastFunc<string, string>, Unit, string, string, string>, FastFunc<string, string>>(new Format<FastFunc<string, string>, Unit, string, string, string>("%s\n\nUsage: install-package [-remove] [-user|-global] <package dll>")).Invoke(s), "VSLab package installer", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return Pervasives.exit<T>(1);
    }

    /// <summary>
    /// Setup.Run sets this to false before parsing; true deletes the cached copy instead of copying
    /// the source.
    /// </summary>
    public static bool remove
    {
        get
        {
            return RemoveRequested;
        }
        set
        {
            RemoveRequested = value;
        }
    }

    /// <summary>
    /// Setup.Run sets this to true by default, which selects the user package directory; false
    /// selects the global one.
    /// </summary>
    public static bool UserScope
    {
        get
        {
            return UseUserScope;
        }
        set
        {
            UseUserScope = value;
        }
    }

    public static string SourceFile
    {
        get
        {
            return Setup.PackageSourcePath;
        }
    }

    internal static int PackageArgIndex
    {
        get
        {
            return Setup.PackageArgIndex;
        }
    }

    public static string CachedFile
    {
        get
        {
            return Setup.CachedFilePath;
        }
    }

    internal static string PackageDirectory
    {
        get
        {
            return Setup.PackageDirectory;
        }
    }

    internal static string PackageFileName
    {
        get
        {
            return Setup.PackageFileName;
        }
    }

    internal static object ExitResult
    {
        get
        {
            return Setup.ExitResult;
        }
    }
}
