/*
 * Paints the performance monitor's meters and drives its sampling. DrawMeter writes a label and
 * draws a 50 by 8 pixel bar 50 pixels to its right. SampleTick is the timer callback: it takes a
 * sample through the synorex's Sampler, then invalidates the synorex so it repaints.
 */
using System;
using System.Drawing;
using Microsoft.FSharp.Core;
using VSLab.Shell;

namespace PerfMonitor
{
    internal static partial class MonitorHelpers
    {
        /// <summary>Draws the label and, beside it, a bar filled to percent.</summary>
        internal static void DrawMeter(PerfMonSynorex synorex, Graphics g, string label, int percent, PointF position)
        {
            g.DrawString(label, synorex.Font, Brushes.White, position);
            RectangleF bar = new RectangleF(position.X + 50, position.Y + 2, 50, 8);
            // Percent is clamped to 0..100 before scaling, so 40 fills 20 of the 50 pixels, 150
            // fills the whole bar and -5 fills none.
            g.FillRectangle(Brushes.LimeGreen, bar.X, bar.Y, bar.Width * Math.Max(0, Math.Min(percent, 100)) / 100f, bar.Height);
            g.DrawRectangle(Pens.Gray, bar.X, bar.Y, bar.Width, bar.Height);
        }

        /// <summary>The sample timer's tick: takes a sample and repaints.</summary>
        [Serializable]
        internal class SampleTick : FastFunc<EventArgs, Unit>
        {
            public PerfMonSynorex @this;

            public SampleTick(PerfMonSynorex @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(EventArgs _arg1)
            {
                // The sample comes before the repaint, so the repaint shows it.
                this.@this.Sampler.Invoke(null);
                this.@this.Invalidate();
                return null;
            }
        }
    }
}
