using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.FSharp.Core;

namespace LightweightControls
{
    /// <summary>
    /// A control with no window of its own: its host paints it and hands it the mouse.
    /// </summary>
    [Serializable]
    public class LightweightControl
    {
        internal Size size;
        internal Point position;
        internal bool enabled;
        internal Font font;
        internal RightToLeft rightToLeft;
        /// <summary>
        /// null stands for None here, and means the control is not hosted yet.
        /// </summary>
        internal FSharpOption<Control> container; // the control that hosts it, once it is hosted

        public LightweightControl()
        {
            size = Size.Empty;
            position = Point.Empty;
            enabled = true;
            font = Control.DefaultFont;
            // LightweightGroupBox resolves Inherit against its host's RightToLeft when it paints.
            rightToLeft = RightToLeft.Inherit;
            container = null;
        }

        public virtual Size Size
        {
            get { return size; }
            set { size = value; }
        }

        public virtual int Height
        {
            get { return size.Height; }
            // Keeps the current width and replaces only the height.
            set { size = new Size(size.Width, value); }
        }

        public virtual bool IsContainer
        {
            get { return false; }
        }

        public virtual bool TabStop
        {
            get { return true; }
        }

        public virtual void OnPaint(PaintEventArgs e)
        {
        }

        public virtual void OnMouseEnter(EventArgs e)
        {
        }

        public virtual void OnMouseLeave(EventArgs e)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        /// <summary>Asks the host to repaint the control's area.</summary>
        public void Invalidate()
        {
            // position is in the host's coordinates, so this rectangle covers the control's own
            // area in the host.
            Invalidate(new Rectangle(position, size));
        }

        /// <summary>Asks the host to repaint r, in the host's coordinates.</summary>
        public void Invalidate(Rectangle r)
        {
            // Until the control is hosted, container is None and the request is dropped.
            if (container != null)
                container.Value.Invalidate(r);
        }
    }

    /// <summary>The states of a scroll bar's parts under the mouse.</summary>
    public enum State
    {
        None,
        DecrementArrowOver,
        DecrementArrowClicked,
        IncrementArrowOver,
        IncrementArrowClicked,
        ThumbOver,
        ThumbClicked,
        DecrementTrackClicked,
        IncrementTrackClicked
    }
}
