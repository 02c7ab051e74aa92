/*
 * Samples CPU and memory figures for a performance monitor control and adapts a Windows Forms
 * timer to F# event handling. SampleUpdater reads processor time from the process whose id
 * VSLab.Environment.VSPID returns and from the current process. It writes percentages, megabyte
 * values and the next baselines back into the PerfMonSynorex it holds. TimerEvent exposes a
 * timer's Tick as an F# IEvent, and EventHandlerAdapter wraps F# functions as ordinary
 * EventHandler delegates.
 */
using System;
using System.Diagnostics;
using System.Dynamic;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Windows.Forms;
using VSLab.Shell;

namespace PerfMonitor
{
    internal static partial class MonitorHelpers
    {
        [Serializable]
        internal sealed class TimerEvent : IEvent<EventArgs>, IDelegateEvent<EventHandler, EventArgs>
        {
            public System.Windows.Forms.Timer eventTarget;
            public TimerEvent(System.Windows.Forms.Timer eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            void IEvent<EventArgs>.Add(FastFunc<EventArgs, Unit> c)
            {
                eventTarget.Tick += new EventHandler(new EventHandlerAdapter(c).Invoke);
            }
            public void AddHandler(EventHandler c)
            {
                eventTarget.Tick += c;
            }
            public void RemoveHandler(EventHandler c)
            {
                eventTarget.Tick -= c;
            }
        }
        [Serializable]
        internal class SampleUpdater : FastFunc<Unit, Unit>
        {
            public PerfMonSynorex @this;
            public override Unit Invoke(Unit _unit)
            {
                Process vs = System.Diagnostics.Process.GetProcessById(VSLab.Environment.VSPID());
                Process fs = System.Diagnostics.Process.GetCurrentProcess();

                DateTime ct = DateTime.Now;
                // CPU percent is the processor time used since the last sample divided by the wall
                // time elapsed, times 100. For example, 250 ms of CPU in 1000 ms gives 25. Min
                // caps the result at 100 even when several cores push the ratio higher.
                this.@this.VsCpuPercent = Math.Min((int) ((100 * (vs.TotalProcessorTime - this.@this.LastVsCpuTime).TotalMilliseconds) / (ct - this.@this.LastSampleTime).TotalMilliseconds), 100);
                
                this.@this.FsCpuPercent = Math.Min((int) ((100 * (fs.TotalProcessorTime - this.@this.LastFsCpuTime).TotalMilliseconds) / (ct - this.@this.LastSampleTime).TotalMilliseconds), 100);
                // Baselines are replaced only after both percentages are computed, because both
                // calculations use the previous LastSampleTime.
                this.@this.LastSampleTime = ct;
                this.@this.LastVsCpuTime = vs.TotalProcessorTime;
                this.@this.LastFsCpuTime = fs.TotalProcessorTime;
                // Bytes divided by 1048576 give megabytes, so 52428800 bytes becomes 50.
                this.@this.PrivateMemoryMb = fs.PrivateMemorySize64 / (1024f * 1024f);
                this.@this.WorkingSetMb = fs.WorkingSet64 / (1024f * 1024f);
                vs.Dispose();
                fs.Dispose();
                // F# represents the unit value as null.
                return null;
            }
        }
        [Serializable]
        internal sealed class EventHandlerAdapter
        {
            public FastFunc<EventArgs, Unit> Callback;
            public EventHandlerAdapter(FastFunc<EventArgs, Unit> callback)
            {
                this.Callback = callback;
            }
            internal void Invoke(object sender, EventArgs e)
            {
                Callback.Invoke(e);
            }
        }
    }
}
