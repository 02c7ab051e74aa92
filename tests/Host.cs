using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>Visual Studio's and Windows' part, as the example host plays it.</summary>
    public static class Host
    {
        public static readonly VisualStudio.StandIn.VisualStudio VS;

        static Host()
        {
            ExampleHost.WindowsMessages.Register();
            VS = new VisualStudio.StandIn.VisualStudio();
            VSLab.Environment.DTE = VS.DTE;
            VSLab.Environment.VSProcessId = Process.GetCurrentProcess().Id;
        }

        /// <summary>Runs the message loop until done holds or ten seconds have passed.</summary>
        public static bool Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 10000)
                Application.DoEvents();
            return done();
        }
    }
}
