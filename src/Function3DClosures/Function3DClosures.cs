/*
 * Closure classes behind a 3D function plot drawn with Direct3D: each is a callable object whose
 * fields hold captured values, usually the owning Function3DSynorex, and whose Invoke reaches
 * other closures through that owner's fields such as setScene, drawGrid or fset. SetupDeviceThen
 * runs the owner's setScene for a frame and resets the device if it was lost. SetScene clears the
 * target, draws the floor grid and the axes, runs the draw callback it was given, and presents.
 * The surface draw samples f over the grid in fset, finds the height range, colours each vertex by
 * its place in that range, and draws one triangle strip per pair of neighbouring rows. Mouse moves
 * change a view's distance or rotation and invalidate the owner, and the event adapters let F#
 * callbacks be attached to a timer's Elapsed event and a device's Disposing event.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using VSLab.Chart3D;
using VSLab.Core.FSharp;
using PositionNormalColored = Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalColored;

// The closures that Function3DSynorex's constructor, Show and OnPaint create.
namespace Function3DClosures {
    /// <summary>
    /// The default surface is a damped ripple centred at (0.5, 0.5) that shifts with t: with r the
    /// distance from the centre, the height is exp(-4r)·sin(6·3.14·r + t) + 0.5. At the centre with
    /// t = 0 the result is 0.5, and with t = π/2 it is 1.5. Because exp(-4r) falls with r, the wave
    /// flattens toward 0.5 away from the centre.
    /// </summary>
    [Serializable()]
    internal class DefaultFunction : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<double, Tuple<double, double>, double> {
      public DefaultFunction() : base() {
      }
      public override double Invoke(double t, Tuple<double, double> point) {
        double x = point.Item1;
        double y = point.Item2;
        double dx = x - 0.5;
        double dy = y - 0.5;
        double r = Math.Sqrt(dx * dx + dy * dy);
        return Math.Exp(-4.0 * r) * Math.Sin(6.0 * 3.14 * r + t) + 0.5;
      }
    }

  /// <summary>[first .. last] mapped through a function, as a list.</summary>
  [Serializable()]
  internal class MapRange : TypeFunc {
    /// <summary>
    /// Returns a new MapRange&lt;T&gt; on each call, and callers cast the returned object to the
    /// typed closure.
    /// </summary>
    public override object Specialize<T>() {
      return new MapRange<T>();
    }
  }
  [Serializable()]
  internal class MapRange<T> : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, FastFunc<FastFunc<int, T>, List<T>>> {
    /// <summary>
    /// Curried: the two ints fix the inclusive range, and the returned closure waits for the
    /// mapping function.
    /// </summary>
    public override FastFunc<FastFunc<int, T>, List<T>> Invoke(int first, int last) {
      return new MapRangeOf<T>(first, last);
    }
  }
  [Serializable()]
  internal class MapRangeOf<T> : FastFunc<FastFunc<int, T>, List<T>> {
    /// <summary>
    /// Both bounds are inclusive, so First &gt; Last gives an empty list.
    /// </summary>
    public int First, Last;
    public MapRangeOf(int first, int last) : base() { this.First = first; this.Last = last; }
    /// <summary>
    /// Calls f in ascending order, so any side effects in f happen in that order. For example,
    /// First = 2 and Last = 4 gives [f 2; f 3; f 4].
    /// </summary>
    public override List<T> Invoke(FastFunc<int, T> f) {
      System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
      for (int i = First; i <= Last; i++) {
        items.Add(f.Invoke(i));
      }
      // An F# list grows by prepending, so the buffer is walked from its end to keep the result in
      // ascending order.
      List<T> result = List<T>.uniq_Empty;
      for (int i = items.Count - 1; i >= 0; i--) {
        result = new List<T>._Cons(items[i], result);
      }
      return result;
    }
  }
  [Serializable()]
  internal class TickCount : FastFunc<Unit, double> {
    /// <summary>
    /// Environment.TickCount counts milliseconds since the system started, so 12345 becomes 12.345
    /// seconds. It is a signed 32-bit value that wraps after about 24.9 days, and after that wrap
    /// the result can be negative.
    /// </summary>
    public override double Invoke(Unit _unit) {
      return System.Environment.TickCount / 1000.0;
    }
  }
  [Serializable()]
  internal class MakeVertex : FastFunc<Tuple<double, double, double>, Vector3> {
    /// <summary>
    /// Each double is narrowed to float, which keeps only about seven significant digits.
    /// </summary>
    public override Vector3 Invoke(Tuple<double, double, double> xyz) {
      return new Vector3((float)xyz.Item1, (float)xyz.Item2, (float)xyz.Item3);
    }
  }
  [Serializable()]
  internal class ScaleVector : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<float, Vector3, Vector3> {
    /// <summary>
    /// Taking k first lets a curried caller fix the factor and get back a one-argument vector
    /// scaler.
    /// </summary>
    public override Vector3 Invoke(float k, Vector3 v) {
      return Vector3.Scale(v, k);
    }
  }
  [Serializable()]
  internal class VertexFromHalfRaw : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Color, Vector3, PositionNormalColored> {
    public Function3DSynorex @this;
    public VertexFromHalfRaw(Function3DSynorex @this) : base() { this.@this = @this; }
    /// <summary>
    /// Every vertex built here gets the owner's oz as its normal, and its colour packed into an
    /// ARGB int.
    /// </summary>
    public override PositionNormalColored Invoke(Color color, Vector3 position) {
      return new PositionNormalColored(position, this.@this.oz, color.ToArgb());
    }
  }
  [Serializable()]
  internal class DefaultZeroVertex : FastFunc<Vector3, PositionNormalColored> {
    public Function3DSynorex @this;
    public DefaultZeroVertex(Function3DSynorex @this) : base() { this.@this = @this; }
    /// <summary>
    /// The vertex is white, and the owner's zero is used as its normal.
    /// </summary>
    public override PositionNormalColored Invoke(Vector3 position) {
      return new PositionNormalColored(position, this.@this.zero, Color.White.ToArgb());
    }
  }
  /// <summary>Turns a matrix about an axis by the axis' length, in radians.</summary>
  [Serializable()]
  internal class RotateAroundAxis : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Vector3, Matrix, Matrix> {
    /// <summary>
    /// The axis also encodes the angle: scaling a unit axis by 0.01·dx turns by 0.01·dx radians. A
    /// zero-length axis has no direction, so m is returned unchanged. In m * R the new rotation is
    /// applied after m under Direct3D's row-vector convention.
    /// </summary>
    public override Matrix Invoke(Vector3 axis, Matrix m) {
      float angle = axis.Length();
      return angle == 0.0f ? m : m * Matrix.RotationAxis(axis, angle);
    }
  }
  /// <summary>The colour scale: blue at 0, green at 0.5, red at 1.</summary>
  [Serializable()]
  internal class DefaultColorFromZ : FastFunc<double, Color> {
    public override Color Invoke(double z) {
      // Clamping keeps every channel in 0..255, so z = 1.7 draws as red and z = -3 draws as blue.
      double c = Math.Max(0.0, Math.Min(1.0, z));
      // Red rises with c and blue falls with it, while green is 1 - |2c - 1| and peaks at c = 0.5.
      // For example, c = 0.25 gives (63, 127, 191), with alpha left at 255.
      return Color.FromArgb((int)(255 * c), (int)(255 * (1.0 - Math.Abs(2 * c - 1.0))), (int)(255 * (1.0 - c)));
    }
  }
  [Serializable()]
  internal class DefaultPresentParameters : FastFunc<Unit, PresentParameters> {
    public override PresentParameters Invoke(Unit _unit) {
      // The automatic 16-bit depth buffer backs FillColor's ZBuffer clear and the ZBufferEnable
      // render state. Discard lets the back buffer's contents be dropped after each Present.
      PresentParameters pp = new PresentParameters();
      pp.Windowed = true;
      pp.SwapEffect = SwapEffect.Discard;
      pp.EnableAutoDepthStencil = true;
      pp.AutoDepthStencilFormat = DepthFormat.D16;
      return pp;
    }
  }
  /// <summary>Draws the scene, resetting the device when it was lost.</summary>
  [Serializable()]
  internal class SetupDevice : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Device, PresentParameters, FastFunc<FastFunc<Unit, Unit>, Unit>> {
    public Function3DSynorex @this;
    public SetupDevice(Function3DSynorex @this) : base() { this.@this = @this; }
    /// <summary>
    /// Curried: the device and its parameters are captured here, and the returned closure takes the
    /// draw callback.
    /// </summary>
    public override FastFunc<FastFunc<Unit, Unit>, Unit> Invoke(Device dev, PresentParameters pp) {
      return new SetupDeviceThen(this.@this, dev, pp);
    }
  }
  [Serializable()]
  internal class SetupDeviceThen : FastFunc<FastFunc<Unit, Unit>, Unit> {
    public Function3DSynorex @this;
    public Device dev;
    public PresentParameters pp;
    public SetupDeviceThen(Function3DSynorex @this, Device dev, PresentParameters pp) : base() { this.@this = @this; this.dev = dev; this.pp = pp; }
    /// <summary>
    /// If the frame throws DeviceLostException, that frame is dropped and the device is reset with
    /// the captured parameters so a later frame can render. The null returned is F#'s unit value.
    /// </summary>
    public override Unit Invoke(FastFunc<Unit, Unit> draw) {
      try {
        FastFunc<Function3DSynorex, FastFunc<Unit, Unit>>.InvokeFast2<Unit>(this.@this.setScene, this.@this, draw);
      }
      catch (DeviceLostException) {
        dev.Reset(pp);
      }
      return null;
    }
  }
  /// <summary>One frame: clears to the background, draws the floor grid and the axes, then the rest of the scene.</summary>
  [Serializable()]
  internal class SetScene : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Function3DSynorex, FastFunc<Unit, Unit>, Unit> {
    /// <summary>
    /// The order is required by Direct3D: Clear comes before BeginScene, every draw call sits
    /// between BeginScene and EndScene, and Present comes after EndScene.
    /// </summary>
    public override Unit Invoke(Function3DSynorex synorex, FastFunc<Unit, Unit> draw) {
      Device dev = synorex.dev;
      // background is a ref cell read on every frame, so a new colour shows at the next paint.
      FastFunc<Color, Device>.InvokeFast2<Unit>(synorex.fillColor, synorex.background.contents, dev);
      dev.BeginScene();
      // colored_vertexes are drawn under whatever world transform is current. translateFromXYZ
      // then resets the world to identity before drawing the axes, so the draw callback that
      // follows also starts from an identity world.
      FastFunc<List<PositionNormalColored>, Device>.InvokeFast2<Unit>(synorex.translateFromR, synorex.colored_vertexes, dev);
      FastFunc<List<PositionNormalColored>, Device>.InvokeFast2<Unit>(synorex.translateFromXYZ, synorex.axis_vertexes, dev);
      draw.Invoke(null);
      dev.EndScene();
      dev.Present();
      return null;
    }
  }
  [Serializable()]
  internal class FillColor : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Color, Device, Unit> {
    public override Unit Invoke(Color color, Device dev) {
      // Colour and depth are cleared, with depth set to 1.0, the far plane, so last frame's depths
      // cannot hide this frame's geometry. Stencil is cleared to 0.
      dev.Clear(ClearFlags.Target | ClearFlags.ZBuffer, color, 1.0f, 0);
      return null;
    }
  }
  [Serializable()]
  internal class FillData : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Device, PresentParameters, FastFunc<Function3DSynorex, FastFunc<FastFunc<Unit, Unit>, Unit>>> {
    public Function3DSynorex @this;
    public FillData(Function3DSynorex @this) : base() { this.@this = @this; }
    /// <summary>
    /// The returned closure takes the owner as its own first argument rather than using this one.
    /// </summary>
    public override FastFunc<Function3DSynorex, FastFunc<FastFunc<Unit, Unit>, Unit>> Invoke(Device dev, PresentParameters pp) {
      return new FillDataOf(dev, pp);
    }
  }
  [Serializable()]
  internal class FillDataOf : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Function3DSynorex, FastFunc<Unit, Unit>, Unit> {
    public Device dev;
    public PresentParameters pp;
    public FillDataOf(Device dev, PresentParameters pp) : base() { this.dev = dev; this.pp = pp; }
    public override Unit Invoke(Function3DSynorex synorex, FastFunc<Unit, Unit> draw) {
      // Passes the captured device and parameters, together with the draw callback, to the owner's
      // setupDevice in one call.
      return FastFunc<Device, PresentParameters>.InvokeFast3<FastFunc<Unit, Unit>, Unit>(synorex.setupDevice, dev, pp, draw);
    }
  }
  /// <summary>Prepares the device at Show: the projection and the first view.</summary>
  [Serializable()]
  internal class DrawSceneFunction : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Device, Function3DSynorex, Unit> {
    public override Unit Invoke(Device dev, Function3DSynorex synorex) {
      // The projection has a π/4 field of view and an aspect ratio of 1, so a non-square window
      // stretches the picture. Geometry nearer than 0.1 or farther than 100 units is clipped.
      dev.Transform.Projection = Matrix.PerspectiveFovLH((float)(synorex.M_PI / 4.0), 1.0f, 0.1f, 100.0f);
      // The first view transform comes from current_viewpoint, through the same handleKeys used on
      // each frame.
      FastFunc<view, Device>.InvokeFast2<Unit>(synorex.handleKeys, synorex.current_viewpoint, dev);
      return null;
    }
  }
  /// <summary>The render states a surface is drawn with.</summary>
  [Serializable()]
  internal class SurfaceRenderStates : FastFunc<Device, Unit> {
    public override Unit Invoke(Device dev) {
      // With lighting off, vertex colours show exactly as given and the normals have no effect.
      // Cull.None keeps both faces visible when the surface is viewed from below, and the Z buffer
      // hides the farther parts.
      dev.RenderState.Lighting = false;
      dev.RenderState.CullMode = Cull.None;
      dev.RenderState.ZBufferEnable = true;
      return null;
    }
  }
  [Serializable()]
  internal class CreateVertexBuffer : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Device, PositionNormalColored[], VertexBuffer> {
    public override VertexBuffer Invoke(Device dev, PositionNormalColored[] vertexes) {
      // The Managed pool has Direct3D keep its own copy of the data, so the buffer survives a
      // device Reset. WriteOnly suits a buffer that is filled once and then only drawn.
      VertexBuffer vb = new VertexBuffer(typeof(PositionNormalColored), vertexes.Length, dev, Usage.WriteOnly, PositionNormalColored.Format, Pool.Managed);
      vb.SetData(vertexes, 0, LockFlags.None);
      return vb;
    }
  }
  [Serializable()]
  internal class DrawGrid : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<VertexBuffer, PrimitiveType, FastFunc<int, FastFunc<Device, Unit>>> {
    public override FastFunc<int, FastFunc<Device, Unit>> Invoke(VertexBuffer vb, PrimitiveType primitive) {
      // Curried: the buffer and primitive type are fixed here, and the primitive count and device
      // come later.
      return new DrawGridOf(vb, primitive);
    }
  }
  [Serializable()]
  internal class DrawGridOf : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, Device, Unit> {
    public VertexBuffer vb;
    public PrimitiveType primitive;
    public DrawGridOf(VertexBuffer vb, PrimitiveType primitive) : base() { this.vb = vb; this.primitive = primitive; }
    /// <summary>
    /// count is a number of primitives, not vertexes: LineList uses 2 vertexes per line, and
    /// TriangleStrip uses count + 2 in all. The stream source and vertex format are set on every
    /// call because other draws change them.
    /// </summary>
    public override Unit Invoke(int count, Device dev) {
      dev.SetStreamSource(0, vb, 0);
      dev.VertexFormat = PositionNormalColored.Format;
      dev.DrawPrimitives(primitive, 0, count);
      return null;
    }
  }
  /// <summary>Draws the vertexes as lines, two by two.</summary>
  [Serializable()]
  internal class TranslateFromR : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<List<PositionNormalColored>, Device, Unit> {
    public Function3DSynorex @this;
    public TranslateFromR(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Unit Invoke(List<PositionNormalColored> vertexes, Device dev) {
      // A vertex buffer is created and disposed on every call. data.Length / 2 lines are drawn, so
      // 6 vertexes give 3 lines and an odd last vertex is skipped.
      PositionNormalColored[] data = System.Linq.Enumerable.ToArray(vertexes);
      VertexBuffer vb = FastFunc<Device, PositionNormalColored[]>.InvokeFast2<VertexBuffer>(this.@this.createVertexBuffer, dev, data);
      FastFunc<VertexBuffer, PrimitiveType>.InvokeFast4<int, Device, Unit>(this.@this.drawGrid, vb, PrimitiveType.LineList, data.Length / 2, dev);
      vb.Dispose();
      return null;
    }
  }
  /// <summary>Draws the vertexes as lines where they stand, in world coordinates.</summary>
  [Serializable()]
  internal class TranslateFromXYZ : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<List<PositionNormalColored>, Device, Unit> {
    public Function3DSynorex @this;
    public TranslateFromXYZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Unit Invoke(List<PositionNormalColored> vertexes, Device dev) {
      // The identity world transform stays on the device after this returns.
      dev.Transform.World = Matrix.Identity;
      return FastFunc<List<PositionNormalColored>, Device>.InvokeFast2<Unit>(this.@this.translateFromR, vertexes, dev);
    }
  }
  /// <summary>The triangle strip of grid row i over m columns.</summary>
  [Serializable()]
  internal class MakeIndexSequence : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, List<Tuple<int, int>>> {
    public Function3DSynorex @this;
    public MakeIndexSequence(Function3DSynorex @this) : base() { this.@this = @this; }
    /// <summary>
    /// For m = 3 the result is (i,0), (i+1,0), (i,1), (i+1,1), (i,2), (i+1,2): 2m points zigzagging
    /// between rows i and i+1, which a triangle strip turns into 2m - 2 triangles. m ≤ 0 gives an
    /// empty list.
    /// </summary>
    public override List<Tuple<int, int>> Invoke(int i, int m) {
      System.Collections.Generic.List<List<Tuple<int, int>>> steps = new System.Collections.Generic.List<List<Tuple<int, int>>>();
      for (int j = 0; j < m; j++) {
        steps.Add(FastFunc<int, int>.InvokeFast2<List<Tuple<int, int>>>(this.@this.stripStep, i, j));
      }
      return Microsoft.FSharp.Primitives.Basics.List.concat<System.Collections.Generic.List<List<Tuple<int, int>>>, Tuple<int, int>>(steps);
    }
  }
  /// <summary>The triangle strips of an n by m grid, one a row of cells.</summary>
  [Serializable()]
  internal class MakeIndexSequences : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, List<List<Tuple<int, int>>>> {
    public Function3DSynorex @this;
    public MakeIndexSequences(Function3DSynorex @this) : base() { this.@this = @this; }
    public override List<List<Tuple<int, int>>> Invoke(int n, int m) {
      List<List<Tuple<int, int>>> strips = List<List<Tuple<int, int>>>.uniq_Empty;
      // Building from i = n - 2 down to 0 by prepending leaves the strips in ascending order. n
      // rows of points give n - 1 strips, and n ≤ 1 gives an empty list.
      for (int i = n - 2; i >= 0; i--) {
        strips = new List<List<Tuple<int, int>>>._Cons(FastFunc<int, int>.InvokeFast2<List<Tuple<int, int>>>(this.@this.MakeIndexSequence, i, m), strips);
      }
      return strips;
    }
  }
  /// <summary>Moves the view: the right button zooms, anything else turns the view by dx and dy.</summary>
  [Serializable()]
  internal class ApplyEvent : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<view, moveEvent, Unit> {
    public Function3DSynorex @this;
    public ApplyEvent(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Unit Invoke(view v, moveEvent e) {
      if (e.button == (int)MouseButtons.Right) {
        // The distance is multiplied by 1 + 0.01·dy, so dy = 10 zooms out by ×1.1 and dy = -10
        // zooms in by ×0.9.
        v.distance = v.distance * (1.0 + e.dy * 0.01);
      } else {
        // A horizontal move turns about oy by -0.01·dx radians and a vertical move turns about ox
        // by 0.01·dy radians, with rotAroundAxis reading each axis' length as its angle. The oy
        // turn is applied to v.rotation first, then the ox turn.
        Vector3 aroundY = FastFunc<float, Vector3>.InvokeFast2<Vector3>(this.@this.mulv_float, -e.dx * 0.01f, this.@this.oy);
        Vector3 aroundX = FastFunc<float, Vector3>.InvokeFast2<Vector3>(this.@this.mulv_float, e.dy * 0.01f, this.@this.ox);
        v.rotation = FastFunc<Vector3, Matrix>.InvokeFast2<Matrix>(this.@this.rotAroundAxis, aroundX,
          FastFunc<Vector3, Matrix>.InvokeFast2<Matrix>(this.@this.rotAroundAxis, aroundY, v.rotation));
      }
      // Only a repaint is requested here; the new view is drawn by the next paint.
      this.@this.Invalidate();
      return null;
    }
  }
  /// <summary>Sets the device's view transform from the view.</summary>
  [Serializable()]
  internal class HandleKeys : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<view, Device, Unit> {
    public Function3DSynorex @this;
    public HandleKeys(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Unit Invoke(view v, Device dev) {
      // Moves the centre to the origin, rotates around it, then pushes the scene distance units
      // along +z, which points into the screen in a left-handed view. For example, with centre
      // (0.5, 0.5, 0) and distance 3, the centre lands at (0, 0, 3), straight ahead. Rotating
      // before centring would swing the scene around the origin instead.
      dev.Transform.View = Matrix.Translation(-v.centre.X, -v.centre.Y, -v.centre.Z) * v.rotation * Matrix.Translation(0.0f, 0.0f, (float)v.distance);
      return null;
    }
  }
    [Serializable()]
    internal class GridRow : FastFunc<int, List<Vector3>> {
      public Function3DSynorex @this;
      public GridRow(Function3DSynorex @this) : base() { this.@this = @this; }
      public override List<Vector3> Invoke(int i) {
        // i runs along the grid lines, so with num_seg = 4 and i = 1 the fraction is 0.25.
        float fraction = (float)i / this.@this.num_seg;
        FastFunc<Vector3, Vector3> cl = this.@this.mulv_float.Invoke(fraction);
        // Two line segments: one from fraction·oy to ox + fraction·oy, parallel to ox, and one
        // from fraction·ox to oy + fraction·ox, parallel to oy.
        return new List<Vector3>._Cons(cl.Invoke(this.@this.oy), new List<Vector3>._Cons(this.@this.ox + cl.Invoke(this.@this.oy), new List<Vector3>._Cons(cl.Invoke(this.@this.ox), new List<Vector3>._Cons(this.@this.oy + cl.Invoke(this.@this.ox), List<Vector3>.uniq_Empty))));
      }
    }
  /// <summary>The axes, from the origin along x, y and z, in AxisColor.</summary>
  [Serializable()]
  internal class ZeroToXYCross : FastFunc<Unit, List<PositionNormalColored>> {
    public Function3DSynorex @this;
    public ZeroToXYCross(Function3DSynorex @this) : base() { this.@this = @this; }
    public override List<PositionNormalColored> Invoke(Unit _unit) {
      Function3DSynorex s = this.@this;
      List<Vector3> axes = List<Vector3>.uniq_Empty;
      // Prepending oz, zero, oy, zero, ox, zero leaves the list as zero, ox, zero, oy, zero, oz.
      // That gives three start-and-end pairs, one per axis, as a LineList needs.
      foreach (Vector3 p in new Vector3[] { s.oz, s.zero, s.oy, s.zero, s.ox, s.zero }) {
        axes = new List<Vector3>._Cons(p, axes);
      }
      return axes.Map<PositionNormalColored>(s.vertexFromHalfRaw.Invoke(s.axisColor.contents));
    }
  }
  /// <summary>fst and snd of a pair.</summary>
  [Serializable()]
  internal class Fst : TypeFunc {
    /// <summary>
    /// Returns a new typed instance on each call, and it only works on pairs whose two items share
    /// one type.
    /// </summary>
    public override object Specialize<T>() { return new Fst<T>(); }
  }
  [Serializable()]
  internal class Fst<T> : FastFunc<Tuple<T, T>, T> {
    public override T Invoke(Tuple<T, T> pair) { return pair.Item1; }
  }
  [Serializable()]
  internal class Snd : TypeFunc {
    public override object Specialize<T>() { return new Snd<T>(); }
  }
  [Serializable()]
  internal class Snd<T> : FastFunc<Tuple<T, T>, T> {
    public override T Invoke(Tuple<T, T> pair) { return pair.Item2; }
  }
  /// <summary>The x and y of the sample grid fset at (i, j).</summary>
  [Serializable()]
  internal class GridX : TypeFunc {
    public Function3DSynorex @this;
    public GridX(Function3DSynorex @this) : base() { this.@this = @this; }
    /// <summary>
    /// GridX and GridY differ only in the flag that selects the xs or the ys array.
    /// </summary>
    public override object Specialize<T>() { return new GridValue<T>(this.@this, true); }
  }
  [Serializable()]
  internal class GridY : TypeFunc {
    public Function3DSynorex @this;
    public GridY(Function3DSynorex @this) : base() { this.@this = @this; }
    public override object Specialize<T>() { return new GridValue<T>(this.@this, false); }
  }
  [Serializable()]
  internal class GridValue<T> : FastFunc<Tuple<int, int>, T> {
    public Function3DSynorex @this;
    public bool First;
    public GridValue(Function3DSynorex @this, bool first) : base() { this.@this = @this; this.First = first; }
    public override T Invoke(Tuple<int, int> ij) {
      // fset.contents is read on every call, so a replaced grid is seen at once. An index outside
      // the array throws IndexOutOfRangeException.
      Tuple<double[,], double[,]> grid = this.@this.fset.contents;
      // Unboxing through object only works when T is double; any other T throws
      // InvalidCastException.
      return (T)(object)(First ? grid.Item1 : grid.Item2)[ij.Item1, ij.Item2];
    }
  }
  /// <summary>The least value of the first n by m array and the greatest of the second.</summary>
  [Serializable()]
  internal class CalcMinMax : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Tuple<double[,], double[,]>, Tuple<int, int>, Tuple<double, double>> {
    public override Tuple<double, double> Invoke(Tuple<double[,], double[,]> arrays, Tuple<int, int> size) {
      // Starting at +∞ and -∞ lets any element replace them, so a size of (0, m) returns (+∞, -∞).
      // For example, the values {0.2, 0.9, 0.4} give (0.2, 0.9). Math.Min and Math.Max return NaN
      // if either argument is NaN, so a single NaN spreads to the result.
      double min = double.PositiveInfinity, max = double.NegativeInfinity;
      for (int i = 0; i < size.Item1; i++) {
        for (int j = 0; j < size.Item2; j++) {
          min = Math.Min(min, arrays.Item1[i, j]);
          max = Math.Max(max, arrays.Item2[i, j]);
        }
      }
      return new Tuple<double, double>(min, max);
    }
  }
  /// <summary>The colour of a height z on the colour scale.</summary>
  [Serializable()]
  internal class ColorFromZ : TypeFunc {
    public Function3DSynorex @this;
    public ColorFromZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override object Specialize<T>() { return new ColorFromZ<T>(this.@this); }
  }
  [Serializable()]
  internal class ColorFromZ<T> : FastFunc<T, Color> {
    public Function3DSynorex @this;
    public ColorFromZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Color Invoke(T z) { return this.@this.default_colorFromZ.Invoke(Convert.ToDouble(z)); }
  }
  /// <summary>The colour of a height z between min and max: min at the scale's start, max at its end.</summary>
  [Serializable()]
  internal class ScaledColorFromZ : TypeFunc {
    public Function3DSynorex @this;
    public ScaledColorFromZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override object Specialize<T>() { return new ScaledColorFromZ<T>(this.@this); }
  }
  [Serializable()]
  internal class ScaledColorFromZ<T> : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Tuple<T, T>, T, Color> {
    public Function3DSynorex @this;
    public ScaledColorFromZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Color Invoke(Tuple<T, T> minMax, T z) {
      double min = Convert.ToDouble(((FastFunc<Tuple<T, T>, T>)this.@this.fst.Specialize<T>()).Invoke(minMax));
      double max = Convert.ToDouble(((FastFunc<Tuple<T, T>, T>)this.@this.snd.Specialize<T>()).Invoke(minMax));
      // Maps z into 0..1 within the range: with min 0.2 and max 0.9, z = 0.55 gives 0.5, the
      // middle of the scale. A flat surface, where max ≤ min, gets 0.5 to avoid dividing by zero.
      // Values outside the range give fractions outside 0..1.
      double scaled = max > min ? (Convert.ToDouble(z) - min) / (max - min) : 0.5;
      return ((FastFunc<double, Color>)this.@this.colorFromZ.Specialize<double>()).Invoke(scaled);
    }
  }
  /// <summary>The point (x, y, z).</summary>
  [Serializable()]
  internal class PointFromXYZ : TypeFunc {
    public Function3DSynorex @this;
    public PointFromXYZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override object Specialize<T>() { return new PointFromXYZ<T>(this.@this); }
  }
  [Serializable()]
  internal class PointFromXYZ<T> : FastFunc<Tuple<T, T, T>, Vector3> {
    public Function3DSynorex @this;
    public PointFromXYZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Vector3 Invoke(Tuple<T, T, T> xyz) {
      // The coordinates go through doubles into mkVertex, where they are narrowed to float.
      return this.@this.mkVertex.Invoke(new Tuple<double, double, double>(Convert.ToDouble(xyz.Item1), Convert.ToDouble(xyz.Item2), Convert.ToDouble(xyz.Item3)));
    }
  }
  /// <summary>The vertex at (x, y, z), coloured by z between min and max.</summary>
  [Serializable()]
  internal class VertexFromXYZ : TypeFunc {
    public Function3DSynorex @this;
    public VertexFromXYZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override object Specialize<T>() { return new VertexFromXYZ<T>(this.@this); }
  }
  [Serializable()]
  internal class VertexFromXYZ<T> : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<Tuple<T, T>, Tuple<T, T, T>, PositionNormalColored> {
    public Function3DSynorex @this;
    public VertexFromXYZ(Function3DSynorex @this) : base() { this.@this = @this; }
    public override PositionNormalColored Invoke(Tuple<T, T> minMax, Tuple<T, T, T> xyz) {
      // The colour depends only on z within minMax, and the position on all three coordinates.
      // Both closures are specialised anew for each vertex.
      Color color = FastFunc<Tuple<T, T>, T>.InvokeFast2<Color>((FastFunc<Tuple<T, T>, FastFunc<T, Color>>)this.@this.scaledColorFromZ.Specialize<T>(), minMax, xyz.Item3);
      Vector3 position = ((FastFunc<Tuple<T, T, T>, Vector3>)this.@this.pointFromXYZ.Specialize<T>()).Invoke(xyz);
      return FastFunc<Color, Vector3>.InvokeFast2<PositionNormalColored>(this.@this.vertexFromHalfRaw, color, position);
    }
  }
  /// <summary>The i-th of n evenly spaced coordinates from 0 to 1.</summary>
  [Serializable()]
  internal class EvenOfFgSets : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, double> {
    public override double Invoke(int n, int i) {
      // For n = 5 this gives 0, 0.25, 0.5, 0.75, 1. With n = 1 the result is 0 / 0, which is NaN
      // and not an exception.
      return i / (n - 1.0);
    }
  }
  /// <summary>The x and y coordinates of an n by m grid over the unit square.</summary>
  [Serializable()]
  internal class EvenFgSets : FastFunc<Tuple<int, int>, Tuple<double[,], double[,]>> {
    public Function3DSynorex @this;
    public EvenFgSets(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Tuple<double[,], double[,]> Invoke(Tuple<int, int> size) {
      int n = size.Item1, m = size.Item2;
      double[,] xs = new double[n, m], ys = new double[n, m];
      // xs varies only with the row i and ys only with the column j. For example, n = 3 and m = 2
      // give xs rows of 0, 0.5 and 1, and ys columns of 0 and 1.
      for (int i = 0; i < n; i++) {
        for (int j = 0; j < m; j++) {
          xs[i, j] = FastFunc<int, int>.InvokeFast2<double>(this.@this.even_of_fg_sets, n, i);
          ys[i, j] = FastFunc<int, int>.InvokeFast2<double>(this.@this.even_of_fg_sets, m, j);
        }
      }
      return new Tuple<double[,], double[,]>(xs, ys);
    }
  }
  /// <summary>One step of a strip: the grid points (i, j) and (i + 1, j).</summary>
  [Serializable()]
  internal class StripStep : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, List<Tuple<int, int>>> {
    public override List<Tuple<int, int>> Invoke(int i, int j) {
      // The two points are one row apart in the same column, so consecutive steps zigzag between
      // the two rows.
      return new List<Tuple<int, int>>._Cons(new Tuple<int, int>(i, j), new List<Tuple<int, int>>._Cons(new Tuple<int, int>(i + 1, j), List<Tuple<int, int>>.uniq_Empty));
    }
  }
  /// <summary>Every grid point of the strips of an n by m grid, strip after strip.</summary>
  [Serializable()]
  internal class StripPoints : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, List<Tuple<int, int>>> {
    public Function3DSynorex @this;
    public StripPoints(Function3DSynorex @this) : base() { this.@this = @this; }
    public override List<Tuple<int, int>> Invoke(int n, int m) {
      List<List<Tuple<int, int>>> strips = FastFunc<int, int>.InvokeFast2<List<List<Tuple<int, int>>>>(this.@this.makeIndexSequences, n, m);
      // Flattening drops the strip boundaries and yields (n - 1)·2m points in all.
      return Microsoft.FSharp.Primitives.Basics.List.concat<List<List<Tuple<int, int>>>, Tuple<int, int>>(strips);
    }
  }
  /// <summary>Draws z = f (x, y) over the sample grid as triangle strips coloured by height.</summary>
  [Serializable()]
  internal class DrawSurface : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<FastFunc<Tuple<double, double>, double>, Device, Unit> {
    public Function3DSynorex @this;
    public DrawSurface(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Unit Invoke(FastFunc<Tuple<double, double>, double> f, Device dev) {
      Function3DSynorex s = this.@this;
      FastFunc<Tuple<int, int>, double> xOf = (FastFunc<Tuple<int, int>, double>)s.gridX.Specialize<double>();
      FastFunc<Tuple<int, int>, double> yOf = (FastFunc<Tuple<int, int>, double>)s.gridY.Specialize<double>();
      // The shape comes from the first array only, so the second array must be at least n by m or
      // GridValue throws.
      int n = s.fset.contents.Item1.GetLength(0), m = s.fset.contents.Item1.GetLength(1);
      double[,] zs = new double[n, m];
      // Every height is sampled before drawing so that the full range is known before any vertex
      // is coloured.
      for (int i = 0; i < n; i++) {
        for (int j = 0; j < m; j++) {
          Tuple<int, int> ij = new Tuple<int, int>(i, j);
          zs[i, j] = f.Invoke(new Tuple<double, double>(xOf.Invoke(ij), yOf.Invoke(ij)));
        }
      }
      // zs is passed as both arrays so that CalcMinMax returns the minimum and maximum of the
      // heights.
      Tuple<double, double> minMax = FastFunc<Tuple<double[,], double[,]>, Tuple<int, int>>.InvokeFast2<Tuple<double, double>>(s.calcMinMax, new Tuple<double[,], double[,]>(zs, zs), new Tuple<int, int>(n, m));
      // Fixing the range once gives every strip the same colour scale.
      FastFunc<Tuple<double, double, double>, PositionNormalColored> vertex = ((FastFunc<Tuple<double, double>, FastFunc<Tuple<double, double, double>, PositionNormalColored>>)s.vertexFromXYZ.Specialize<double>()).Invoke(minMax);
      foreach (List<Tuple<int, int>> strip in FastFunc<int, int>.InvokeFast2<List<List<Tuple<int, int>>>>(s.makeIndexSequences, n, m)) {
        System.Collections.Generic.List<PositionNormalColored> data = new System.Collections.Generic.List<PositionNormalColored>();
        foreach (Tuple<int, int> ij in strip) {
          data.Add(vertex.Invoke(new Tuple<double, double, double>(xOf.Invoke(ij), yOf.Invoke(ij), zs[ij.Item1, ij.Item2])));
        }
        VertexBuffer vb = FastFunc<Device, PositionNormalColored[]>.InvokeFast2<VertexBuffer>(s.createVertexBuffer, dev, data.ToArray());
        // A strip of 2m vertexes draws 2m - 2 triangles, so m = 3 gives 6 vertexes and 4
        // triangles, and m = 1 gives none. The buffer is created and freed once per strip on every
        // frame.
        FastFunc<VertexBuffer, PrimitiveType>.InvokeFast4<int, Device, Unit>(s.drawGrid, vb, PrimitiveType.TriangleStrip, data.Count - 2, dev);
        vb.Dispose();
      }
      return null;
    }
  }
  /// <summary>The logistic function of x, centred at a, with steepness b.</summary>
  [Serializable()]
  internal class Sigmoid : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<double, Tuple<double, double>, double> {
    public Function3DSynorex @this;
    public Sigmoid(Function3DSynorex @this) : base() { this.@this = @this; }
    public override double Invoke(double x, Tuple<double, double> ab) {
      // x = a gives 0.5. With b > 0 the result rises with x, and a larger b makes it steeper. For
      // example, a = 0.5, b = 10 and x = 0.6 give 1 / (1 + e^-1) ≈ 0.731.
      return 1.0 / (1.0 + Math.Exp(-(x - ab.Item1) * ab.Item2));
    }
  }
  /// <summary>The i-th of n coordinates from 0 to 1, spaced as the density fd.</summary>
  [Serializable()]
  internal class Interpolate : FastFunc<FastFunc<double, double>, FastFunc<int, FastFunc<int, double>>> {
    public Function3DSynorex @this;
    public Interpolate(Function3DSynorex @this) : base() { this.@this = @this; }
    public override FastFunc<int, FastFunc<int, double>> Invoke(FastFunc<double, double> fd) {
      // fd is captured here, and the result is curried on n and then on i.
      return new InterpolateBy(fd);
    }
  }
  [Serializable()]
  internal class InterpolateBy : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, double> {
    public FastFunc<double, double> fd;
    public InterpolateBy(FastFunc<double, double> fd) : base() { this.fd = fd; }
    public override double Invoke(int n, int i) {
      double sum = 0.0, total = 0.0;
      // Weights fd at k/(n - 1) for k = 0..n - 2, and coordinate i is the share of weight before
      // i. For example, with n = 3 and fd(x) = 1 + x the weights are 1 and 1.5, so i = 0, 1, 2
      // give 0, 0.4 and 1. A larger fd leaves a wider gap after that point, a constant fd
      // reproduces i/(n - 1), and fd must not be negative for the coordinates to increase.
      for (int k = 0; k < n - 1; k++) {
        double w = fd.Invoke(k / (n - 1.0));
        total += w;
        if (k < i) {
          sum += w;
        }
      }
      // A zero total, from n ≤ 1 or from fd being zero everywhere, returns 0 instead of dividing
      // by zero.
      return total == 0.0 ? 0.0 : sum / total;
    }
  }
  /// <summary>The x and y coordinates of an n by m grid spaced as the density fd.</summary>
  [Serializable()]
  internal class Surface : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<FastFunc<double, double>, Tuple<int, int>, Tuple<double[,], double[,]>> {
    public Function3DSynorex @this;
    public Surface(Function3DSynorex @this) : base() { this.@this = @this; }
    public override Tuple<double[,], double[,]> Invoke(FastFunc<double, double> fd, Tuple<int, int> size) {
      // The interpolating closure is built once, but each entry reruns its weight loop. That costs
      // n·m·(n + m - 2) calls to fd.
      FastFunc<int, FastFunc<int, double>> at = this.@this.interpolate.Invoke(fd);
      int n = size.Item1, m = size.Item2;
      double[,] xs = new double[n, m], ys = new double[n, m];
      for (int i = 0; i < n; i++) {
        for (int j = 0; j < m; j++) {
          xs[i, j] = FastFunc<int, int>.InvokeFast2<double>(at, n, i);
          ys[i, j] = FastFunc<int, int>.InvokeFast2<double>(at, m, j);
        }
      }
      return new Tuple<double[,], double[,]>(xs, ys);
    }
  }
    [Serializable()]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class TimerElapsedEvent : IEvent<ElapsedEventHandler, ElapsedEventArgs> {
      /// <summary>
      /// Exposes Timer.Elapsed as an F# IEvent, where AddHandler and RemoveHandler pass delegates
      /// straight through. Add wraps each callback in a new TimerElapsedHandler and does not keep
      /// that delegate, so RemoveHandler has nothing to match it against.
      /// </summary>
      public System.Timers.Timer eventTarget;
      public TimerElapsedEvent(System.Timers.Timer eventTarget) : base() { this.eventTarget = eventTarget; }
      public void AddHandler(ElapsedEventHandler handler) {
        eventTarget.Elapsed += handler;
      }
      public void RemoveHandler(ElapsedEventHandler handler) {
        eventTarget.Elapsed -= handler;
      }
      public void Add(FastFunc<ElapsedEventArgs, Unit> callback) {
        eventTarget.Elapsed += new ElapsedEventHandler(new TimerElapsedHandler(callback).Invoke);
      }
    }
    [Serializable()]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class TimerElapsedHandler {
      public FastFunc<ElapsedEventArgs, Unit> eventDelegate;
      public TimerElapsedHandler(FastFunc<ElapsedEventArgs, Unit> eventDelegate) : base() { this.eventDelegate = eventDelegate; }
      /// <summary>
      /// Bridges the .NET (sender, e) signature to a one-argument F# function, dropping sender.
      /// </summary>
      internal void Invoke(object sender, ElapsedEventArgs e) {
        eventDelegate.Invoke(e);
      }
    }
    [Serializable()]
    internal class RefreshOnElapsed : FastFunc<ElapsedEventArgs, Unit> {
      public Function3DSynorex Owner;
      public RefreshOnElapsed(Function3DSynorex owner) : base() { this.Owner = owner; }
      public override Unit Invoke(ElapsedEventArgs e) {
        // Only invalidates; the redraw happens in the control's paint handler.
        Owner.Invalidate();
        return null;
      }
    }
  [Serializable()]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class DeviceDisposingEvent : IEvent<EventHandler, EventArgs> {
    /// <summary>
    /// The same adapter pattern as TimerElapsedEvent, applied to Device.Disposing.
    /// </summary>
    public Device eventTarget;
    public DeviceDisposingEvent(Device eventTarget) : base() { this.eventTarget = eventTarget; }
    public void AddHandler(EventHandler handler) {
      eventTarget.Disposing += handler;
    }
    public void RemoveHandler(EventHandler handler) {
      eventTarget.Disposing -= handler;
    }
    public void Add(FastFunc<EventArgs, Unit> callback) {
      eventTarget.Disposing += new EventHandler(new DeviceDisposingHandler(callback).Invoke);
    }
  }
  [Serializable()]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class DeviceDisposingHandler {
    public FastFunc<EventArgs, Unit> eventDelegate;
    public DeviceDisposingHandler(FastFunc<EventArgs, Unit> eventDelegate) : base() { this.eventDelegate = eventDelegate; }
    internal void Invoke(object sender, EventArgs e) {
      eventDelegate.Invoke(e);
    }
  }
  [Serializable()]
  internal class DisposeTimer : FastFunc<EventArgs, Unit> {
    public Function3DSynorex Owner;
    public DisposeTimer(Function3DSynorex owner) : base() { this.Owner = owner; }
    public override Unit Invoke(EventArgs _arg1) {
      // Stops the owner's timer without disposing it, so its ticks stop invalidating once the
      // device is going away.
      Owner.timer.Stop();
      return null;
    }
  }
  /// <summary>Titles the tool window with the plot's name and its axes.</summary>
  [Serializable()]
  internal class UpdateTitle : FastFunc<double, Unit> {
    public Function3DSynorex Owner;
    public UpdateTitle(Function3DSynorex owner) : base() { this.Owner = owner; }
    public override Unit Invoke(double t) {
      // t is unused. titles needs at least three entries, or the indexing throws: for example,
      // appName "Plot" with titles x, y, z gives "Plot (x, y, z)".
      Owner.ToolWindow.Caption = String.Format("{0} ({1}, {2}, {3})", Owner.appName, Owner.titles[0], Owner.titles[1], Owner.titles[2]);
      return null;
    }
  }
  /// <summary>Draws the surface of the function at the frame's time t.</summary>
  [Serializable()]
  internal class UpdateFunction : FastFunc<double, Unit> {
    public Function3DSynorex Owner;
    public UpdateFunction(Function3DSynorex owner) : base() { this.Owner = owner; }
    public override Unit Invoke(double t) {
      // myFn.contents applied to t gives the surface function for this moment, and drawSurface
      // draws it on the owner's device.
      return FastFunc<FastFunc<Tuple<double, double>, double>, Device>.InvokeFast2<Unit>(Owner.drawSurface, Owner.myFn.contents.Invoke(t), Owner.dev);
    }
  }
  [Serializable()]
  internal class SetRenderState : FastFunc<double, Unit> {
    public Function3DSynorex Owner;
    public SetRenderState(Function3DSynorex owner) : base() { this.Owner = owner; }
    public override Unit Invoke(double t) {
      // t is unused; the surface render states are set again on every frame.
      return Owner.surfaceRenderStates.Invoke(Owner.dev);
    }
  }
  [Serializable()]
  internal class HandleKeysOnDraw : FastFunc<double, Unit> {
    public Function3DSynorex Owner;
    public HandleKeysOnDraw(Function3DSynorex owner) : base() { this.Owner = owner; }
    public override Unit Invoke(double t) {
      // The view transform is rebuilt from current_viewpoint on every frame, so changes made by
      // ApplyEvent show up on the next draw.
      return FastFunc<view, Device>.InvokeFast2<Unit>(Owner.handleKeys, Owner.current_viewpoint, Owner.dev);
    }
  }
    [Serializable()]
    internal class RaiseDrawScene : FastFunc<Unit, Unit> {
      public FastFunc<double, Unit> doDrawScene;
      public Function3DSynorex Owner;
      public RaiseDrawScene(Function3DSynorex owner, FastFunc<double, Unit> doDrawScene) : base() { this.Owner = owner; this.doDrawScene = doDrawScene; }
      public override Unit Invoke(Unit _unit) {
        // The clock is read once and the seconds are passed on, so every part of one frame shares
        // the same t.
        return doDrawScene.Invoke(Owner.gettickcount.Invoke(null));
      }
    }
}
