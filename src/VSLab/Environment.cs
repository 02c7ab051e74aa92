/*
 * Holds VSLab's module-level state. Folder paths and the loaded controls are read from
 * StartupCode.Environment, whose class constructor the static constructor runs first. DTE finds
 * the Visual Studio automation object lazily. Unless a host has set it, the first read searches
 * the COM running object table for the entry of process VSProcessId and caches what it finds.
 * OpenNS and the synorex code send their commands through that object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Microsoft.FSharp.Core;

namespace VSLab
{
    /// <summary>
    /// The VSLab environment: its folders, the Visual Studio it works for, the loaded synorexs.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Environment
    {
        [Serializable]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public class EnvironmentOptions
        {
        }

        public static int DatiOK;
        public static object DatiConPriorita;
        public static EnvironmentOptions Options;
        internal static FastFunc<Unit, Unit> populateHiddenFun;
        internal static EnvDTE80.DTE2 dte;

        static Environment()
        {
            // Makes StartupCode.Environment initialise before any property here reads from it.
            RuntimeHelpers.RunClassConstructor(typeof(StartupCode.Environment).TypeHandle);
        }

        public static string CommonVSLabApplicationData
        {
            get { return StartupCode.Environment.RoamingAppDataPath; }
        }

        public static string VSLabUserDataDir
        {
            get { return StartupCode.Environment.UserDataRoot; }
        }

        public static List<UserControl> LoadedControls
        {
            get { return StartupCode.Environment.LoadedControls; }
        }

        /// <summary>The folder VSLab.dll lies in, ending with a separator.</summary>
        public static string VSLabInstallDir()
        {
            return Path.GetDirectoryName(typeof(Environment).Assembly.Location) + Path.DirectorySeparatorChar;
        }

        /// <summary>The id of the Visual Studio process VSLab works for, handed in at start-up.</summary>
        public static int VSPID()
        {
            return VSProcessId;
        }

        public static int VSProcessId { get; set; }

        /// <summary>The automation object of the Visual Studio process VSPID.</summary>
        public static EnvDTE80.DTE2 DTE
        {
            get
            {
                // Searched only while no object is cached; a null result is not kept, so each
                // later read searches again.
                if (dte == null)
                    dte = FindDTE(VSPID());
                return dte;
            }
            // A host that sets DTE, such as the example host, skips the running object table
            // search.
            set { dte = value; }
        }

        /// <summary>Opens the namespace ns in the F# Interactive session.</summary>
        public static void OpenNS(string ns)
        {
            DTE.ExecuteCommand("VSLabAddin+Addin.FSIExec", "open " + ns);
        }

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("ole32.dll")]
        internal static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable table);

        [DllImport("ole32.dll")]
        internal static extern int CreateBindCtx(int reserved, out IBindCtx context);

        internal static EnvDTE80.DTE2 FindDTE(int pid)
        {
            IRunningObjectTable table;
            IEnumMoniker monikers;
            IBindCtx context;
            IMoniker[] moniker = new IMoniker[1];
            GetRunningObjectTable(0, out table);
            CreateBindCtx(0, out context);
            table.EnumRunning(out monikers);
            // Next returns 0 while it fetched a moniker, so the loop stops once the table is
            // exhausted.
            while (monikers.Next(1, moniker, IntPtr.Zero) == 0)
            {
                string name;
                moniker[0].GetDisplayName(context, null, out name);
                // Both ends must match: the name must begin with !VisualStudio.DTE and end with a
                // colon and this process id, so for pid 4312 only a name ending ":4312" is taken.
                // The first match wins.
                if (name.StartsWith("!VisualStudio.DTE") && name.EndsWith(":" + pid))
                {
                    object dte;
                    table.GetObject(moniker[0], out dte);
                    return (EnvDTE80.DTE2)dte;
                }
            }
            // Null when no running object matches that process id.
            return null;
        }
    }
}
