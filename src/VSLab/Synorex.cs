/*
 * Shows a UserControl of the F# process inside a Visual Studio tool window and paints into that
 * window instead of its own. Show starts a socket server on a new thread, creates the tool window,
 * adds the synorex to LoadedControls and polls the window's visibility with a timer. Once the
 * server has exchanged handles, target holds the tool window's handle. Paint, mouse, key and show
 * requests arrive as messages in WndProc, which turns them into the virtual On* calls that
 * subclasses override; painting goes through PaintInto onto the target window. Synorexs works over
 * LoadedControls: it reports hidden synorexs to the add-in, shows one again, edits their
 * properties and closes them all.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.FSharp.Core;
using ToolWindowInterop;
using static VSLabCore;

namespace VSLab
{
    /// <summary>
    /// A control of the F# process that Visual Studio shows in a tool window: the tool window
    /// forwards its paint, mouse, key and show messages here, and the synorex paints into it.
    /// </summary>
    [Serializable]
    public class Synorex : UserControl
    {
        internal IntPtr target = IntPtr.Zero; // the tool window's handle, zero until the socket server has it
        internal EnvDTE.Window toolWindow;
        internal System.Windows.Forms.Timer visibilityTimer;
        internal EventHandler visibilityHandler;

        static Synorex()
        {
            // Makes Synorexs' module state initialise before any synorex is used.
            RuntimeHelpers.RunClassConstructor(typeof(Synorexs).TypeHandle);
        }

        public EnvDTE.Window ToolWindow
        {
            get { return toolWindow; }
        }

        /// <summary>The window the synorex paints into.</summary>
        public IntPtr SynorexHandle
        {
            get { return target; }
        }

        /// <summary>Shows the synorex in a new Visual Studio tool window.</summary>
        public virtual void Show()
        {
            // The SocketServer constructor runs on this thread, so its listener is open before the
            // tool window created below can connect.
            new Thread(new Launcher.Bootstrap.ServerStarter(new SocketServer(this)).Invoke).Start();
            object control = null;
            EnvDTE80.Windows2 windows = (EnvDTE80.Windows2)Environment.DTE.Windows;
            // A new GUID on each call makes each call create a tool window of its own, hosting the
            // VSLabCore+SynorexToolWindow type under the synorex's Name.
            toolWindow = windows.CreateToolWindow2(null, typeof(VSLabCore).Assembly.Location, "VSLabCore+SynorexToolWindow", Name, "{" + Guid.NewGuid() + "}", ref control);
            toolWindow.Visible = true;
            // Being in LoadedControls is what makes the synorex visible to Synorexs' ShowHidden,
            // ShowConfiguration and Quit.
            Environment.LoadedControls.Add(this);
            visibilityTimer = new System.Windows.Forms.Timer();
            // The handler built here ignores the tick's sender and passes its EventArgs to the
            // visibility updater for this synorex.
            visibilityHandler = new ServerEventBridges.EventHandlerFactory().Invoke(new VisibilityPoll(new ServerEventBridges.ToolWindowVisibilityUpdater(this)));
            new ServerEventBridges.TimerTickSubscriber(visibilityTimer).Invoke(visibilityHandler);
            visibilityTimer.Start();
        }

        /// <summary>Stops watching the tool window and closes it.</summary>
        internal void Close()
        {
            // The timer is stopped and its handler removed before disposal, so no later tick
            // reaches the disposed control or the closed window.
            visibilityTimer.Stop();
            new ServerEventBridges.TimerTickUnsubscriber(visibilityTimer).Invoke(visibilityHandler);
            ((IDisposable)this).Dispose();
            toolWindow.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
        }

        /// <summary>
        /// These are new, not overrides, so WinForms' own dispatch never calls them; only WndProc
        /// and PaintInto do.
        /// </summary>
        public new virtual void OnPaint(PaintEventArgs e)
        {
        }

        public new virtual void OnPaintBackground(PaintEventArgs e)
        {
            // The default background fills just the clip rectangle with BackColor.
            using (Brush brush = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
        }

        public new virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public new virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        public new virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public new virtual bool IsInputKey(Keys k)
        {
            // WndProc hands a key to OnKeyDown only when this returns true, so by default no key
            // reaches it.
            return false;
        }

        public new virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        public virtual void OnSynorexVisibilityChange(bool v)
        {
        }

        /// <summary>The property grid categories of the synorex's style properties.</summary>
        public virtual string[] BrowsableCategories()
        {
            return new string[0];
        }

        internal void PaintInto(Graphics g, Rectangle clip, bool background)
        {
            // Clipping the Graphics keeps a subclass that paints everything inside the requested
            // rectangle.
            g.SetClip(clip);
            if (background)
                OnPaintBackground(new PaintEventArgs(g, clip));
            else
                OnPaint(new PaintEventArgs(g, clip));
        }

        /// <summary>Invalidate repaints the tool window, the synorex's only window on screen.</summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            if (target == IntPtr.Zero)
                return;
            using (Graphics g = Graphics.FromHwnd(SynorexHandle))
            {
                // Repaints the whole visible area of the target, background first, whatever
                // rectangle was invalidated.
                Rectangle all = Rectangle.Ceiling(g.VisibleClipBounds);
                PaintInto(g, all, true);
                PaintInto(g, all, false);
            }
        }

        internal static MouseEventArgs MouseArgs(Message m, MouseButtons button)
        {
            // LParam holds x in its low word and y in its high word, each read as signed 16-bit:
            // 0x0014000A gives x 10 and y 20, and a low word of 0xFFFB gives x -5.
            int xy = (int)m.LParam;
            return new MouseEventArgs(button, 1, (short)xy, (short)(xy >> 16), 0);
        }

        protected override void WndProc(ref Message m)
        {
            switch ((Messages)m.Msg)
            {
                case Messages.CM_PAINT:
                case Messages.CM_PAINTBACKGROUND:
                    // WParam holds left and top, LParam width and height, each pair high word
                    // first: WParam 0x000A0014 means left 10 and top 20.
                    int leftTop = (int)m.WParam, size = (int)m.LParam;
                    // Both paint messages draw on the target window, not on this control, and
                    // differ only in which of the two virtual paint methods runs.
                    using (Graphics g = Graphics.FromHwnd(SynorexHandle))
                        PaintInto(g, new Rectangle(leftTop >> 16, (short)leftTop, size >> 16, (short)size), m.Msg == (int)Messages.CM_PAINTBACKGROUND);
                    break;
                case Messages.WM_LBUTTONDOWN: OnMouseDown(MouseArgs(m, MouseButtons.Left)); break;
                case Messages.WM_RBUTTONDOWN: OnMouseDown(MouseArgs(m, MouseButtons.Right)); break;
                case Messages.WM_MBUTTONDOWN: OnMouseDown(MouseArgs(m, MouseButtons.Middle)); break;
                case Messages.WM_LBUTTONUP: OnMouseUp(MouseArgs(m, MouseButtons.Left)); break;
                case Messages.WM_RBUTTONUP: OnMouseUp(MouseArgs(m, MouseButtons.Right)); break;
                case Messages.WM_MBUTTONUP: OnMouseUp(MouseArgs(m, MouseButtons.Middle)); break;
                case Messages.WM_MOUSEMOVE:
                    int keys = (int)m.WParam; // MK_LBUTTON 1, MK_RBUTTON 2, MK_MBUTTON 16
                    // Each held button in the flags is or-ed in, so left and right held give
                    // Left|Right, and none gives no button.
                    OnMouseMove(MouseArgs(m, ((keys & 1) != 0 ? MouseButtons.Left : 0) | ((keys & 2) != 0 ? MouseButtons.Right : 0) | ((keys & 16) != 0 ? MouseButtons.Middle : 0)));
                    break;
                case Messages.WM_KEYDOWN:
                    // The current modifier keys are or-ed into the key code, so A with Shift held
                    // arrives as Keys.A | Keys.Shift.
                    Keys key = (Keys)(int)m.WParam | ModifierKeys;
                    if (IsInputKey(key))
                        OnKeyDown(new KeyEventArgs(key));
                    break;
                case Messages.CM_SHOWWINDOW:
                    // A nonzero WParam means shown. After each show or hide, the add-in's list of
                    // hidden synorexs is sent again.
                    OnSynorexVisibilityChange(m.WParam != IntPtr.Zero);
                    Environment.populateHiddenFun.Invoke(null);
                    break;
                default:
                    // Every other message gets the usual UserControl handling.
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>The timer's callback: ignores the sender and updates the tool window's visibility.</summary>
        [Serializable]
        internal class VisibilityPoll : FSharpFunc<object, FSharpFunc<EventArgs, Unit>>
        {
            public FSharpFunc<EventArgs, Unit> update;

            internal VisibilityPoll(FSharpFunc<EventArgs, Unit> update)
            {
                this.update = update;
            }

            /// <summary>
            /// Curried: called with the sender it returns update, which then takes the EventArgs,
            /// so a tick runs update with e whatever the sender is.
            /// </summary>
            public override FSharpFunc<EventArgs, Unit> Invoke(object sender)
            {
                return update;
            }
        }
    }

    /// <summary>
    /// The shown synorexs.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Synorexs
    {
        static Synorexs()
        {
            // Makes StartupCode.Synorexs initialise before anything here is used.
            RuntimeHelpers.RunClassConstructor(typeof(StartupCode.Synorexs).TypeHandle);
        }

        /// <summary>Sends Visual Studio the names of the synorexs whose tool window is hidden.</summary>
        [Serializable]
        internal class HiddenFunPopulator : FastFunc<Unit, Unit>
        {
            public override Unit Invoke(Unit _unit)
            {
                // Takes the names of loaded synorexs whose tool window is not visible and joins
                // them with commas, the form the add-in's PopulateHiddenSynorexsList splits again.
                string[] hidden = Environment.LoadedControls.OfType<Synorex>().Where(s => !s.ToolWindow.Visible).Select(s => s.Name).ToArray();
                Environment.DTE.ExecuteCommand("VSLabAddin+Addin.PopulateHiddenSynorexsList", string.Join(",", hidden));
                return null;
            }
        }

        /// <summary>Shows again the hidden synorex of that name (the add-in's HiddenSynorexs command).</summary>
        public static void ShowHidden(string name)
        {
            // Every loaded synorex with that name is shown; with no match, nothing happens.
            foreach (Synorex s in Environment.LoadedControls.OfType<Synorex>().Where(s => s.Name == name))
                s.ToolWindow.Visible = true;
        }

        /// <summary>Shows the style properties of the loaded synorexs, each in a property grid of its own.</summary>
        public static void ShowConfiguration()
        {
            Form form = new Form();
            form.Text = "VSLab configuration";
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            Launcher.Bootstrap.CategoryFactory category = new Launcher.Bootstrap.CategoryFactory();
            foreach (Synorex s in Environment.LoadedControls.OfType<Synorex>())
            {
                PropertyGrid grid = new PropertyGrid();
                grid.Dock = DockStyle.Fill;
                AttributeCollection browsable = grid.BrowsableAttributes; // Mono's setter keeps a value only over one it already has
                // The grid lists only properties in the categories the synorex names; the base
                // class names none.
                grid.BrowsableAttributes = new AttributeCollection(s.BrowsableCategories().Select(c => category.Invoke(c)).ToArray());
                grid.SelectedObject = s;
                TabPage page = new TabPage(s.Name);
                page.Controls.Add(grid);
                tabs.TabPages.Add(page);
            }
            form.Controls.Add(tabs);
            form.Show();
        }

        /// <summary>Closes every shown synorex.</summary>
        public static void Quit()
        {
            // A snapshot of the list is taken, so the loop runs over a fixed set while each Close
            // runs; LoadedControls is then emptied, including any controls that are not synorexs.
            foreach (Synorex s in Environment.LoadedControls.OfType<Synorex>().ToArray())
                s.Close();
            Environment.LoadedControls.Clear();
        }
    }
}
