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
            VS = ExampleHost.Program.PlayVisualStudio();
        }

        /// <summary>Runs the message loop until done holds or ten seconds have passed.</summary>
        public static bool Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // done is checked before any DoEvents, so a condition that already holds pumps
            // nothing.
            while (!done() && watch.ElapsedMilliseconds < 10000)
                Application.DoEvents();
            // Evaluated again, so a ten-second timeout returns false to the caller's assertion.
            return done();
        }
    }
}
