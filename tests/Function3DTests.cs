/*
 * Shows a Function3DSynorex plotting a plane that moves with time, and checks what each frame
 * hands to its Direct3D device: the surface strips, the floor grid and axes, their colours, the
 * vertex buffers, and the view after mouse and key input. With the plot's timer stopped, a frame
 * is drawn only when Frame calls Invalidate. The Record added to DrawScene leaves that frame's
 * time in frameTime. Other tests call the plot's index, min-max and colour functions directly.
 * Dispose calls Synorexs.Quit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.FSharp.Core;
using VSLab;
using VSLab.Chart3D;
using Xunit;
using Messages = VSLabCore.Messages;
using Vertex = Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalColored;

namespace Tests
{
    /// <summary>Function3DSynorex shown in a tool window of the Visual Studio stand-in, drawing on the device stand-in.</summary>
    public class Function3DTests : IDisposable
    {
        [Serializable]
        class Plane : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<double, Tuple<double, double>, double>
        {
            /// <summary>
            /// z = x + (t mod 10)·y, so at t = 12.5 the point (1, 2) gets 1 + 2.5·2 = 6, and the
            /// tilt repeats every ten seconds.
            /// </summary>
            public override double Invoke(double t, Tuple<double, double> p) { return p.Item1 + (t % 10.0) * p.Item2; }
        }

        readonly Function3DSynorex plot = new Function3DSynorex();
        readonly VSLabCore.SynorexToolWindow toolWindow;
        /// <summary>
        /// Time of the last drawn frame, written by Record, so the surface check uses the same t
        /// the plot used.
        /// </summary>
        double frameTime;

        public Function3DTests()
        {
            // done is true at once, so no messages are pumped; the call only makes Host's static
            // constructor bring up the example host before Show.
            Host.Pump(() => true);
            plot.Function = new Plane();
            plot.Show();
            plot.Timer.Stop(); // frames are drawn here one at a time
            toolWindow = (VSLabCore.SynorexToolWindow)plot.ToolWindow.Object;
            // The handles may not be exchanged yet when Show returns, so the message loop runs
            // until SynorexHandle is set.
            Assert.True(Host.Pump(() => plot.SynorexHandle != IntPtr.Zero));
            plot.DrawScene.Add(new Record(this));
        }

        class Record : FastFunc<double, Unit>
        {
            readonly Function3DTests test;
            public Record(Function3DTests test) { this.test = test; }
            public override Unit Invoke(double t) { test.frameTime = t; return null; }
        }

        public void Dispose()
        {
            Synorexs.Quit();
        }

        Draw[] Frame()
        {
            plot.Invalidate();
            // LastFrame is read straight after Invalidate, so it holds the draws of the frame that
            // call produced.
            return plot.Device.LastFrame.ToArray();
        }

        static Vertex[] Of(Draw d)
        {
            return d.Vertices.Cast<Vertex>().ToArray();
        }

        [Fact]
        public void EachFrameDrawsTheSurfaceOfTheFunctionAtItsTime()
        {
            Draw[] strips = Frame().Where(d => d.Type == PrimitiveType.TriangleStrip).ToArray();
            // The 20 by 20 grid is drawn as 19 strips, each zig-zagging across two neighbouring
            // rows of 20 points. That gives 19 × 40 = 760 vertices but only 400 distinct (x, y)
            // points.
            Assert.Equal(19, strips.Length);
            Vertex[] surface = strips.SelectMany(Of).ToArray();
            Assert.Equal(19 * 40, surface.Length);
            Assert.All(surface, v => Assert.Equal(v.X + (frameTime % 10.0) * v.Y, v.Z, 3));
            Assert.Equal(20 * 20, surface.Select(v => Tuple.Create(v.X, v.Y)).Distinct().Count());
        }

        [Fact]
        public void EachFrameDrawsTheFloorGridAndTheAxesInTheirColours()
        {
            plot.AxisColor = Color.Red;
            plot.Background = Color.Navy;
            Draw[] lines = Frame().Where(d => d.Type == PrimitiveType.LineList).ToArray();
            // The first line list has 28 vertices, making 14 gray grid lines. The second has 6,
            // making the 3 axes in AxisColor. Background becomes the device's clear colour.
            Assert.Equal(28, lines[0].Vertices.Length);
            Assert.All(Of(lines[0]), v => Assert.Equal(Color.Gray.ToArgb(), v.Color));
            Assert.Equal(6, lines[1].Vertices.Length);
            Assert.All(Of(lines[1]), v => Assert.Equal(Color.Red.ToArgb(), v.Color));
            Assert.Equal(Color.Navy, plot.Device.ClearColor);
        }

        [Fact]
        public void TheSurfaceIsColouredFromBlueAtItsLowestToRedAtItsHighest()
        {
            Vertex[] surface = Frame().Where(d => d.Type == PrimitiveType.TriangleStrip).SelectMany(Of).ToArray();
            Assert.Equal(Color.Blue.ToArgb(), surface.OrderBy(v => v.Z).First().Color);
            Assert.Equal(Color.Red.ToArgb(), surface.OrderBy(v => v.Z).Last().Color);
        }

        [Fact]
        public void DraggingTheMouseTurnsTheView()
        {
            Matrix before = plot.current_viewpoint.rotation;
            // lParam packs y in the high word and x in the low word, and wParam 1 marks the left
            // button. The press is at (10, 10) and the move at (40, 10), 30 pixels to the right.
            VSLabCore.SendMessage(toolWindow.Handle, (int)Messages.WM_LBUTTONDOWN, new IntPtr(1), new IntPtr(10 << 16 | 10));
            VSLabCore.SendMessage(toolWindow.Handle, (int)Messages.WM_MOUSEMOVE, new IntPtr(1), new IntPtr(10 << 16 | 40));
            Vector3 x = Vector3.TransformCoordinate(new Vector3(1, 0, 0), plot.current_viewpoint.rotation);
            Assert.NotEqual(before, plot.current_viewpoint.rotation);
            Assert.InRange(Math.Abs(x.Z), 0.2, 0.4); // 30 pixels turn x by 0.3 radians about y
            // Dragging turns the view but leaves the camera distance at 2.0.
            Assert.Equal(2.0, plot.current_viewpoint.distance);
        }

        [Fact]
        public void AnArrowKeyTurnsTheView()
        {
            // A frame is drawn first so that the view matrix before the key press is the one the
            // device actually used.
            Matrix seen = Frame().Length > 0 ? plot.Device.Transform.View : Matrix.Identity;
            VSLabCore.SendMessage(toolWindow.Handle, (int)Messages.WM_KEYDOWN, new IntPtr((int)Keys.Up), IntPtr.Zero);
            Vector3 y = Vector3.TransformCoordinate(new Vector3(0, 1, 0), plot.current_viewpoint.rotation);
            Assert.InRange(Math.Abs(y.Z), 0.04, 0.06); // 5 steps turn y by 0.05 radians about x
            Frame();
            // The key changes only the rotation; the device's view changes once the next frame is
            // drawn.
            Assert.NotEqual(seen, plot.Device.Transform.View);
        }

        [Fact]
        public void TheTimerFollowsTheToolWindowAndStopsWithTheDevice()
        {
            // Hiding the tool window stops the timer and showing it restarts it, both only after
            // messages are pumped; disposing the device stops it with no pumping.
            plot.Timer.Start();
            plot.ToolWindow.Visible = false;
            Assert.True(Host.Pump(() => !plot.Timer.Enabled));
            plot.ToolWindow.Visible = true;
            Assert.True(Host.Pump(() => plot.Timer.Enabled));
            plot.Device.Dispose();
            Assert.False(plot.Timer.Enabled);
        }

        [Fact]
        public void EachFrameReleasesTheVertexBuffersItDrew()
        {
            // Buffers wraps the plot's own factory and records each buffer it makes. The 19 strips
            // and 2 line lists give 21 draws and 21 buffers, all of them disposed by the end of
            // the frame.
            Buffers made = new Buffers(plot.createVertexBuffer);
            plot.createVertexBuffer = made;
            Assert.Equal(21, Frame().Length);
            Assert.Equal(21, made.All.Count);
            Assert.All(made.All, vb => Assert.True(vb.Disposed));
        }

        class Buffers : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Device, Vertex[], VertexBuffer>
        {
            readonly FastFunc<Device, FastFunc<Vertex[], VertexBuffer>> create;
            public readonly List<VertexBuffer> All = new List<VertexBuffer>();
            public Buffers(FastFunc<Device, FastFunc<Vertex[], VertexBuffer>> create) { this.create = create; }
            public override VertexBuffer Invoke(Device dev, Vertex[] vertexes) { All.Add(FastFunc<Device, Vertex[]>.InvokeFast2(create, dev, vertexes)); return All.Last(); }
        }

        [Fact]
        public void QuittingReleasesTheDeviceTheTimerAndTheControl()
        {
            bool device = false, timer = false;
            // The handlers set flags when the device and the timer are released, so one Quit can
            // be checked for releasing all three.
            plot.Device.Disposing += (sender, e) => device = true;
            plot.Timer.Disposed += (sender, e) => timer = true;
            Synorexs.Quit();
            Assert.True(device && timer && plot.IsDisposed);
        }

        [Fact]
        public void TheIndexSequencesCoverTheGridInStrips()
        {
            // For (4, 3) there are 3 strips of 6 indices. Strip 1 alternates rows 1 and 2 across
            // columns 0 to 2, and together the strips reach all 12 points.
            var strips = FastFunc<int, int>.InvokeFast2(plot.makeIndexSequences, 4, 3).ToArray();
            Assert.Equal(3, strips.Length);
            Assert.All(strips, s => Assert.Equal(6, s.Count()));
            Assert.Equal(new[] { Tuple.Create(1, 0), Tuple.Create(2, 0), Tuple.Create(1, 1), Tuple.Create(2, 1), Tuple.Create(1, 2), Tuple.Create(2, 2) }, strips[1]);
            Assert.Equal(12, strips.SelectMany(s => s).Distinct().Count());
        }

        [Fact]
        public void MinAndMaxAndTheColourScale()
        {
            double[,] a = { { 3, -1 }, { 7, 9 } };
            // The bounds (2, 1) yield 3 and 7, the entries a[0,0] and a[1,0], so -1 and 9 in the
            // second column are left out.
            Assert.Equal(Tuple.Create(3.0, 7.0), FastFunc<Tuple<double[,], double[,]>, Tuple<int, int>>.InvokeFast2(plot.calcMinMax, Tuple.Create(a, a), Tuple.Create(2, 1)));
            // A value below the scale, -3, comes out pure blue and one above it, 4, pure red; 0.5
            // gives (127, 255, 127) between them.
            Assert.Equal(Color.FromArgb(0, 0, 255), plot.default_colorFromZ.Invoke(-3));
            Assert.Equal(Color.FromArgb(127, 255, 127), plot.default_colorFromZ.Invoke(0.5));
            Assert.Equal(Color.FromArgb(255, 0, 0), plot.default_colorFromZ.Invoke(4));
        }
    }
}
