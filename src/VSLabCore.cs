using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net.Sockets;

public static partial class VSLabCore
{
    /// <summary>
    /// NativeWindow hook that raises Activated with the value false each time WM_SHOWWINDOW passes
    /// through, then lets default processing continue.
    /// </summary>
    [Serializable]
    internal class ToolWindowSubclass : NativeWindow
    {
        internal Microsoft.FSharp.Control.FSharpEvent<bool> fireEvent = new Microsoft.FSharp.Control.FSharpEvent<bool>();

        internal Microsoft.FSharp.Control.IEvent<Microsoft.FSharp.Control.FSharpHandler<bool>, bool> Activated
        {
            get { return fireEvent.Publish; }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)Messages.WM_SHOWWINDOW)
            {
                fireEvent.Trigger(false);
            }

            base.WndProc(ref m);
        }
    }

    [Serializable]
    public class SynorexToolWindow : UserControl, IDisposable
    {

        /// <summary>
        /// Stays zero until OnHandleCreated receives the peer handle, and WndProc relays nothing
        /// while it is zero.
        /// </summary>
        internal IntPtr target = IntPtr.Zero;// zero indicates not yet known
        /// <summary>
        /// Last clip rectangle seen by OnPaint or OnPaintBackground, which run inside base.WndProc,
        /// so WndProc reads it after base processing.
        /// </summary>
        internal Rectangle clip = new Rectangle();
        internal ToolWindowSubclass subclass = new ToolWindowSubclass();
        internal IntPtr parent = IntPtr.Zero;
        /// <summary>
        /// Whether the target was last told to show; OnPaint and CM_SHOWWINDOW send a message only
        /// when this flips.
        /// </summary>
        internal bool visible = true;
        /// <summary>
        /// Set and cleared by CM_CARET requests, and it decides whether focus changes rebuild or
        /// destroy the caret.
        /// </summary>
        internal bool caretVisible = false;
        internal Size caretSize = new Size();
        internal Point caretPosition = new Point();
        /// <summary>
        /// Last lParam relayed for WM_MOUSEMOVE, used to drop repeats of the same packed position.
        /// </summary>
        internal IntPtr mousePosition = IntPtr.Zero;
        public SynorexToolWindow()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// Limits deserialization in the handle exchange to IntPtr, so any other type name ends the
        /// exchange with a SerializationException.
        /// </summary>
        internal sealed class HandleBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(IntPtr).FullName)
                    return typeof(IntPtr);
                throw new SerializationException("Unexpected type in handle exchange: " + typeName);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // open a client socket to receive the handle 
            TcpClient client = new TcpClient("127.0.0.1", 13000);
            try
            {
                NetworkStream ns = client.GetStream();
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new HandleBinder();
                // The peer must send first, because this call blocks until an IntPtr arrives, and
                // only then is this control's handle sent back.
                target = (IntPtr)formatter.Deserialize(ns);// blocking receive

                formatter.Serialize(ns, this.Handle);
                ns.Close();
            }
            finally
            {
                // Runs even if the exchange throws, so the connection is released on every path.
                client.Close();
            }
        }

        protected override void OnPaint(PaintEventArgs g)
        {
            // restore window when we are about to paint
            if (!visible)
            {
                visible = true;
                // Repainting implies the surface is on screen again, so the target is told to show
                // (wParam 1) before the new clip is recorded.
                SendMessage(target, (int)Messages.CM_SHOWWINDOW, new IntPtr(1), IntPtr.Zero);
            }

            clip = g.ClipRectangle;
        }

        protected override void OnPaintBackground(PaintEventArgs g)
        {
            clip = g.ClipRectangle;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (caretVisible)
            {
                VSLabCore.CreateCaret(this.Handle, IntPtr.Zero, caretSize.Width, caretSize.Height);
                VSLabCore.SetCaretPos(caretPosition.X, caretPosition.Y);
                VSLabCore.ShowCaret(this.Handle);
            }
        }

        // Called when the window loses focus 
        protected override void OnLostFocus(EventArgs e)
        {
            if (caretVisible)
            {
                VSLabCore.DestroyCaret();
            }
        }

        public void UpdateCaretSize(Size s)
        {
            caretSize = s;
            if (this.Focused)
            {
                VSLabCore.DestroyCaret();
                VSLabCore.CreateCaret(this.Handle, IntPtr.Zero, caretSize.Width, caretSize.Height);
                VSLabCore.ShowCaret(this.Handle);
            }
        }

        protected override void WndProc(ref Message m)
        {

            base.WndProc(ref m);

            if (target != IntPtr.Zero)
            {
                // check that packet is really one in our range
                if (Enum.IsDefined(typeof(Messages), m.Msg))
                {
                    Messages msg = (Messages)m.Msg;
                    switch (msg)
                    {
                        case Messages.WM_PAINT:
                            // Packs two coordinates into one int, high 16 bits first: Left 10 and
                            // Top 20 give (10 << 16) | 20 = 655380, and Width 300 and Height 200
                            // give 19661000. Only the low value is masked, so it is kept to 16
                            // bits.
                            int leftTop = clip.Left << 16 | (clip.Top & 65535);
                            int size = clip.Width << 16 | (clip.Height & 65535);
                            SendMessage(target, (int)Messages.CM_PAINT, new IntPtr(leftTop), new IntPtr(size));
                            break;

                        case Messages.WM_ERASEBKGND:
                            leftTop = clip.Left << 16 | (clip.Top & 65535);
                            size = clip.Width << 16 | (clip.Height & 65535);
                            SendMessage(target, (int)Messages.CM_PAINTBACKGROUND, new IntPtr(leftTop), new IntPtr(size));
                            break;

                        case Messages.WM_MOUSEMOVE:

                            // lParam carries the packed cursor position, so an identical value
                            // means the pointer has not moved and nothing is sent.
                            if (mousePosition != m.LParam)
                            {
                                mousePosition = m.LParam;
                                SendMessage(target, m.Msg, m.WParam, m.LParam);
                            }
                            break;

                        case Messages.CM_SHOWWINDOW:
                            // map and unmap the synorex target
                            bool newVis = (m.LParam != IntPtr.Zero);
                            if (visible != newVis)
                            {
                                if (visible)
                                {
                                    visible = false;
                                    if (target != IntPtr.Zero)
                                    {
                                        SendMessage(target, (int)Messages.CM_SHOWWINDOW, IntPtr.Zero, IntPtr.Zero);
                                    }
                                }
                                else
                                {
                                    visible = true;
                                    SendMessage(target, (int)Messages.CM_SHOWWINDOW, new IntPtr(1), IntPtr.Zero);
                                }
                            }

                            break;

                        case Messages.CM_CARET:
                            switch ((CaretFlags)(int)m.WParam)
                            {
                                // Creation and destruction only set the flag; the real caret is
                                // built in OnGotFocus from the stored size and position.
                                case CaretFlags.CreateCaret:
                                    caretVisible = true;
                                    break;
                                case CaretFlags.DestroyCaret:
                                    caretVisible = false;
                                    break;                                
                                case CaretFlags.ShowCaret:
                                    VSLabCore.ShowCaret(this.Handle);
                                    break;
                                case CaretFlags.HideCaret:
                                    VSLabCore.HideCaret(this.Handle);
                                    break;
                            }
                            break;
                        case Messages.CM_CARETPOS:
                            // Stored as well as applied, so OnGotFocus can put the caret back at
                            // the same spot after focus returns.
                            caretPosition = new Point((int)m.WParam, (int)m.LParam);
                            VSLabCore.SetCaretPos(caretPosition.X, caretPosition.Y);
                            break;
                        case Messages.CM_CARETSIZE:
                            // If the control lacks focus, the size is only stored and takes effect
                            // on the next OnGotFocus.
                            UpdateCaretSize(new Size((int)m.WParam, (int)m.LParam));
                            break;
                        case Messages.CM_SETCURSOR:
                            // wParam is taken as a cursor handle.
                            this.Cursor = new Cursor(m.WParam);
                            break;
                        default:
                            // forward events straight to synorex
                            SendMessage(target, m.Msg, m.WParam, m.LParam);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation, so it runs only through an IDisposable reference. The
        /// subclass handle is released only when a parent handle was recorded, and then base
        /// disposal follows.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (parent != IntPtr.Zero)// hosted window
            {
                subclass.ReleaseHandle();
            }
            base.Dispose();
        }
    }


}
