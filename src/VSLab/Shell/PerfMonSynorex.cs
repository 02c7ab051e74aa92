/*
 * Implements a Synorex control that shows the CPU use of two processes and, optionally, the
 * current process's memory. The constructor records baseline processor times and the start time,
 * and builds a SampleUpdater bound to this control. It then starts a one-second Windows Forms
 * timer whose Tick is subscribed through MonitorHelpers.TimerEvent. Sampled values live in
 * internal fields that MonitorHelpers code writes and OnPaint reads. Visibility changes start and
 * stop the timer, and disposal stops it before releasing it.
 */
using System;
using System.ComponentModel;

using System.Dynamic;
using Microsoft.FSharp.Core;
using System.Windows.Forms;
using System.Drawing;
using PerfMonitor;
using VSLab.Shell;

namespace VSLab.Shell {
    [Serializable]
    public class PerfMonSynorex : Synorex, IDisposable
    {
    internal FastFunc<Microsoft.FSharp.Core.Unit, Unit> Sampler;
    internal System.Windows.Forms.Timer SampleTimer;
    internal string Caption;
    internal bool MemoryVisible;
    internal float PrivateMemoryMb;
    internal float WorkingSetMb;
    internal int FsCpuPercent;
    internal int VsCpuPercent;

    internal TimeSpan LastFsCpuTime;
    internal TimeSpan LastVsCpuTime;
    internal DateTime LastSampleTime;
    internal Ref<PerfMonSynorex> SelfRef;

        public PerfMonSynorex()
        {
            SelfRef = new Ref<PerfMonSynorex>(null);
            base.BackColor = Color.Black;
            // Baselines are taken here so the first sample measures CPU time from construction
            // onward rather than from process start.
            LastSampleTime = DateTime.Now;
            using (System.Diagnostics.Process vs = System.Diagnostics.Process.GetProcessById(VSLab.Environment.VSPID()), fs = System.Diagnostics.Process.GetCurrentProcess())
            {
                LastVsCpuTime = vs.TotalProcessorTime;
                LastFsCpuTime = fs.TotalProcessorTime;
            }
            Sampler = new MonitorHelpers.SampleUpdater { @this = this };
            SampleTimer = new System.Windows.Forms.Timer();
            // The interval is in milliseconds, so samples come roughly once per second.
            SampleTimer.Interval = 1000;
            ((Microsoft.FSharp.Control.IEvent<EventArgs>)new MonitorHelpers.TimerEvent(SampleTimer)).Add(new MonitorHelpers.SampleTick(this));
            SampleTimer.Start();
            // SelfRef receives this only after the timer is wired and started.
            SelfRef.contents = this;
        }

        [CategoryAttribute("Perfmon Style")]
        public Color Background
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }
        [CategoryAttribute("Perfmon Style")]
        public bool ShowMemory
        {
            get { return MemoryVisible; }
            set { 
                this.MemoryVisible = value;
                // Invalidate forces a repaint so the memory lines appear or vanish at once.
                base.Invalidate();
            }
        }

        void IDisposable.Dispose() {
            // Stopping before disposing keeps further Tick events from firing on this control.
            SampleTimer.Stop();
            SampleTimer.Dispose();
            base.Dispose();
        }


        public override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            MonitorHelpers.DrawMeter(this, g, "VS: " + VsCpuPercent + "%", VsCpuPercent, new Point(10, 5));
            MonitorHelpers.DrawMeter(this, g, "FS: " + FsCpuPercent + "%", FsCpuPercent, new Point(10, 17));
            // The memory text sits at x 115, on the same rows (y 5 and 17) as the two meters.
            if (MemoryVisible)
            {
                g.DrawString(String.Format("F# ws: {0:f3}Mb", WorkingSetMb), this.Font, Brushes.White, new RectangleF(115, 5, 100, 10));
                g.DrawString(String.Format("F# mem: {0:f3}Mb", PrivateMemoryMb), this.Font, Brushes.White, new RectangleF(115, 17, 100, 10));
            }
        }
        public override void OnSynorexVisibilityChange(bool v)
        {
            if (v)
                SampleTimer.Start();
            else
                SampleTimer.Stop();
        }
        public override System.String[] BrowsableCategories()
        {
            // Names the category used by the CategoryAttribute on Background and ShowMemory.
            return new string[] { "Perfmon Style" };
        }
    }
}
