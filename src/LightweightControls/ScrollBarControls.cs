/*
 * Supplies horizontal and vertical lightweight scroll bars that differ only in the axis they lay
 * out along. Each maps the shared hover and press states onto the matching visual-style arrow
 * looks and sends drawing to the matching ScrollBarRenderer calls. updateBoundingRects builds the
 * whole layout from Size, Minimum, Maximum and Value. updateArrowAndTrack moves the thumb by a
 * pixel delta and hands that many pixels from one track to the other. updateThumb passes move only
 * the mouse coordinate along the bar's own axis.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using Microsoft.FSharp.Core;

namespace LightweightControls
{
    /// <summary>
    /// Laid out left to right as left arrow, left track, thumb, right track, right arrow.
    /// </summary>
    [Serializable]
    public class LWHorizontalScrollbar : LightweightScrollbarBase
    {
        public LWHorizontalScrollbar() : base() { }

        public override Size getDefaultSize()
        {
            return new Size(80, 17);
        }

        /// <summary>
        /// Hover and press on the decrement arrow give the left arrow's hot and pressed looks;
        /// every other state, including ones about the other arrow or the thumb, draws it normal.
        /// </summary>
        public override ScrollBarArrowButtonState getDecrementArrowState(State state)
        {
            switch (state)
            {
                case State.DecrementArrowOver:
                    return ScrollBarArrowButtonState.LeftHot;
                case State.DecrementArrowClicked:
                    return ScrollBarArrowButtonState.LeftPressed;
                default:
                    return ScrollBarArrowButtonState.LeftNormal;
            }
        }

        public override ScrollBarArrowButtonState getIncrementArrowState(State state)
        {
            switch (state)
            {
                case State.IncrementArrowOver:
                    return ScrollBarArrowButtonState.RightHot;
                case State.IncrementArrowClicked:
                    return ScrollBarArrowButtonState.RightPressed;
                default:
                    return ScrollBarArrowButtonState.RightNormal;
            }
        }

        public override void drawThumbFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawHorizontalThumb(g, r, state);
        }

        public override void drawDecrementTrackFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawLeftHorizontalTrack(g, r, state);
        }

        public override void drawThumbGripFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawHorizontalThumbGrip(g, r, state);
        }

        public override void drawIncrementTrackFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawRightHorizontalTrack(g, r, state);
        }

        /// <summary>
        /// The left and right disabled looks, the decrement arrow first.
        /// </summary>
        public override Tuple<ScrollBarArrowButtonState, ScrollBarArrowButtonState> getDisabledArrowStates()
        {
            return new Tuple<ScrollBarArrowButtonState, ScrollBarArrowButtonState>(
                ScrollBarArrowButtonState.LeftDisabled,
                ScrollBarArrowButtonState.RightDisabled
                );
        }

        /// <summary>
        /// Pixels of travel per unit of value: the width left after both arrows, divided by the
        /// range. With 17-pixel arrows, width 80 and range 0..100 this is (80 - 34) / 100 = 0.46.
        /// When Maximum equals Minimum, the float division gives no finite step.
        /// </summary>
        public override float getUpdateDelta()
        {
            return (Size.Width - defaultArrowWidth * 2f) / (this.Maximum - this.Minimum);
        }

        /// <summary>
        /// Moves the thumb delta pixels along X, widening the left track and narrowing the right
        /// one by the same amount, so the three stay edge to edge. For example, delta 5 takes a
        /// thumb at X 40 to 45, and a negative delta moves it left.
        /// </summary>
        public override void updateArrowAndTrack(int delta)
        {
            decrementTrack = new Rectangle(decrementTrack.Location, new Size(decrementTrack.Width + delta, decrementTrack.Height));
            thumb = new Rectangle(thumb.X + delta, thumb.Y, thumb.Width, thumb.Height);
            incrementTrack = new Rectangle(incrementTrack.X + delta, incrementTrack.Y, incrementTrack.Width - delta, incrementTrack.Height);
        }

        /// <summary>
        /// Rebuilds every part from scratch: an arrow defaultArrowWidth wide at each end, the thumb
        /// after the left arrow, and a track filling each gap beside it. The thumb is offset by
        /// (Value - Minimum) times thumbStep, rounded. With 17-pixel arrows, size 80 by 17, range
        /// 0..100 and Value 50, thumbStep is 0.46 and the thumb starts at 17 + 23 = 40.
        /// </summary>
        public override void updateBoundingRects()
        {
            decrementArrow = new Rectangle(0, 0, defaultArrowWidth, Size.Height);
            incrementArrow = new Rectangle(Size.Width - defaultArrowWidth, 0, defaultArrowWidth, Size.Height);
            float thumbStep = (this.Size.Width - defaultArrowWidth * 2) / (float)(this.Maximum - this.Minimum);
            // thumbWidth sets a fixed thumb width whatever the range, and thumbStep does not
            // subtract it.
            thumb = new Rectangle(decrementArrow.Width + (int)Math.Round((double)(this.Value - this.Minimum) * thumbStep), 0, thumbWidth, Size.Height);
            decrementTrack = new Rectangle(defaultArrowWidth, 0, thumb.X - decrementArrow.Right, Size.Height);
            incrementTrack = new Rectangle(thumb.Right, 0, incrementArrow.X - thumb.Right, Size.Height);
        }

        public override void updateThumb(Point mousePos)
        {
            // Only the X coordinate counts for a horizontal bar.
            move(mousePos.X);
        }

        public override void drawDecrementArrow(Graphics gfx, Color fillColor, Color borderColor)
        {
            Rectangle r = decrementArrow;
            // Left-pointing triangle: the tip is a third of the way across at mid-height, and the
            // base is two thirds across, spanning the middle half of the height.
            drawArrow(gfx, fillColor, borderColor, new Point(r.X + r.Width / 3, r.Y + r.Height / 2), new Point(r.Right - r.Width / 3, r.Y + r.Height / 4), new Point(r.Right - r.Width / 3, r.Bottom - r.Height / 4));
        }

        public override void drawIncrementArrow(Graphics gfx, Color fillColor, Color borderColor)
        {
            Rectangle r = incrementArrow;
            // Mirror of the left arrow: the tip is two thirds across and the base one third
            // across.
            drawArrow(gfx, fillColor, borderColor, new Point(r.Right - r.Width / 3, r.Y + r.Height / 2), new Point(r.X + r.Width / 3, r.Y + r.Height / 4), new Point(r.X + r.Width / 3, r.Bottom - r.Height / 4));
        }
    }

    /// <summary>
    /// The same layout turned upright: top arrow, upper track, thumb, lower track, bottom arrow.
    /// </summary>
    [Serializable]
    public class LWVerticalScrollbar : LightweightScrollbarBase
    {
        public LWVerticalScrollbar() : base() { }

        public override Size getDefaultSize()
        {
            return new Size(17, 80);
        }

        /// <summary>
        /// The decrement arrow is the up arrow, and any state other than its own hover or press
        /// draws it normal.
        /// </summary>
        public override ScrollBarArrowButtonState getDecrementArrowState(State state)
        {
            switch (state)
            {
                case State.DecrementArrowOver:
                    return ScrollBarArrowButtonState.UpHot;
                case State.DecrementArrowClicked:
                    return ScrollBarArrowButtonState.UpPressed;
                default:
                    return ScrollBarArrowButtonState.UpNormal;
            }
        }

        public override ScrollBarArrowButtonState getIncrementArrowState(State state)
        {
            switch (state)
            {
                case State.IncrementArrowOver:
                    return ScrollBarArrowButtonState.DownHot;
                case State.IncrementArrowClicked:
                    return ScrollBarArrowButtonState.DownPressed;
                default:
                    return ScrollBarArrowButtonState.DownNormal;
            }
        }


        public override void drawThumbFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawVerticalThumb(g, r, state);
        }

        public override void drawDecrementTrackFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawUpperVerticalTrack(g, r, state);
        }

        public override void drawThumbGripFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawVerticalThumbGrip(g, r, state);
        }

        public override void drawIncrementTrackFunc(Graphics g, Rectangle r, ScrollBarState state)
        {
            ScrollBarRenderer.DrawLowerVerticalTrack(g, r, state);
        }



        public override Tuple<ScrollBarArrowButtonState, ScrollBarArrowButtonState> getDisabledArrowStates()
        {
            return new Tuple<ScrollBarArrowButtonState, ScrollBarArrowButtonState>(
                ScrollBarArrowButtonState.UpDisabled,
                ScrollBarArrowButtonState.DownDisabled
                );
        }

        /// <summary>
        /// Same per-unit scale as the horizontal bar, measured along Height instead of Width.
        /// </summary>
        public override float getUpdateDelta()
        {
            return (Size.Height - defaultArrowWidth * 2f) / (this.Maximum - this.Minimum);
        }



        /// <summary>
        /// Moves the thumb and the top of the lower track down by delta, lengthening the upper
        /// track and shortening the lower one by the same amount, so no gap opens.
        /// </summary>
        public override void updateArrowAndTrack(int delta)
        {
            decrementTrack = new Rectangle(
                                    decrementTrack.Location, 
                                    new Size(
                                            decrementTrack.Width,
                                            decrementTrack.Height + delta
                                            )
                                     );
            thumb = new Rectangle(
                        thumb.X, 
                        thumb.Y + delta, 
                        thumb.Width,
                        thumb.Height
                );
            incrementTrack = new Rectangle(
                incrementTrack.X,
                incrementTrack.Y + delta,
                incrementTrack.Width,
                incrementTrack.Height - delta
                );
        }

        /// <summary>
        /// Arrows span the full width at top and bottom. The thumb's Y is the rounded, scaled value
        /// offset below the top arrow, and the tracks fill the space above and below it.
        /// </summary>
        public override void updateBoundingRects()
        {
            decrementArrow = new Rectangle(0, 0, Size.Width, defaultArrowWidth);
            incrementArrow = new Rectangle(0, Size.Height - defaultArrowWidth, Size.Width, defaultArrowWidth);
            float thumbStep = (Size.Height - (2 * defaultArrowWidth)) / (float)(Maximum - Minimum);
            // Here thumbWidth sets the thumb's height, which stays fixed whatever the range.
            thumb = new Rectangle(0, decrementArrow.Height + (int)Math.Round((double)(Value - Minimum) * thumbStep), Size.Width, thumbWidth);
            decrementTrack = new Rectangle(0, defaultArrowWidth, Size.Width, thumb.Y - decrementArrow.Bottom);
            incrementTrack = new Rectangle(0, thumb.Bottom, Size.Width, incrementArrow.Y - thumb.Bottom);
        }

        public override void updateThumb(Point mousePos)
        {
            // Only the Y coordinate counts for a vertical bar.
            move(mousePos.Y);
        }

        public override void drawDecrementArrow(Graphics gfx, Color fillColor, Color borderColor)
        {
            Rectangle r = decrementArrow;
            // Upward triangle: the tip is at the horizontal center a third of the way down, and
            // the base is two thirds down, spanning the middle half of the width.
            drawArrow(gfx, fillColor, borderColor, new Point(r.X + r.Width / 2, r.Y + r.Height / 3), new Point(r.X + r.Width / 4, r.Bottom - r.Height / 3), new Point(r.Right - r.Width / 4, r.Bottom - r.Height / 3));
        }

        public override void drawIncrementArrow(Graphics gfx, Color fillColor, Color borderColor)
        {
            Rectangle r = incrementArrow;
            // The up arrow flipped: the tip is two thirds down and the base one third down.
            drawArrow(gfx, fillColor, borderColor, new Point(r.X + r.Width / 2, r.Bottom - r.Height / 3), new Point(r.X + r.Width / 4, r.Y + r.Height / 3), new Point(r.Right - r.Width / 4, r.Y + r.Height / 3));
        }
    }
}
