/*
 * Implements a development-environment add-in that exposes a version banner, shows a timed splash
 * window, sets command bar button icons, looks up its own commands and forwards script text to a
 * tool window. The Addin class receives the host's lifecycle and command-status callbacks and
 * hands most of the work to F# function objects built in its constructor. Small adapter classes
 * wrap F# functions as Windows Forms delegates, so the splash form's Paint event and a timer's
 * Tick event can drive F# handlers. The command lookup and the status checks both use names with
 * the "VSLabAddin+Addin." prefix, so the two must agree.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Support
{
  internal static class BuildInfo
  {
    /// <summary>
    /// The text contains embedded newlines, so anything that displays it shows a multi-line banner.
    /// </summary>
    internal static readonly string VersionText = "VSLab ver. 1.2.1\nCopyright (c) Example Software Ltd.  All rights reserved.\n\nDeveloped in collaboration with Sample Institute.";
  }
}

public static partial class VSLabAddin
{
  public static string VSLabVersion
  {
    get { return global::Support.BuildInfo.VersionText; }
  }

  /// <summary>
  /// Lets an F# function that takes paint arguments serve as a PaintEventHandler; the sender is
  /// dropped and only the event arguments reach the function.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  internal sealed class PaintHandlerAdapter
  {
    public global::Microsoft.FSharp.Core.FastFunc<global::System.Windows.Forms.PaintEventArgs, global::Microsoft.FSharp.Core.Unit> handler;

    public PaintHandlerAdapter(global::Microsoft.FSharp.Core.FastFunc<global::System.Windows.Forms.PaintEventArgs, global::Microsoft.FSharp.Core.Unit> handler)
    {
      this.handler = handler;
    }

    /// <summary>
    /// Has the (sender, args) shape a PaintEventHandler needs, so this bound instance method can be
    /// wrapped as that delegate.
    /// </summary>
    internal void Invoke(object sender, global::System.Windows.Forms.PaintEventArgs e)
    {
      handler.Invoke(e);
    }
  }

  [global::System.Serializable]
  internal partial class ScriptSender : global::Microsoft.FSharp.Core.FastFunc<string, global::Microsoft.FSharp.Core.Unit>
  {
    /// <summary>
    /// The add-in whose script window receives the text; its scriptWindow must be set before Invoke
    /// runs, because the window object is read on every call.
    /// </summary>
    public global::VSLabAddin.Addin @this;

    /// <summary>
    /// Finds a public method named ml_send on the window's automation object by reflection and
    /// calls it with the text. If that object is null or has no such method, the call throws
    /// instead of sending. Returns null, which is how F# represents unit.
    /// </summary>
    public override global::Microsoft.FSharp.Core.Unit Invoke(string s)
    {
      object window = this.@this.scriptWindow.Object;
      global::System.Reflection.MethodInfo send = window.GetType().GetMethod("ml_send");
      send.Invoke(window, new object[] { s });
      return null;
    }
  }

  [global::System.Serializable]
  internal class CommandFinder : global::Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<global::EnvDTE80.Commands2, string, global::EnvDTE.Command>
  {
    public CommandFinder()
    {
    }

    /// <summary>
    /// Commands are registered under the "VSLabAddin+Addin." prefix, so a short name such as
    /// "SendLine" is looked up as "VSLabAddin+Addin.SendLine". Any exception from the lookup,
    /// including one for an unknown name, becomes null, so callers must check for null rather than
    /// catch.
    /// </summary>
    public override global::EnvDTE.Command Invoke(global::EnvDTE80.Commands2 cmds, string name)
    {
      try
      {
        return cmds.Item("VSLabAddin+Addin." + name, 0);
      }
      catch (global::System.Exception)
      {
        return null;
      }
    }
  }

  [global::System.Serializable]
  internal partial class SplashPaintHandler : global::Microsoft.FSharp.Core.FastFunc<global::System.Windows.Forms.PaintEventArgs, global::Microsoft.FSharp.Core.Unit>
  {
    public string img;
    public global::System.Windows.Forms.Form form;

    /// <summary>
    /// Captures the splash image path and the target form for use when that form's Paint event
    /// fires.
    /// </summary>
    public SplashPaintHandler(string img, global::System.Windows.Forms.Form form)
    {
      this.img = img;
      this.form = form;
    }
  }

  [global::System.Serializable]
  internal class SplashStarter : global::Microsoft.FSharp.Core.FastFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>
  {
    public SplashStarter()
    {
    }

    /// <summary>
    /// Builds a borderless, topmost splash form of 529 by 320 pixels, attaches painting and a
    /// five-second timer to it, shows it and starts the timer. On the first tick,
    /// SplashTimerHandler stops the timer and disposes the form, so the splash closes itself with
    /// no further calls.
    /// </summary>
    public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.Unit _unit)
    {
      string img = VSLabAddin.fetchVSLabDir() + "Splash.png";
      global::System.Windows.Forms.Timer timer = new global::System.Windows.Forms.Timer();
      // The interval is in milliseconds, so 5000 keeps the splash up for about five seconds.
      timer.Interval = 5000;
      int width = 529;
      int height = 320;
      global::System.Windows.Forms.Form form = new global::System.Windows.Forms.Form();
      form.Text = "VSLab";
      form.Width = width;
      form.Height = height;
      form.TopMost = true;
      form.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
      // The working area excludes the taskbar, so centering uses the usable part of the primary
      // screen.
      global::System.Drawing.Rectangle area = global::System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
      ((global::Microsoft.FSharp.Control.IEvent<global::System.Windows.Forms.PaintEventArgs>)new FormPaintEvent(form)).Add(new SplashPaintHandler(img, form));
      ((global::Microsoft.FSharp.Control.IEvent<global::System.EventArgs>)new TimerTickEvent(timer)).Add(new SplashTimerHandler(timer, form));
      form.Show();
      // Integer division centers the form: with a 1920 by 1040 working area, Left is (1920 - 529)
      // / 2 = 695 and Top is (1040 - 320) / 2 = 360.
      form.Left = (area.Width - width) / 2;
      form.Top = (area.Height - height) / 2;
      // The timer starts only after the form is shown, so the five seconds count from display
      // rather than from construction.
      timer.Start();
      return null;
    }
  }

  /// <summary>
  /// Presents the form's Paint event as an F# event, so F# function values can subscribe through
  /// IEvent.Add.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  internal sealed class FormPaintEvent : global::Microsoft.FSharp.Control.IEvent<global::System.Windows.Forms.PaintEventArgs>, global::Microsoft.FSharp.Control.IDelegateEvent<global::System.Windows.Forms.PaintEventHandler, global::System.Windows.Forms.PaintEventArgs>
  {
    public global::System.Windows.Forms.Form eventTarget;

    public FormPaintEvent(global::System.Windows.Forms.Form eventTarget)
    {
      this.eventTarget = eventTarget;
    }

    /// <summary>
    /// Each Add wraps the function in a new PaintHandlerAdapter that no caller holds, so a handler
    /// added this way can't later be detached through RemoveHandler.
    /// </summary>
    void global::Microsoft.FSharp.Control.IEvent<global::System.Windows.Forms.PaintEventArgs>.Add(global::Microsoft.FSharp.Core.FastFunc<global::System.Windows.Forms.PaintEventArgs, global::Microsoft.FSharp.Core.Unit> b)
    {
      eventTarget.Paint += new global::System.Windows.Forms.PaintEventHandler(new PaintHandlerAdapter(b).Invoke);
    }

    /// <summary>
    /// A plain delegate goes straight onto the form's Paint event, and only delegates passed here
    /// can be detached with RemoveHandler.
    /// </summary>
    public void AddHandler(global::System.Windows.Forms.PaintEventHandler b)
    {
      eventTarget.Paint += b;
    }

    public void RemoveHandler(global::System.Windows.Forms.PaintEventHandler b)
    {
      eventTarget.Paint -= b;
    }
  }

  [global::System.Serializable]
  internal class CommandButtonImageSetter : global::Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<global::Microsoft.VisualStudio.CommandBars.CommandBarButton, string, global::Microsoft.FSharp.Core.Unit>
  {
    public CommandButtonImageSetter()
    {
    }

    /// <summary>
    /// Switches the button to icon-only style, loads the image file, and sets both the picture and
    /// a mask built from it. The using block releases the bitmap and its file once conversion is
    /// done. If the file is missing or unreadable, Image.FromFile throws after the style has
    /// already changed but before the picture is set.
    /// </summary>
    public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.VisualStudio.CommandBars.CommandBarButton b, string img)
    {
      b.Style = global::Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIcon;
      using (global::System.Drawing.Bitmap bitmap = (global::System.Drawing.Bitmap)global::System.Drawing.Image.FromFile(img))
      {
        b.Picture = (global::stdole.StdPicture)OleImageConverter.ConvertImage<global::System.Drawing.Bitmap>(bitmap);
        b.Mask = (global::stdole.StdPicture)OleImageConverter.GetImageMask(bitmap);
      }
      return null;
    }
  }

  /// <summary>
  /// Deriving from AxHost gives access to its protected static GetIPictureFromPicture, which turns
  /// a System.Drawing image into the OLE picture object that command bar buttons accept. Here the
  /// class is used only through its static members.
  /// </summary>
  [global::System.Serializable]
  internal class OleImageConverter : global::System.Windows.Forms.AxHost
  {
    internal OleImageConverter() : base("59EE46BA-677D-4d20-BF10-8D8067CB8B33")
    {
    }

    /// <summary>
    /// Generic only in the image type, so any Image subclass is passed straight to the conversion.
    /// </summary>
    internal static object ConvertImage<T>(T img) where T : global::System.Drawing.Image
    {
      return GetIPictureFromPicture(img);
    }

    /// <summary>
    /// Produces a two-color mask the same size as the image: white where a source pixel counts as
    /// transparent, black everywhere else. The clone supplies the size and format, and every pixel
    /// is then overwritten.
    /// </summary>
    internal static object GetImageMask(global::System.Drawing.Bitmap img)
    {
      global::System.Drawing.Bitmap mask = (global::System.Drawing.Bitmap)img.Clone();
      for (int x = 0; x < img.Width; x++)
      {
        for (int y = 0; y < img.Height; y++)
        {
          global::System.Drawing.Color pixel = img.GetPixel(x, y);
          // A pixel counts as transparent if it equals the named Transparent color or its Name is
          // "0". For an unnamed color, Name is the ARGB value in hex, so "0" means all four
          // channels are zero.
          bool transparent = pixel.Equals(global::System.Drawing.Color.Transparent) || string.Equals(pixel.Name, "0");
          mask.SetPixel(x, y, transparent ? global::System.Drawing.Color.White : global::System.Drawing.Color.Black);
        }
      }
      // The temporary mask is disposed right after conversion, and only the converted picture is
      // returned.
      object picture = GetIPictureFromPicture(mask);
      mask.Dispose();
      return picture;
    }
  }

  /// <summary>
  /// Works like PaintHandlerAdapter, but for Tick: the sender is dropped and the EventArgs go to
  /// the F# function.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  internal sealed class TickHandlerAdapter
  {
    public global::Microsoft.FSharp.Core.FastFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit> handler;

    public TickHandlerAdapter(global::Microsoft.FSharp.Core.FastFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit> handler)
    {
      this.handler = handler;
    }

    internal void Invoke(object sender, global::System.EventArgs e)
    {
      handler.Invoke(e);
    }
  }

  [global::System.Serializable]
  internal class SplashTimerHandler : global::Microsoft.FSharp.Core.FastFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>
  {
    public global::System.Windows.Forms.Timer timer;
    public global::System.Windows.Forms.Form form;

    public SplashTimerHandler(global::System.Windows.Forms.Timer timer, global::System.Windows.Forms.Form form)
    {
      this.timer = timer;
      this.form = form;
    }

    /// <summary>
    /// A Windows Forms timer ticks repeatedly, so it is disabled before the form is disposed;
    /// otherwise this would run again against a form that is already disposed.
    /// </summary>
    public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.EventArgs _arg1)
    {
      timer.Enabled = false;
      form.Dispose();
      return null;
    }
  }

  /// <summary>
  /// Presents the timer's Tick event as an F# event. As with FormPaintEvent, a function added
  /// through IEvent.Add gets a new adapter and can't be removed later.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  internal sealed class TimerTickEvent : global::Microsoft.FSharp.Control.IEvent<global::System.EventArgs>, global::Microsoft.FSharp.Control.IDelegateEvent<global::System.EventHandler, global::System.EventArgs>
  {
    public global::System.Windows.Forms.Timer eventTarget;

    public TimerTickEvent(global::System.Windows.Forms.Timer eventTarget)
    {
      this.eventTarget = eventTarget;
    }

    void global::Microsoft.FSharp.Control.IEvent<global::System.EventArgs>.Add(global::Microsoft.FSharp.Core.FastFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit> b)
    {
      eventTarget.Tick += new global::System.EventHandler(new TickHandlerAdapter(b).Invoke);
    }

    public void AddHandler(global::System.EventHandler b)
    {
      eventTarget.Tick += b;
    }

    public void RemoveHandler(global::System.EventHandler b)
    {
      eventTarget.Tick -= b;
    }
  }

  [global::System.Serializable]
  public partial class Addin : global::EnvDTE.IDTCommandTarget, global::Extensibility.IDTExtensibility2
  {
    /// <summary>
    /// A curried handler, applied first to the host application object and then to the add-in
    /// instance.
    /// </summary>
    internal global::Microsoft.FSharp.Core.FastFunc<object, global::Microsoft.FSharp.Core.FastFunc<object, global::Microsoft.FSharp.Core.Unit>> connectHandler;

    internal global::Microsoft.FSharp.Core.FastFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit> splashStarter;

    internal global::Microsoft.FSharp.Core.FastFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit> addInsUpdateHandler;

    /// <summary>
    /// F# script text built in the constructor from the process id and the path of the startup
    /// script.
    /// </summary>
    internal string startupScript;

    /// <summary>
    /// QueryStatus reads this flag to hide commands that need the host until a connection exists.
    /// </summary>
    internal bool isConnected;

    internal global::Microsoft.FSharp.Core.FastFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit> initHandler;

    internal bool isReady;

    internal global::Microsoft.FSharp.Core.FastFunc<string, global::Microsoft.FSharp.Core.Unit> scriptSender;

    internal global::Microsoft.VisualStudio.CommandBars.CommandBarControl commandBarControl;

    internal bool isMenuAttached;

    /// <summary>
    /// Starts as an empty array, not null.
    /// </summary>
    internal string[] hiddenSynorexs;

    internal global::Microsoft.VisualStudio.CommandBars.CommandBarComboBox synorexComboBox;

    internal string newFileName;

    internal global::EnvDTE.AddIn addIn;

    internal global::EnvDTE80.DTE2 hostApplication;

    internal global::EnvDTE.Window scriptWindow;

    /// <summary>
    /// Every handler object is built here. ScriptSender, InitHandler, AddInsUpdateHandler and
    /// ConnectHandler receive this instance, so they can read and change its fields later.
    /// </summary>
    public Addin()
    {
      scriptWindow = null;
      hostApplication = null;
      addIn = null;
      newFileName = "New File";
      synorexComboBox = null;
      hiddenSynorexs = new string[0];
      isMenuAttached = false;
      commandBarControl = null;
      scriptSender = new ScriptSender(this);
      isReady = false;
      initHandler = new InitHandler(this);
      isConnected = false;
      // For process id 4242 and a directory path D, the text reads "#light", then "let ___VS_PID =
      // 4242;;", then "#use @"Dvslabstartup.fsx"". Because the path sits in a verbatim @ string,
      // F# takes any backslashes in it literally.
      startupScript = "#light\nlet ___VS_PID = "
        + global::System.Diagnostics.Process.GetCurrentProcess().Id.ToString()
        + ";;\n#use @\""
        + VSLabAddin.fetchVSLabDir()
        + "vslabstartup.fsx\"";
      addInsUpdateHandler = new AddInsUpdateHandler(this);
      splashStarter = new SplashStarter();
      connectHandler = new ConnectHandler(this);
    }

    void global::Extensibility.IDTExtensibility2.OnBeginShutdown(ref global::System.Array args)
    {
      // Sends a quit command through scriptSender, which throws if scriptWindow was never set.
      scriptSender.Invoke("Synorexs.Quit()");
    }

    void global::Extensibility.IDTExtensibility2.OnAddInsUpdate(ref global::System.Array args)
    {
      addInsUpdateHandler.Invoke(null);
    }

    void global::Extensibility.IDTExtensibility2.OnStartupComplete(ref global::System.Array args)
    {
    }

    void global::Extensibility.IDTExtensibility2.OnDisconnection(global::Extensibility.ext_DisconnectMode arg1, ref global::System.Array arg2)
    {
    }

    /// <summary>
    /// connectHandler is curried, so the host application and the add-in instance are passed in two
    /// separate applications; the connect mode and the custom array are ignored.
    /// </summary>
    void global::Extensibility.IDTExtensibility2.OnConnection(object app, global::Extensibility.ext_ConnectMode conmode, object addInInstance, ref global::System.Array custom)
    {
      connectHandler.Invoke(app).Invoke(addInInstance);
    }

    /// <summary>
    /// Answers two kinds of query: when no text is wanted it sets statusOpt, and when the name is
    /// wanted it sets commandText. For unknown command names, both outputs keep the values the host
    /// passed in.
    /// </summary>
    void global::EnvDTE.IDTCommandTarget.QueryStatus(string cmdName, global::EnvDTE.vsCommandStatusTextWanted neededText, ref global::EnvDTE.vsCommandStatus statusOpt, ref object commandText)
    {
      // Supported plus enabled is the status reported for a usable command.
      const global::EnvDTE.vsCommandStatus available = global::EnvDTE.vsCommandStatus.vsCommandStatusSupported | global::EnvDTE.vsCommandStatus.vsCommandStatusEnabled;

      if (neededText == global::EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
      {
        switch (cmdName)
        {
          // These four commands are reported usable even before the add-in is connected.
          case "VSLabAddin+Addin.SendSelection":
          case "VSLabAddin+Addin.SendLine":
          case "VSLabAddin+Addin.PopulateHiddenSynorexsList":
          case "VSLabAddin+Addin.FSIExec":
            statusOpt = available;
            return;
          // SendTo is shown only when a document is active and the active window's project file
          // ends in ".fsharpp". It is then enabled only if the text selection is non-empty, and
          // otherwise reported unsupported.
          case "VSLabAddin+Addin.SendTo":
          {
            // The isConnected check keeps hostApplication, which starts null, from being
            // dereferenced while the add-in is not connected.
            global::EnvDTE.Document document = isConnected ? hostApplication.ActiveDocument : null;
            global::EnvDTE.Project project = document == null ? null : hostApplication.ActiveWindow.Project;
            // Path.GetExtension keeps the leading dot, and string.Equals compares ordinally and
            // case-sensitively, so "X.fsharpp" matches but "X.FSHARPP" does not.
            if (project == null || !string.Equals(global::System.IO.Path.GetExtension(project.FileName), ".fsharpp"))
            {
              statusOpt = global::EnvDTE.vsCommandStatus.vsCommandStatusInvisible;
              return;
            }
            global::EnvDTE.TextSelection selection = (global::EnvDTE.TextSelection)document.Selection;
            // A selection of zero characters, such as a bare caret, gives Unsupported.
            statusOpt = selection.Text.Length > 0 ? available : global::EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
            return;
          }
          case "VSLabAddin+Addin.ShowVSLab":
          case "VSLabAddin+Addin.HiddenSynorexs":
          case "VSLabAddin+Addin.SendInitVSLab":
          case "VSLabAddin+Addin.ShowConfiguration":
            // These commands stay invisible until isConnected is set.
            statusOpt = isConnected ? available : global::EnvDTE.vsCommandStatus.vsCommandStatusInvisible;
            return;
        }
        return;
      }

      // When the name is wanted, each known command gets a display string, and SendSelection and
      // SendLine share the same one.
      if (neededText == global::EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedName)
      {
        switch (cmdName)
        {
          case "VSLabAddin+Addin.SendSelection":
          case "VSLabAddin+Addin.SendLine":
            commandText = "Send selection";
            return;
          case "VSLabAddin+Addin.SendTo":
            commandText = "Send selection to source file";
            return;
          case "VSLabAddin+Addin.ShowVSLab":
            commandText = "Shows or hide the VSLab window";
            return;
          case "VSLabAddin+Addin.HiddenSynorexs":
            commandText = "List of the hidden synorexs";
            return;
          case "VSLabAddin+Addin.SendInitVSLab":
            commandText = "Send init to VSLab";
            return;
          case "VSLabAddin+Addin.ShowConfiguration":
            commandText = "Show VSLab configuration";
            return;
          case "VSLabAddin+Addin.PopulateHiddenSynorexsList":
          case "VSLabAddin+Addin.FSIExec":
            commandText = "Internal";
            return;
        }
      }
    }
  }
}
