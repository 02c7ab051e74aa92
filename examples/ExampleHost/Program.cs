using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.CommandBars;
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
            VisualStudio.StandIn.VisualStudio vs = PlayVisualStudio();

            if (args.Length > 0 && args[0] == "chart3d")
            {
                Chart3DExample.Run(vs);
                return;
            }
            if (args.Length > 0 && args[0] == "addin")
            {
                RunAddin(vs, args);
                return;
            }

            // let p = new PerfMonSynorex() in p.ShowMemory <- true; p.Show()
            PerfMonSynorex p = new PerfMonSynorex();
            p.ShowMemory = true;
            p.Show();

            Application.Run(vs.ToolWindows[0]);
        }

        /// <summary>Registers Windows' message delivery and makes Visual Studio, this process, VSLab's.</summary>
        public static VisualStudio.StandIn.VisualStudio PlayVisualStudio()
        {
            WindowsMessages.Register();
            VisualStudio.StandIn.VisualStudio vs = new VisualStudio.StandIn.VisualStudio();
            VSLab.Environment.DTE = vs.DTE;
            VSLab.Environment.VSProcessId = Process.GetCurrentProcess().Id;
            return vs;
        }

        /// <summary>
        /// Connects the add-in as Visual Studio does, runs the command named on the command line, and shows
        /// F# Interactive until it is closed; then Visual Studio shuts down.
        /// </summary>
        static void RunAddin(VisualStudio.StandIn.VisualStudio vs, string[] args)
        {
            vs.Editor.Content = "let x = 6 * 7\nprintfn \"%d\" x";
            vs.Editor.Text = "let x = 6 * 7";
            vs.Editor.CurrentLine = 2;
            vs.Connect(new VSLabAddin.Addin());
            if (args.Length > 1)
                vs.DTE.ExecuteCommand("VSLabAddin+Addin." + args[1], args.Length > 2 ? args[2] : "");
            if (args.Length > 1 && args[1] == "PopulateHiddenSynorexsList")
            {
                object combo = vs.CommandTable.Bars["VSLab"].OfType<CommandBarComboBox>().Single();
                Console.WriteLine("Hidden synorexs: " + string.Join(", ", ((VisualStudio.StandIn.CommandTable.ComboBox)VisualStudio.StandIn.StandIn.BehaviourOf(combo)).Items));
            }
            if (vs.NewFiles.Count > 0)
                Console.WriteLine(vs.NewFiles[0].Name + ": " + vs.NewFiles[0].Content);
            Console.WriteLine("F# Interactive visible: " + vs.InteractiveWindow.Visible);
            vs.InteractiveWindow.Form.FormClosed += (sender, e) => vs.Shutdown();
            Application.Run(vs.InteractiveWindow.Form);
        }
    }
}
