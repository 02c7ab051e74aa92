using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.FSharp.Core;
using VSLab.Chart3D;

namespace ExampleHost
{
    /// <summary>
    /// What a user types in F# Interactive:
    /// let f = new Function3DSynorex() in f.Function &lt;- (fun t (x, y) -> sin (6.0 * x + t) * cos (6.0 * y) / 2.0 + 0.5);
    /// f.XAxisName &lt;- "x"; f.YAxisName &lt;- "y"; f.ZAxisName &lt;- "height"; f.Show()
    /// </summary>
    public static class Chart3DExample
    {
        [Serializable]
        internal class Ripple : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<double, Tuple<double, double>, double>
        {
            public override double Invoke(double t, Tuple<double, double> point)
            {
                return Math.Sin(6.0 * point.Item1 + t) * Math.Cos(6.0 * point.Item2) / 2.0 + 0.5;
            }
        }

        public static void Run(VisualStudio.StandIn.VisualStudio vs)
        {
            Function3DSynorex f = new Function3DSynorex();
            f.Function = new Ripple();
            f.XAxisName = "x";
            f.YAxisName = "y";
            f.ZAxisName = "height";
            f.Show();

            // The device stand-in draws nothing: say, each second, what it was given.
            Timer report = new Timer();
            report.Interval = 1000;
            report.Tick += (sender, e) => Console.WriteLine("{0} frames; the last: {1} draws, {2} surface vertices, cleared to {3}",
                f.Device.Frames, f.Device.LastFrame.Count, f.Device.LastFrame.FindAll(d => d.Type == Microsoft.DirectX.Direct3D.PrimitiveType.TriangleStrip).ConvertAll(d => d.Vertices.Length).Sum(), f.Device.ClearColor.Name);
            report.Start();
            Application.Run(vs.ToolWindows[0]);
        }
    }
}
