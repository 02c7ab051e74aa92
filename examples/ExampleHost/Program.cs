using System;
using System.Diagnostics;
using System.Windows.Forms;
using VSLab.Shell;

namespace ExampleHost
{
    /// <summary>
    /// Plays Visual Studio and F# Interactive for VSLab: Windows' message delivery, the automation
    /// stand-in, and what a user types in F# Interactive.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "lightweight")
            {
                LightweightExample.Run();
                return;
            }
            WindowsMessages.Register();
            VisualStudio.StandIn.VisualStudio vs = new VisualStudio.StandIn.VisualStudio();
            VSLab.Environment.DTE = vs.DTE;
            VSLab.Environment.VSProcessId = Process.GetCurrentProcess().Id;

            // let p = new PerfMonSynorex() in p.ShowMemory <- true; p.Show()
            PerfMonSynorex p = new PerfMonSynorex();
            p.ShowMemory = true;
            p.Show();

            Application.Run(vs.ToolWindows[0]);
        }
    }
}
