/*
 * Draws a themed group-box frame with a caption, for a lightweight control that reports itself as
 * a container and never takes a tab stop. Setting the caption or its color invalidates the
 * control, so the next paint shows the change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.FSharp.Core;

namespace LightweightControls
{
    [Serializable]
    public class LightweightGroupBox : LightweightControl
    {
        string text;
        Color foreColor;
        /// <summary>
        /// Starts at 200 by 100 with an empty caption and the Windows Forms default text color.
        /// </summary>
        public LightweightGroupBox() : base()
        {
            this.Size = new Size(200, 100);
            this.text = "";
            this.foreColor = Control.DefaultForeColor;
        }

        public string Text
        {
            get
            {
                return this.text;   
            }
            set
            {
                this.text = value;
                this.Invalidate();
            }
        }

        public Color ForeColor
        {
            get
            {
                return this.foreColor;
            }
            set
            {
                this.foreColor = value;
                this.Invalidate();
            }
        }

        public override bool IsContainer
        {
            get
            {
                return true;
            }
        }

        public override bool TabStop
        {
            get
            {
                return false;
            }
        }

        public override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var renderStyle = this.enabled ? System.Windows.Forms.VisualStyles.GroupBoxState.Normal : System.Windows.Forms.VisualStyles.GroupBoxState.Disabled;
            var textSize = g.MeasureString(this.Text, this.font);
            // The frame starts half the caption's measured height down, so the caption sits across
            // its top edge; a 16-pixel-high caption moves the frame down 8 pixels and shortens it
            // by 8.
            var textHeight = (int)(textSize.Height / 2.0f);
            var bounds = new Rectangle(0, textHeight, this.size.Width, this.size.Height - textHeight);
            // Inherit takes the container's setting, and only Yes counts as right-to-left.
            var rtl = (this.rightToLeft == System.Windows.Forms.RightToLeft.Inherit ? this.container.Value.RightToLeft : this.rightToLeft) == System.Windows.Forms.RightToLeft.Yes;
            // The caption starts 6 pixels in from the left, or in right-to-left layout ends 6
            // pixels before the right edge.
            var textX = rtl == false ? 6 : this.size.Width - (int)textSize.Width - 6;
            var textPosition = new Point(textX + this.position.X, this.position.Y);
            System.Windows.Forms.GroupBoxRenderer.DrawGroupBox(g, bounds, renderStyle);
            System.Windows.Forms.TextRenderer.DrawText(g, text, this.font, textPosition, this.foreColor, container.Value.BackColor);
        }
    }
}
