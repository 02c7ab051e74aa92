/*
 * Closure classes for Function3DFactory: each stores captured values in public fields and forwards
 * its arguments to a Function3DSynorex member or to another function. Several adapt F# curried
 * functions: CurriedGridFunc fixes one argument, ComposedFunc and OffsetFunc compose or shift
 * integer-indexed functions, and IndexPairFunc turns a flat index into a pair of grid positions.
 * ControlRenderFunc hands the owner's cs a SceneRenderFunc, which brackets the owner's ct and a
 * fired event between BeginScene and EndScene and then presents. The per-tick closures take a time
 * value and pass owner fields on, and DeviceResetEvent exposes the device's DeviceReset event to
 * F# code.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.FSharp.Core;
using System.Windows.Forms;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using System.Timers;
using System.Drawing;
using PositionNormalColored = Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalColored;
using System.Runtime.InteropServices;
using VSLab.Chart3D;
using V = VSLab.Chart3D.view;

namespace Function3DClosures {
  static partial class Function3DFactory {
    [Serializable()]
    internal class DensityRowFunc : FastFunc<int, FastFunc<int, double>> {
      public Microsoft.FSharp.Core.FastFunc<double, double> fdensity;
      public Function3DSynorex @this;
      public override Microsoft.FSharp.Core.FastFunc<int, double> Invoke(int index) {
        return this.@this.dw(fdensity, index);
      }
    }
    [Serializable()]
    internal class DensityColumnFunc : FastFunc<int, FastFunc<int, double>> {
      public Microsoft.FSharp.Core.FastFunc<double, double> fdensity;
      public Function3DSynorex @this;
      public override Microsoft.FSharp.Core.FastFunc<int, double> Invoke(int index) {
        return this.@this.dw(fdensity, index);
      }
    }
    [Serializable()]
    internal class ArrayItemFunc : FastFunc<int, double> {
      public double[] arr;
      public ArrayItemFunc(double[] arr) : base() { this.arr = arr; }
      /// <summary>
      /// An index outside arr throws IndexOutOfRangeException.
      /// </summary>
      public override double Invoke(int i) {
        return arr[i];
      }
    }
    [Serializable()]
    internal class RunningSumAccumulator : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<double, Tuple<double, List<double>>, Tuple<double, List<double>>> {
      public double sumx;
      public RunningSumAccumulator(double sumx) : base() { this.sumx = sumx; }
      /// <summary>
      /// A fold step over (running sum, list): it prepends sum/sumx, the share reached before dx,
      /// then adds dx. For example, with sumx = 4 and steps 1 and 3, (0, []) becomes (1, [0]) and
      /// then (4, [0.25; 0]). The list comes out reversed, and a sumx of 0 gives infinities or NaN.
      /// </summary>
      public override Tuple<double, List<double>> Invoke(double dx, Tuple<double, List<double>> state) {
        double sum = state.Item1;
        List<double> rest = state.Item2;
        return new Tuple<double, List<double>>(sum + dx, new List<double>._Cons(sum / sumx, rest));
      }
    }
    [Serializable()]
    internal class DoubleAddFunc : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<double, double, double> {
      public DoubleAddFunc() : base() {
      }
      public override double Invoke(double x, double y) {
        return x + y;
      }
    }
    [Serializable()]
    internal class ComposedFunc : FastFunc<int, double> {
      public FastFunc<double, double> OuterFunc;
      public FastFunc<int, double> InnerFunc;
      public ComposedFunc(FastFunc<double, double> fd, FastFunc<int, double> f) : base() { this.OuterFunc = fd; this.InnerFunc = f; }
      public override double Invoke(int x) {
        // InnerFunc runs first and OuterFunc is applied to its result.
        return OuterFunc.Invoke(InnerFunc.Invoke(x));
      }
    }
    [Serializable()]
    internal class SynorexSampleFunc : FastFunc<int, double> {
      public int Row;
      public Function3DSynorex @this;
      /// <summary>
      /// Row is fixed at creation, and only the column comes from the call.
      /// </summary>
      public override double Invoke(int column) {
        return this.@this.dq(Row, column);
      }
    }
    [Serializable()]
    internal class GridVertexFunc : FastFunc<Tuple<int, int>, PositionNormalColored> {
      public Color Color;
      public double[,] XValues;
      public double[,] YValues;
      public Tuple<double, double, double>[] data;
      public Function3DSynorex @this;
      public override PositionNormalColored Invoke(Tuple<int, int> index) {
        int i = index.Item1;
        int j = index.Item2;
        // Passes the grid arrays, the data, the colour and the cell's two indexes to dn.
        return this.@this.dn<double, double[,]>(XValues, YValues, data, Color, i, j);
      }
    }
    [Serializable()]
    internal class StripRenderFunc : FastFunc<List<PositionNormalColored>, Unit> {
      public Device device;
      public Function3DSynorex @this;
      public override Unit Invoke(List<PositionNormalColored> strip) {
        this.@this.da(strip, device);
        return null;
      }
    }
    [Serializable()]
    internal class VertexListMapper : FastFunc<List<Tuple<int, int>>, List<PositionNormalColored>> {
      public FastFunc<Tuple<int, int>, PositionNormalColored> Mapper;
      public VertexListMapper(FastFunc<Tuple<int, int>, PositionNormalColored> mapper) : base() {
        Mapper = mapper;
      }
      public override List<PositionNormalColored> Invoke(List<Tuple<int, int>> indices) {
        // ListModule.map keeps the order and length of the index list.
        return ListModule.map<Tuple<int, int>, PositionNormalColored>(Mapper, indices);
      }
    }
    [Serializable()]
    internal class ParametricVertexFunc : FastFunc<Tuple<int, int>, PositionNormalColored> {
      public double[,] XValues;
      public double[,] YValues;
      public Tuple<double, double, double>[] data;
      public Function3DSynorex @this;
      public override PositionNormalColored Invoke(Tuple<int, int> index) {
        int i = index.Item1;
        int j = index.Item2;
        return this.@this.dp<double, double[,]>(XValues, YValues, data, i, j);
      }
    }
    [Serializable()]
    internal class SurfacePointFunc : FastFunc<int, Tuple<double, double, double>> {
      public Microsoft.FSharp.Core.FastFunc<Tuple<double, double>, double> Projection;
      public Function3DSynorex @this;
      /// <summary>
      /// cell.Item2 becomes i and cell.Item1 becomes j, and dk is then called with (j, i), so it
      /// gets the pair in its own order. bx.contents is read again before dk, which picks up a grid
      /// replaced in between. The third coordinate is Projection at (x, y).
      /// </summary>
      public override Tuple<double, double, double> Invoke(int k) {
        Tuple<int, int> cell;
        Tuple<double[,], double[,]> grid = this.@this.bx.contents;
        double[,] xs = grid.Item1;
        double[,] ys = grid.Item2;
        cell = this.@this.dm<double, double[,]>(xs, ys, k);
        int i = cell.Item2;
        int j = cell.Item1;
        grid = this.@this.bx.contents;
        xs = grid.Item1;
        ys = grid.Item2;
        Tuple<double, double> point = this.@this.dk(xs, ys, j, i);
        double y = point.Item2;
        double x = point.Item1;
        return new Tuple<double, double, double>(x, y, Projection.Invoke(new Tuple<double, double>(x, y)));
      }
    }
    [Serializable()]
    internal class StripRowsFunc : FastFunc<int, List<List<Tuple<int, int>>>> {
      public int Divisions;
      public Function3DSynorex @this;
      public override List<List<Tuple<int, int>>> Invoke(int i) {
        // Runs ci from 0 to Divisions - 2, with a StripSegmentFunc for row i.
        return this.@this.ci<List<Tuple<int, int>>>(0, Divisions - 2, new StripSegmentFunc(this.@this, i));
      }
    }
    [Serializable()]
    internal partial class StripSegmentFunc : FastFunc<int, List<Tuple<int, int>>> {
      public int Row;
      public Function3DSynorex @this;
      public override List<Tuple<int, int>> Invoke(int column) {
        return this.@this.ds(Row, column);
      }
    }
    [Serializable()]
    internal class HeightSampleFunc : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, double> {
      public Function3DSynorex @this;
      public override double Invoke(int i, int j) {
        return this.@this.dq(i, j);
      }
    }
    [Serializable()]
    internal class HeightSampleFuncAlt : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, double> {
      public Function3DSynorex @this;
      public override double Invoke(int i, int j) {
        return this.@this.dq(i, j);
      }
    }
    [Serializable()]
    internal class CurriedGridFunc<U> : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, U> {
      public Microsoft.FSharp.Core.FastFunc<int, FastFunc<int, U>> Curried;
      public int Fixed;
      public CurriedGridFunc(Microsoft.FSharp.Core.FastFunc<int, FastFunc<int, U>> curried, int index) : base() { this.Curried = curried; this.Fixed = index; }
      /// <summary>
      /// i is ignored: the result depends only on Fixed and j. CurriedGridFuncSwapped does the
      /// mirror image, ignoring j.
      /// </summary>
      public override U Invoke(int i, int j) {
        return FastFunc<int, int>.InvokeFast2<U>(Curried, Fixed, j);
      }
    }
    [Serializable()]
    internal class CurriedGridFuncSwapped<T> : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, int, T> {
      public FastFunc<int, FastFunc<int, T>> Curried;
      public int Fixed;
      public CurriedGridFuncSwapped(FastFunc<int, FastFunc<int, T>> curried, int index) : base() { this.Curried = curried; this.Fixed = index; }
      public override T Invoke(int i, int j) {
        return FastFunc<int, int>.InvokeFast2<T>(Curried, Fixed, i);
      }
    }
    [Serializable()]
    internal class ColoredVertexFunc : FastFunc<Vector3, PositionNormalColored> {
      public Color Color;
      public Function3DSynorex @this;
      public override PositionNormalColored Invoke(Vector3 position) {
        return this.@this.cm(Color, position);
      }
    }
    [Serializable()]
    internal class VertexFunc : FastFunc<Vector3, PositionNormalColored> {
      public Function3DSynorex @this;
      public override PositionNormalColored Invoke(Vector3 position) {
        return this.@this.cn(position);
      }
    }
    [Serializable()]
    internal class EdgeListFunc : FastFunc<int, List<Tuple<int, int>>> {
      public int Row;
      public Function3DSynorex @this;
      public override List<Tuple<int, int>> Invoke(int column) {
        return this.@this.db(Row, column);
      }
    }
    [Serializable()]
    internal class IndexPairFunc : FastFunc<int, Tuple<int, int>> {
      public int Column;
      public IndexPairFunc(int column) : base() { this.Column = column; }
      public override Tuple<int, int> Invoke(int k) {
        int row = k / 2;
        // An even k maps to (k/2, Column) and an odd k to (k/2, Column + 1). For example, with
        // Column = 3, k = 0, 1, 2 and 5 give (0,3), (0,4), (1,3) and (2,4).
        if (k % 2 == 0) {
          return new Tuple<int, int>(row, Column);
        }
        return new Tuple<int, int>(row, Column + 1);
      }
    }
    [Serializable()]
    internal class ControlRenderFunc : FastFunc<Unit, Unit> {
      public Device device;
      public Control form;
      public FastFunc<Unit, Unit> fireEvent;
      public Function3DSynorex @this;
      public override Unit Invoke(Unit _unit) {
        // A new SceneRenderFunc is built on every call.
        this.@this.cs<Control>(form, new SceneRenderFunc(this.@this, device, fireEvent));
        return null;
      }
    }
    [Serializable()]
    internal partial class SceneRenderFunc : FastFunc<Unit, Unit> {
      public Device device;
      public FastFunc<Unit, Unit> fireEvent;
      public Function3DSynorex @this;
      public override Unit Invoke(Unit _unit) {
        Unit result;
        // Every exception between BeginScene and Present is caught and turned into unit, so a
        // failing frame is dropped and the caller sees no error.
        try {
          device.BeginScene();
          this.@this.ct(this.@this.bm.contents, device);
          fireEvent.Invoke(null);
          device.EndScene();
          device.Present();
          result = null;
        }
        catch (Exception) {
          result = null;
        }
        return result;
      }
    }
    [Serializable()]
    internal class OffsetFunc<T> : FastFunc<int, T> {
      public int Offset;
      public FastFunc<int, T> Inner;
      public OffsetFunc(int offset, FastFunc<int, T> inner) : base() { this.Offset = offset; this.Inner = inner; }
      public override T Invoke(int i) {
        // For example, with Offset = 2, Invoke(0) returns Inner(2).
        return Inner.Invoke(Offset + i);
      }
    }
    [Serializable()]
    internal class RefreshFunc : FastFunc<double, Unit> {
      public Function3DSynorex Owner;
      public RefreshFunc(Function3DSynorex owner) : base() { this.Owner = owner; }
      public override Unit Invoke(double _arg2) {
        // The time argument is unused; only cd is passed to cw.
        Owner.cw(Owner.cd);
        return null;
      }
    }
    [Serializable()]
    internal class TimedUpdateFunc : FastFunc<double, Unit> {
      public Function3DSynorex Owner;
      public TimedUpdateFunc(Function3DSynorex owner) : base() { this.Owner = owner; }
      public override Unit Invoke(double t) {
        // A new TimedHeightFunc captures this tick's t, so each frame samples the height at its
        // own time.
        Owner.du(new TimedHeightFunc(Owner, t), Owner.cd);
        return null;
      }
    }
    [Serializable()]
    internal class TimedHeightFunc : FastFunc<Tuple<double, double>, double> {
      public Function3DSynorex Owner;
      public double Time;
      public TimedHeightFunc(Function3DSynorex owner, double t) : base() { this.Owner = owner; this.Time = t; }
      public override double Invoke(Tuple<double, double> point) {
        double x = point.Item1;
        double y = point.Item2;
        // The pair is split so that Time, x and y go to dv as three arguments.
        return Owner.dv(Time, x, y);
      }
    }
    [Serializable()]
    internal class ViewRefreshFunc : FastFunc<double, Unit> {
      public Function3DSynorex Owner;
      public ViewRefreshFunc(Function3DSynorex owner) : base() { this.Owner = owner; }
      public override Unit Invoke(double t) {
        // t is unused; the three owner fields go to dh.
        Owner.dh<V>(Owner.cd, Owner.cf, Owner.ce);
        return null;
      }
    }
    [Serializable()]
    internal class ApplyViewFunc : FastFunc<double, Unit> {
      public Function3DSynorex Owner;
      public ApplyViewFunc(Function3DSynorex owner) : base() { this.Owner = owner; }
      public override Unit Invoke(double t) {
        Owner.de(Owner.cf, Owner.cd);
        return null;
      }
    }
    [Serializable()]
    internal class EventForwardFunc : FastFunc<EventArgs, Unit> {
      public Function3DSynorex Owner;
      public EventForwardFunc(Function3DSynorex owner) : base() { this.Owner = owner; }
      public override Unit Invoke(EventArgs _arg1) {
        Owner.cv<Function3DSynorex>(Owner.cd, Owner);
        return null;
      }
    }
    [Serializable()]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class DeviceResetEvent : IEvent<EventHandler, EventArgs> {
      public Device eventTarget;
      public DeviceResetEvent(Device eventTarget) : base() { this.eventTarget = eventTarget; }
      public void AddHandler(EventHandler handler) {
        // The same adapter pattern as DeviceDisposingEvent, applied to DeviceReset, and a callback
        // added with Add keeps no removable delegate.
        eventTarget.DeviceReset += (EventHandler)handler;
      }
      public void RemoveHandler(EventHandler handler) {
        eventTarget.DeviceReset -= (EventHandler)handler;
      }
      public void Add(FastFunc<EventArgs, Unit> callback) {
        eventTarget.DeviceReset += (EventHandler)new EventHandler(new DeviceResetHandler(callback).Invoke);
      }
    }
    [Serializable()]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class DeviceResetHandler {
      public FastFunc<EventArgs, Unit> eventDelegate;
      public DeviceResetHandler(FastFunc<EventArgs, Unit> eventDelegate) : base() { this.eventDelegate = eventDelegate; }
      internal void Invoke(object sender, EventArgs e) {
        eventDelegate.Invoke(e);
      }
    }
    [Serializable()]
    internal class ColoredVertexFuncAlt : FastFunc<Vector3, PositionNormalColored> {
      public Color Color;
      public Function3DSynorex @this;
      public override PositionNormalColored Invoke(Vector3 position) {
        // Same forwarding as ColoredVertexFunc.
        return this.@this.cm(Color, position);
      }
    }
  }
}
