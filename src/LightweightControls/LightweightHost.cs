/*
 * Hosts windowless controls inside one UserControl and acts as their window. Add records each
 * control's position and hands it the host as its container, so the control's Invalidate calls
 * reach the host; the list order is the stacking order. OnPaint walks the list from first to last
 * and paints each control that meets the clip rectangle, in the control's own coordinates. The
 * mouse handlers share two fields: hovered follows the topmost control under the pointer and
 * raises enter and leave on it, and pressed holds the control a button went down on, so moves and
 * the release go to it even outside its bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.FSharp.Core;

namespace LightweightControls
{
    /// <summary>
    /// The control that holds lightweight controls: it paints each at its position and hands each
    /// mouse event to the control under the pointer, in that control's own coordinates.
    /// </summary>
    [Serializable]
    public class LightweightHost : UserControl
    {
        /// <summary>
        /// Later entries sit above earlier ones, because painting runs forward through the list and
        /// hit testing runs backward.
        /// </summary>
        internal List<LightweightControl> controls = new List<LightweightControl>();
        internal LightweightControl hovered;
        internal LightweightControl pressed; // the control a held button went down on

        public LightweightHost()
        {
            // All painting, background included, happens in WM_PAINT through a back buffer, so the
            // controls painted one after another show as one frame.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>Hosts c at position, above the controls hosted before it.</summary>
        public void Add(LightweightControl c, Point position)
        {
            c.position = position;
            c.container = new FSharpOption<Control>(this);
            controls.Add(c);
            // Position and container must be set first, because Invalidate builds its rectangle
            // from the position and does nothing without a container.
            c.Invalidate();
        }

        internal LightweightControl ControlAt(Point p)
        {
            // Walks from the last added, so the topmost control wins where controls overlap: A at
            // (0,0) 10x10 and B added later at (5,5) 10x10 both contain (7,7), and B is returned.
            for (int i = controls.Count - 1; i >= 0; i--)
                if (new Rectangle(controls[i].position, controls[i].size).Contains(p))
                    return controls[i];
            return null;
        }

        internal static MouseEventArgs Local(LightweightControl c, MouseEventArgs e)
        {
            // Shifts by the control's position: a host point (30,20) over a control at (10,5)
            // becomes (20,15).
            return new MouseEventArgs(e.Button, e.Clicks, e.X - c.position.X, e.Y - c.position.Y, e.Delta);
        }

        internal void Hover(LightweightControl c)
        {
            // Moving within the same control raises no leave or enter.
            if (c == hovered)
                return;
            if (hovered != null)
                hovered.OnMouseLeave(EventArgs.Empty);
            hovered = c;
            if (c != null)
                c.OnMouseEnter(EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (LightweightControl c in controls)
            {
                Rectangle bounds = new Rectangle(c.position, c.size);
                if (!bounds.IntersectsWith(e.ClipRectangle))
                    continue;
                // Limits painting to the part of the control being repainted, then moves that
                // rectangle into the control's coordinates.
                Rectangle clip = Rectangle.Intersect(bounds, e.ClipRectangle);
                clip.Offset(-c.position.X, -c.position.Y);
                if (OnMono)
                    PaintThroughBitmap(c, e.Graphics, clip);
                else
                {
                    e.Graphics.TranslateTransform(c.position.X, c.position.Y);
                    c.OnPaint(new PaintEventArgs(e.Graphics, clip));
                    // The reset is needed so the next control's translation starts from the host's
                    // origin.
                    e.Graphics.ResetTransform();
                }
            }
        }

        // Mono's GTK renderers (ScrollBarRenderer, GroupBoxRenderer) ignore the Graphics' transform:
        // there each control paints into a bitmap of its own, drawn at its position.
        internal static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

        internal static void PaintThroughBitmap(LightweightControl c, Graphics g, Rectangle clip)
        {
            using (Bitmap bitmap = new Bitmap(c.size.Width, c.size.Height))
            {
                using (Graphics bg = Graphics.FromImage(bitmap))
                    c.OnPaint(new PaintEventArgs(bg, clip));
                g.DrawImage(bitmap, c.position);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Hover(ControlAt(e.Location));
            // While a button is held, moves go to the pressed control even when the pointer has
            // left it.
            LightweightControl c = pressed ?? hovered;
            if (c != null)
                c.OnMouseMove(Local(c, e));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Hover(ControlAt(e.Location));
            pressed = hovered;
            if (pressed != null)
                pressed.OnMouseDown(Local(pressed, e));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            LightweightControl c = pressed;
            // Cleared before the call, so every release ends the capture; hover is checked again
            // afterwards because the pointer may now be over another control.
            pressed = null;
            if (c != null)
                c.OnMouseUp(Local(c, e));
            Hover(ControlAt(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Hover(null);
        }
    }
}
