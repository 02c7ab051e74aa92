/*
 * Draws, with Direct3D inside a Synorex window, a surface for a function that takes a double and
 * an (x, y) pair and returns a double, and lets the user turn the view with the mouse and keys.
 * The constructor fills many curried function fields from Function3DClosures; many receive `this`
 * and so can read the control's shared fields. It also builds the gray grid vertices, the axis
 * vertices and a 20-by-20 data set. Show must run before anything is drawn: it creates the device,
 * wires the timer and the device-disposing event, and subscribes the DrawScene handlers. OnPaint
 * then passes the device, present parameters and a DrawScene-raising callback to fillData, while
 * input becomes moveEvent values applied to current_viewpoint.
 */
namespace VSLab.Chart3D
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.DirectX;
    using Microsoft.DirectX.Direct3D;
    using System.Timers;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Primitives.Basics;
    using Microsoft.FSharp.Control;
    using VSLab.Core.FSharp;


    [System.Serializable]
    public class Function3DSynorex : Synorex, System.IDisposable
    {
      // Member fields
      internal string appName;
      /// <summary>
      /// Holds Some(last mouse args) while a button is held and null (None) otherwise; OnMouseMove
      /// reads it to turn a drag into position deltas.
      /// </summary>
      internal Ref<Option<MouseEventArgs>> lastMouseDown;
      internal view current_viewpoint;
      /// <summary>
      /// Axis names indexed 0, 1 and 2 for X, Y and Z, read and written only through the XAxisName,
      /// YAxisName and ZAxisName properties.
      /// </summary>
      internal string[] titles = { "x", "y", "z" };
      /// <summary>
      /// Stays null until Show creates the device, so OnPaint and Dispose both check it before use.
      /// </summary>
      internal Device dev = null;
      internal PresentParameters pp;
      internal System.Timers.Timer timer;
    
      /// <summary>
      /// Item1 is the trigger function and Item2 the event exposed as DrawScene; OnPaint hands
      /// Item1 to RaiseDrawScene.
      /// </summary>
      internal Tuple<FastFunc<double, Unit>, IEvent<double>> eventPair;

      internal FastFunc<FastFunc<double, double>,
          FastFunc<Tuple<int, int>, Tuple<double[,], double[,]>>>
      surface = null;
      internal FastFunc<FastFunc<double, double>,
          FastFunc<int, FastFunc<int, double>>>
      interpolate = null;
      internal FastFunc<double,
          FastFunc<Tuple<double, double>, double>>
      sigmoid = null;
      internal Ref<Tuple<double, double>> sig_params;
      internal FastFunc<FastFunc<Tuple<double, double>, double>,
          FastFunc<Device, Unit>>
                     drawSurface = null;
      internal FastFunc<int, FastFunc<int, List<Tuple<int, int>>>>
      stripPoints = null,
      stripStep = null;
      /// <summary>
      /// Current data set as a pair of 2D arrays, starting from even_fg_sets at (20, 20); kept in a
      /// Ref cell so its contents can be swapped without replacing the cell.
      /// </summary>
      internal Ref<Tuple<double[,], double[,]>> fset;
      internal FastFunc<Tuple<int, int>,
          Tuple<double[,], double[,]>>
      even_fg_sets = null;
      internal FastFunc<int, FastFunc<int, double>>
      even_of_fg_sets = null;

      /// <summary>
      /// TypeFunc values are generic functions that must be specialised to a concrete type before
      /// being invoked, as the constructor does with mapRange.
      /// </summary>
      internal TypeFunc pointFromXYZ, colorFromZ, vertexFromXYZ, scaledColorFromZ;
      internal FastFunc<Tuple<double[,], double[,]>,
          FastFunc<Tuple<int, int>, Tuple<double, double>>>
      calcMinMax = null; internal TypeFunc fst, snd, gridX, gridY;
      internal List<CustomVertex.PositionNormalColored> axis_vertexes;
      internal FastFunc<Unit, List<CustomVertex.PositionNormalColored>> zeroToXYCross;

      internal List<CustomVertex.PositionNormalColored> colored_vertexes;
      internal List<Vector3> vertexes;

      /// <summary>
      /// Segment count of the gray grid; the constructor passes it as the upper bound of the row
      /// range.
      /// </summary>
      internal int num_seg;
      internal FastFunc<view, FastFunc<Device, Unit>> handleKeys;

      internal FastFunc<view, FastFunc<moveEvent, Unit>> applyEvent;

      internal FastFunc<int, FastFunc<int, List<List<Tuple<int, int>>>>> makeIndexSequences;
      internal FastFunc<int, FastFunc<int, List<Tuple<int, int>>>> MakeIndexSequence;
      internal FastFunc<List<CustomVertex.PositionNormalColored>, FastFunc<Device, Unit>> translateFromXYZ, translateFromR;
      internal FastFunc<VertexBuffer, FastFunc<PrimitiveType, FastFunc<int, FastFunc<Device, Unit>>>> drawGrid;
      internal FastFunc<Device, FastFunc<CustomVertex.PositionNormalColored[], VertexBuffer>> createVertexBuffer;
      internal FastFunc<Device, Unit> surfaceRenderStates;
      internal FastFunc<Device, FastFunc<Function3DSynorex, Unit>> drawScene;
      internal FastFunc<Device, FastFunc<PresentParameters, FastFunc<Function3DSynorex, FastFunc<FastFunc<Unit, Unit>, Unit>>>> fillData;
      internal FastFunc<Color, FastFunc<Device, Unit>> fillColor; internal FastFunc<Function3DSynorex, FastFunc<FastFunc<Unit, Unit>, Unit>> setScene;
      internal FastFunc<Device, FastFunc<PresentParameters, FastFunc<FastFunc<Unit, Unit>, Unit>>> setupDevice;
      internal FastFunc<Unit, PresentParameters> defaultPP;
      internal FastFunc<double, Color> default_colorFromZ;
      internal FastFunc<Vector3, FastFunc<Matrix, Matrix>> rotAroundAxis;
      internal FastFunc<Vector3, CustomVertex.PositionNormalColored> defaultZeroVertex;
      internal FastFunc<Color, FastFunc<Vector3, CustomVertex.PositionNormalColored>> vertexFromHalfRaw;
      internal FastFunc<float, FastFunc<Vector3, Vector3>> mulv_float;
      internal Vector3 zero, ox, oy, oz;
      internal FastFunc<Tuple<double, double, double>, Vector3> mkVertex;
      internal double M_PI;
      internal FastFunc<Unit, double> gettickcount;
      internal TypeFunc mapRange;
      /// <summary>
      /// Kept in a Ref cell so the Function setter can swap the plotted function by replacing its
      /// contents, without replacing the cell itself.
      /// </summary>
      internal Ref<FastFunc<double,
      FastFunc<Tuple<double, double>, double>>>
          myFn;
      /// <summary>
      /// Ref cells let the AxisColor and Background setters change the colour by replacing the
      /// contents rather than the cell.
      /// </summary>
      internal Ref<Color> axisColor, background;
      /// <summary>
      /// Filled with `this` only as the constructor's last step, so anything reading self.contents
      /// during construction sees null.
      /// </summary>
      internal Ref<Function3DSynorex> self;
      
      // Constructor
      public Function3DSynorex()
      {
        // axisColor is set here, before axis_vertexes is built further down; the AxisColor setter
        // rebuilds that list after each change, so the list reflects the colour current when it
        // was built.
        self = new Ref<Function3DSynorex>(null);
        axisColor = new Ref<Color>(Color.White);
        background = new Ref<Color>(Color.Black);
        myFn = new Ref<FastFunc<double,
                                       FastFunc<Tuple<double, double>, double>>>(
            new Function3DClosures.DefaultFunction());
        mapRange = new Function3DClosures.MapRange();
        gettickcount = new Function3DClosures.TickCount();
        M_PI = Math.PI;
        mkVertex = new Function3DClosures.MakeVertex();
        zero = mkVertex.Invoke(new Tuple<double,double,double>(0.0, 0.0, 0.0));
        ox = mkVertex.Invoke(new Tuple<double,double,double>(1.0, 0.0, 0.0));
        oy = mkVertex.Invoke(new Tuple<double,double,double>(0.0, 1.0, 0.0));
        oz = mkVertex.Invoke(new Tuple<double,double,double>(0.0, 0.0, 1.0));
        mulv_float = new Function3DClosures.ScaleVector();
        vertexFromHalfRaw = new Function3DClosures.VertexFromHalfRaw(this);
        defaultZeroVertex = new Function3DClosures.DefaultZeroVertex(this);
        rotAroundAxis = new Function3DClosures.RotateAroundAxis();
        default_colorFromZ = new Function3DClosures.DefaultColorFromZ();
        defaultPP = new Function3DClosures.DefaultPresentParameters();
        setupDevice = new Function3DClosures.SetupDevice(this);
        setScene = new Function3DClosures.SetScene();
        fillColor = new Function3DClosures.FillColor();
        fillData = new Function3DClosures.FillData(this);
        drawScene = new Function3DClosures.DrawSceneFunction();
        surfaceRenderStates = new Function3DClosures.SurfaceRenderStates();
        createVertexBuffer = new Function3DClosures.CreateVertexBuffer();
        drawGrid = new Function3DClosures.DrawGrid();
        translateFromR = new Function3DClosures.TranslateFromR(this);
        translateFromXYZ = new Function3DClosures.TranslateFromXYZ(this);
        MakeIndexSequence = new Function3DClosures.MakeIndexSequence(this);
        makeIndexSequences = new Function3DClosures.MakeIndexSequences(this);
        applyEvent = new Function3DClosures.ApplyEvent(this);
        handleKeys = new Function3DClosures.HandleKeys(this);
        num_seg = 6;
        // mapRange is generic, so it is first specialised to produce rows of Vector3; InvokeFast3
        // then passes 0, num_seg and GridRow, which yields one vertex row per index, and concat
        // flattens the rows into the single vertexes list.
        FastFunc<int, FastFunc<int, FastFunc<FastFunc<int, List<Vector3>>, List<List<Vector3>>>>> rangeMap =
            (FastFunc<int, FastFunc<int, FastFunc<FastFunc<int, List<Vector3>>, List<List<Vector3>>>>>)mapRange.Specialize<List<Vector3>>();
        List<List<Vector3>> rows = FastFunc<int, int>.InvokeFast3<FastFunc<int, List<Vector3>>, List<List<Vector3>>>(
            rangeMap, 0, num_seg, new Function3DClosures.GridRow(this));
        vertexes = Microsoft.FSharp.Primitives.Basics.List.concat<List<List<Vector3>>, Vector3>(rows);
        // Partially applying vertexFromHalfRaw to Color.Gray gives a one-argument function, which
        // is mapped over every grid vertex.
        colored_vertexes = vertexes.Map<CustomVertex.PositionNormalColored>(vertexFromHalfRaw.Invoke(Color.Gray));
        zeroToXYCross = new Function3DClosures.ZeroToXYCross(this);
        axis_vertexes = zeroToXYCross.Invoke(null);
        gridY = new Function3DClosures.GridY(this);
        gridX = new Function3DClosures.GridX(this);
        snd = new Function3DClosures.Snd();
        fst = new Function3DClosures.Fst();
        calcMinMax = new Function3DClosures.CalcMinMax();
        scaledColorFromZ = new Function3DClosures.ScaledColorFromZ(this);
        vertexFromXYZ = new Function3DClosures.VertexFromXYZ(this);
        colorFromZ = new Function3DClosures.ColorFromZ(this);
        pointFromXYZ = new Function3DClosures.PointFromXYZ(this);
        even_of_fg_sets = new Function3DClosures.EvenOfFgSets();
        even_fg_sets = new Function3DClosures.EvenFgSets(this);
        // Initial data set at a 20-by-20 resolution.
        fset = new Ref<Tuple<double[,], double[,]>>(even_fg_sets.Invoke(new Tuple<int, int>(20, 20)));
        stripStep = new Function3DClosures.StripStep();
        stripPoints = new Function3DClosures.StripPoints(this);
        drawSurface = new Function3DClosures.DrawSurface(this);
        // Starting sigmoid parameters (0.0, 1.5).
        sig_params = new Ref<Tuple<double, double>>(new Tuple<double, double>(0.0, 1.5));
        sigmoid = new Function3DClosures.Sigmoid(this);
        interpolate = new Function3DClosures.Interpolate(this);
        surface = new Function3DClosures.Surface(this);
        eventPair = IEventModule.create<double>();
        // Fires every 50 ms, but is only started at the end of Show.
        timer = new System.Timers.Timer(50.0);
        pp = defaultPP.Invoke(null);
        // Starting view: zero yaw, pitch and roll (identity rotation), the vector 0.5 * (1, 1, 1)
        // = (0.5, 0.5, 0.5), and 2.0.
        current_viewpoint = new view(Matrix.RotationYawPitchRoll(0.0f, 0.0f, 0.0f),
            FastFunc<float, Vector3>.InvokeFast2<Vector3>(mulv_float, 0.5f, ox + oy + oz),
            2.0);
        lastMouseDown = new Ref<Option<MouseEventArgs>>(null);
        appName = "VSLab 3D function";
        self.contents = this;
      }

      /// <summary>
      /// Write-only; keeps appName and the base Name equal.
      /// </summary>
      public string Name
      {
        set { appName = value; base.Name = value; }
      }

      /// <summary>
      /// base.Show runs first, and only then is the Direct3D device created on SynorexHandle, using
      /// adapter 0, a hardware device type, software vertex processing and the pp built in the
      /// constructor.
      /// </summary>
      public override void Show()
      {
        base.Show();
        dev = new Device(0,
            Microsoft.DirectX.Direct3D.DeviceType.Hardware,
            this.SynorexHandle,
            CreateFlags.SoftwareVertexProcessing, pp);
        // Opaque plus AllPaintingInWmPaint, together with the empty OnPaintBackground, stop
        // WinForms from erasing the background, so only the Direct3D frame paints the area.
        this.SetStyle(ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
        IEvent<ElapsedEventArgs> elapsed = new Function3DClosures.TimerElapsedEvent(timer);
        elapsed.Add(new Function3DClosures.RefreshOnElapsed(this));
        IEvent<System.EventArgs> disposing = new Function3DClosures.DeviceDisposingEvent(dev);
        // When the device raises its disposing event, DisposeTimer runs with this control.
        disposing.Add(new Function3DClosures.DisposeTimer(this));
        // drawScene is called once here, before the four DrawScene handlers below are subscribed.
        FastFunc<Device, Function3DSynorex>.InvokeFast2<Unit>(this.drawScene, dev, this);
        // Handlers are added in this order: title, function, render state, keys.
        DrawScene.Add(new Function3DClosures.UpdateTitle(this));
        DrawScene.Add(new Function3DClosures.UpdateFunction(this));
        DrawScene.Add(new Function3DClosures.SetRenderState(this));
        DrawScene.Add(new Function3DClosures.HandleKeysOnDraw(this));
        // Started last, once the device and every handler exist, so timer ticks never find a null
        // device.
        timer.Start();
      }

      /// <summary>
      /// Only the event side of eventPair; callers can subscribe but cannot raise it.
      /// </summary>
      public IEvent<double> DrawScene
      {
        get { return eventPair.Item2; }
      }

      public Device Device
      {
        get { return dev; }
      }

      public System.Timers.Timer Timer
      {
        get { return timer; }
      }

      public string XAxisName
      {
        get { return titles[0]; }
        // Each axis-name setter invalidates the control so the next paint shows the new name.
        set { titles[0] = value; base.Invalidate(); }
      }

      public string YAxisName
      {
        get { return titles[1]; }
        set { titles[1] = value; base.Invalidate(); }
      }

      public string ZAxisName
      {
        get { return titles[2]; }
        set { titles[2] = value; base.Invalidate(); }
      }

      public FastFunc<double,
          FastFunc<Tuple<double, double>, double>> Function
      {
        get { return myFn.contents; }
        // Replaces the contents of myFn rather than the cell, then invalidates to request a
        // repaint.
        set { myFn.contents = value; base.Invalidate(); }
      }

      [System.ComponentModel.Category("Style")]
      public System.Drawing.Color AxisColor
      {
        get { return axisColor.contents; }
        set
        {
          axisColor.contents = value;
          // Rebuilt after the colour changes so the axis vertices use the new colour.
          axis_vertexes = zeroToXYCross.Invoke(null);
          base.Invalidate();
        }
      }


      [System.ComponentModel.Category("Style")]
      public System.Drawing.Color Background
      {
        get { return background.contents; }
        set { background.contents = value; base.Invalidate(); }
      }

      public override void OnMouseDown(MouseEventArgs args)
      {
        // Marks the start of a drag; the args give the anchor point for the first move delta.
        lastMouseDown.contents = new Option<MouseEventArgs>(args);
      }

      public override void OnMouseUp(MouseEventArgs _arg3)
      {
        // Clearing the anchor ends the drag, so later moves with no button held are ignored.
        lastMouseDown.contents = null;
      }

      /// <summary>
      /// Example: anchor (100, 50), current (110, 40) gives dx = 10 and dy = 50 - 40 = 10. Y is
      /// inverted so that dragging upward is positive. The current args then become the new anchor,
      /// so each move applies only the step since the last one.
      /// </summary>
      public override void OnMouseMove(MouseEventArgs args)
      {
        Option<MouseEventArgs> opt = lastMouseDown.contents;
        if (opt == null)
        {
          return;
        }
        else
        {
          MouseEventArgs lastArgs = opt._Some1;
          // OK, lastMouseDown was of the form (Some(args)).  We can update the view accordingly
          moveEvent mv = new moveEvent(
            args.X - lastArgs.X,
            lastArgs.Y - args.Y,
            (int)args.Button,
            (int)Control.ModifierKeys
          );
          FastFunc<view, moveEvent>.InvokeFast2<Unit>(this.applyEvent, this.current_viewpoint, mv);
          lastMouseDown.contents = new Option<MouseEventArgs>(args);
        }

      }

      /// <summary>
      /// Returning true for every key makes arrow keys reach OnKeyDown instead of being used for
      /// focus navigation.
      /// </summary>
      public override bool IsInputKey(Keys k)
      {
        return true;
      }

      /// <summary>
      /// Arrows and WASD map to steps of 5 on one axis, and any other key maps to (0, 0).
      /// applyEvent is still called for every key, with its key code and modifiers, where
      /// OnMouseMove passes the mouse button instead.
      /// </summary>
      public override void OnKeyDown(KeyEventArgs e)
      {
        Tuple<int, int> deltaxy;
        switch (e.KeyCode)
        {
          case Keys.Left: case Keys.A:
            deltaxy = new Tuple<int, int>(-5, 0);
            break;
          case Keys.Right: case Keys.D:
            deltaxy = new Tuple<int, int>(5, 0);
            break;
          case Keys.Up: case Keys.W:
            deltaxy = new Tuple<int, int>(0, 5);
            break;
          case Keys.Down: case Keys.S:
            deltaxy = new Tuple<int, int>(0, -5);
            break;
          default:
            deltaxy = new Tuple<int, int>(0, 0);
            break;
        }
        FastFunc<view, moveEvent>.InvokeFast2<Unit>(this.applyEvent,
          this.current_viewpoint, new moveEvent(deltaxy.Item1, deltaxy.Item2, (int)e.KeyCode, (int)e.Modifiers));

      }

      /// <summary>
      /// Left empty so the background is never erased before the Direct3D frame is drawn.
      /// </summary>
      public override void OnPaintBackground(PaintEventArgs evt)
      {

      }

      /// <summary>
      /// Nothing is drawn until Show has created the device.
      /// </summary>
      public override void OnPaint(PaintEventArgs evt)
      {
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Device>(dev, null))
        {
          FastFunc<Device, PresentParameters>.InvokeFast4<Function3DSynorex,
              FastFunc<Unit, Unit>, Unit>(fillData, dev, pp, this, new Function3DClosures.RaiseDrawScene(this, eventPair.Item1));
        }
      }


      public override void OnSynorexVisibilityChange(bool v)
      {
        // The timer runs only while the Synorex window is visible.
        timer.Enabled = v;

      }

      /// <summary>
      /// The timer is stopped before the device is disposed, then the device (if Show created one)
      /// and the timer are disposed before the base.
      /// </summary>
      void System.IDisposable.Dispose()
      {
        this.Timer.Stop();
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Device>(dev, null))
          dev.Dispose();
        this.Timer.Dispose();
        base.Dispose();
      }
    }
}
