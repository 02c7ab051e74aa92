/*
 * Wraps small actions as F# function objects and .NET delegates so F#-style code can start a
 * socket server, attach or detach handlers on a Windows Forms timer's Tick event, and turn a
 * curried callback into an EventHandler. It can also report a tool window's visibility to a target
 * window. Each class holds only what its constructor receives. Delegate removal matches by
 * equality, so TimerTickUnsubscriber must get the same EventHandler that TimerTickSubscriber
 * attached.
 */
namespace ToolWindowInterop
{
  using System;
  using Microsoft.FSharp.Core;
  using EnvDTE80;
  using System.Windows.Forms;
  using VSLab;
  using System.Diagnostics;
  using System.Runtime.InteropServices;
  internal static class ServerEventBridges
  {
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ServerStarter
    {
      public VSLab.SocketServer socketServer; 
      public ServerStarter(VSLab.SocketServer socketServer)
      {
        this.socketServer = socketServer;
      }
      internal void Invoke()
      {
        // Only forwards to CreateServer, so any start-up rules belong to SocketServer.
        socketServer.CreateServer();
      }
    }
    internal class TimerTickSubscriber : FSharpFunc<System.EventHandler, Microsoft.FSharp.Core.Unit>
    {
      public Timer timer; 
      internal TimerTickSubscriber(Timer timer)
      {
        this.timer = timer;
      }
      public override Unit Invoke(EventHandler eventDelegate)
      {
        timer.Tick += eventDelegate;
        // F# represents the unit value as null, so null is the normal result here.
        return null;
      }
    }
    internal class TimerTickUnsubscriber : FSharpFunc<System.EventHandler, Microsoft.FSharp.Core.Unit>
    {
      public Timer timer; 
      internal TimerTickUnsubscriber(Timer timer)
      {
        this.timer = timer;
      }
      public override Unit Invoke(EventHandler eventDelegate)
      {
        timer.Tick -= eventDelegate;
        return null;
      }
    }
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class CallbackEventForwarder
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<System.EventArgs, Microsoft.FSharp.Core.Unit>> callback; 
      public CallbackEventForwarder(FSharpFunc<object, FSharpFunc<System.EventArgs, Microsoft.FSharp.Core.Unit>> callback)
      {
        this.callback = callback;
      }
      internal void Invoke(object sender, System.EventArgs e)
      {
        // InvokeFast passes sender and e in one call where the curried callback supports it,
        // instead of applying them one at a time.
        FSharpFunc<object, System.EventArgs>.InvokeFast<Unit>(callback, sender, e);
      }
    }
    [Serializable]
    internal class EventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.EventArgs, Microsoft.FSharp.Core.Unit>>, System.EventHandler>
    {
      internal EventHandlerFactory()
      {
      }
      public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<System.EventArgs, Microsoft.FSharp.Core.Unit>> callback)
      {
        // Each call makes a new forwarder, so two calls with the same callback give unequal
        // delegates, and one cannot remove the other from an event.
        return new System.EventHandler(new CallbackEventForwarder(callback).Invoke);
      }
    }
    [Serializable]
    internal class ToolWindowVisibilityUpdater : FSharpFunc<System.EventArgs, Unit>
    {
      public VSLab.Synorex synorex; 
      internal ToolWindowVisibilityUpdater(VSLab.Synorex synorex)
      {
        this.synorex = synorex;
      }
      public override Unit Invoke(EventArgs _arg1)
      {
        // Passes zero as wParam and carries the visibility in lParam: 1 when the tool window is
        // visible, 0 when it is hidden.
        VSLab.Environment.SendMessage(synorex.target, (int)VSLabCore.Messages.CM_SHOWWINDOW, IntPtr.Zero, synorex.ToolWindow.Visible ? new IntPtr(1) : IntPtr.Zero);
        return null;
      }
    }
  }
}
