/*
 * Implements a scroll bar drawn inside a lightweight host control, with orientation-specific
 * geometry and drawing left to subclasses through abstract methods. The range setters keep minimum
 * ≤ value ≤ maximum, and each change of range, value or size recomputes the hit rectangles (two
 * arrows, two track parts, thumb) before repainting. The mouse handlers drive a State machine:
 * hovering sets Over states, and pressing an arrow or track moves the value once and starts a 100
 * ms timer that repeats the step while the button is held. Dragging the thumb hands pixel deltas
 * to the subclass. OnPaint maps State to visual-style states, and Scroll is raised after each
 * arrow or track step.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace LightweightControls
{
    [Serializable]
    public abstract class LightweightScrollbarBase : LightweightControl
    {
        protected LightweightScrollbarBase() : base()
        {
            // Field initializers run before this constructor body, so the defaults already hold 1
            // and 10 here.
            smallChange = defaultSmallChange;
            largeChange = defaultLargeChange;
            // The overridden Size setter already recomputes the rectangles and invalidates, so the
            // following updateBoundingRects call repeats that work.
            this.Size = getDefaultSize();
            updateBoundingRects();
            // Each tick repeats the action under the last mouse-down point, which gives the
            // auto-repeat while a button is held.
            timer.Tick += (_, __) => this.timerOnTick();
        }
        internal int defaultSmallChange = 1;
        internal int defaultLargeChange = 10;
        internal int _defaultArrowWidth = 20;
        internal int _thumbWidth = 20;
        /// <summary>
        /// Item1 is the arrow fill and Item2 the arrow border, as OnPaint unpacks them. These are
        /// used when an arrow is Normal.
        /// </summary>
        internal Tuple<Color, Color> normalColors = new Tuple<Color, Color>(Color.Black, Color.LightGray);
        /// <summary>
        /// Used for arrows in both the Hot and the Pressed state, because OnPaint picks
        /// normalColors only for Normal.
        /// </summary>
        internal Tuple<Color, Color> hotColors = new Tuple<Color, Color>(Color.Navy, Color.Aquamarine);

        /// <summary>
        /// 100 ms between auto-repeat steps, so holding on a track at LargeChange 10 advances about
        /// 100 units per second.
        /// </summary>
        internal Timer timer = new Timer() { Interval = 100 };
        /// <summary>
        /// Set when the pointer leaves during auto-repeat, so OnMouseMove can restart the timer if
        /// the pointer comes back into lastRect with the left button still down.
        /// </summary>
        internal bool timerWasStarted = false;

        /// <summary>
        /// Remembers which arrow or track part was being auto-repeated when the pointer left.
        /// </summary>
        internal Rectangle lastRect = Rectangle.Empty;

        internal Rectangle _decrementArrow = Rectangle.Empty;
        internal Rectangle _incrementArrow = Rectangle.Empty;
        internal Rectangle _decrementTrack = Rectangle.Empty;
        internal Rectangle _incrementTrack = Rectangle.Empty;
        internal Rectangle _thumb = Rectangle.Empty;

        internal int maximum = 100;
        internal int minimum = 0;
        internal int value = 0;
        internal int smallChange;
        internal int largeChange;
        internal bool isMouseInside = false;

        internal State state = State.None;

        /// <summary>
        /// Holds the mouse-down point that the timer tests against the regions. During a thumb drag
        /// it holds the previous move point, from which the next delta is measured.
        /// </summary>
        internal Point oldMousePos = Point.Empty;

        public int Maximum
        {
            get { return maximum; }
            // A new maximum below the current minimum or value drags them down with it. With min
            // 0, value 80, max 100, setting Maximum to 50 leaves value 50. Setting it to -5 leaves
            // minimum and value at -5.
            set
            {
                if (this.maximum != value)
                {
                    if (this.minimum > value)
                        this.minimum = value;
                    if (value < this.value)
                        this.value = value;
                    this.maximum = value;
                    updateBoundingRects();
                    Invalidate();
                }

            }
        }
        public int Minimum
        {
            get { return minimum; }
            // Mirror of Maximum: a new minimum above the current maximum or value pushes them up.
            // With value 20, max 100, setting Minimum to 30 makes value 30.
            set
            {
                if (this.minimum != value)
                {
                    if (this.maximum < value)
                        this.maximum = value;
                    if (value > this.value)
                        this.value = value;
                    this.minimum = value;
                    updateBoundingRects();
                    Invalidate();
                }

            }
        }
        public int Value
        {
            get { return this.value; }
            // Out-of-range values throw instead of being clamped, unlike move. Reassigning the
            // current value does nothing, so no repaint happens.
            set
            {
                if (this.value != value)
                {
                    if (value < this.minimum || value > this.maximum)
                        throw new ArgumentOutOfRangeException("value", "The assigned value should be between Maximum and Minimum.");
                    this.value = value;
                    updateBoundingRects();
                    Invalidate();
                }

            }
        }
        public int SmallChange
        {
            get { return smallChange; }
            // Zero is accepted and makes arrow steps move nothing. Changing it needs no repaint
            // because geometry does not depend on it.
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "The assigned value must be greater than or equal to 0.");
                smallChange = value;
            }
        }
        public int LargeChange
        {
            get { return largeChange; }
            set
            {
                // Same rule as SmallChange. It sets the step for track clicks and their
                // auto-repeat.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "The assigned value must be greater than or equal to 0.");
                largeChange = value;
            }
        }
        public override int Height
        {
            // Resizing changes the space available to arrows, track and thumb, so the rectangles
            // are recomputed before the repaint.
            set
            {
                base.Height = value;
                updateBoundingRects();
                this.Invalidate();
            }
        }
        public override Size Size
        {
            set
            {
                base.Size = value;
                updateBoundingRects();
                this.Invalidate();
            }
        }

        internal Rectangle decrementArrow
        {
            get { return _decrementArrow; }
            set { _decrementArrow = value; }
        }
        internal Rectangle incrementArrow
        {
            get { return _incrementArrow; }
            set { _incrementArrow = value; }
        }
        internal Rectangle decrementTrack
        {
            get { return _decrementTrack; }
            set { _decrementTrack = value; }
        }
        internal Rectangle incrementTrack
        {
            get { return _incrementTrack; }
            set { _incrementTrack = value; }
        }
        internal Rectangle thumb
        {
            get { return _thumb; }
            set { _thumb = value; }
        }

        internal int defaultArrowWidth
        {
            get { return _defaultArrowWidth; }
        }
        internal int thumbWidth
        {
            get { return _thumbWidth; }
        }

        /// <summary>
        /// Called after each change of range, value or size, before Invalidate, so the five
        /// rectangles match the current state.
        /// </summary>
        abstract public void updateBoundingRects();

        /// <summary>
        /// Receives the pixel offset that move derives from a value change.
        /// </summary>
        abstract public void updateArrowAndTrack(int d);

        /// <summary>
        /// Receives the mouse movement since the previous move event during a thumb drag, as an X/Y
        /// delta in pixels.
        /// </summary>
        abstract public void updateThumb(Point d);

        abstract public void drawDecrementArrow(Graphics gfx, Color fillColor, Color borderColor);

        abstract public void drawIncrementArrow(Graphics gfx, Color fillColor, Color borderColor);

        /// <summary>Draws a triangle through the three points with the given fill and border.</summary>
        internal static void drawArrow(Graphics gfx, Color fillColor, Color borderColor, params Point[] triangle)
        {
            using (Brush fill = new SolidBrush(fillColor))
                gfx.FillPolygon(fill, triangle);
            // The border is drawn after the fill so the outline stays visible on top of it.
            using (Pen border = new Pen(borderColor))
                gfx.DrawPolygon(border, triangle);
        }

        /// <summary>
        /// OnPaint also calls this for the arrow rectangles to paint the button background behind
        /// custom-drawn triangles.
        /// </summary>
        abstract public void drawThumbFunc(Graphics gfx, Rectangle bounds, System.Windows.Forms.VisualStyles.ScrollBarState state);
        abstract public void drawDecrementTrackFunc(Graphics gfx, Rectangle bounds, System.Windows.Forms.VisualStyles.ScrollBarState state);
        abstract public void drawThumbGripFunc(Graphics gfx, Rectangle bounds, System.Windows.Forms.VisualStyles.ScrollBarState state);
        abstract public void drawIncrementTrackFunc(Graphics gfx, Rectangle bounds, System.Windows.Forms.VisualStyles.ScrollBarState state);

        /// <summary>
        /// Clamps the step so value stays inside [minimum, maximum]. With value 95, max 100 and d =
        /// 10, delta becomes 5 and value 100. The actual delta is then turned into pixels: with
        /// getUpdateDelta 1.6, round(5 × 1.6) = 8 is passed to updateArrowAndTrack. The field is
        /// written directly, so no Invalidate happens here and callers repaint themselves.
        /// </summary>
        internal void move(int d)
        {
            int delta;
            if (value + d > maximum)
                delta = maximum - value;
            else if (value + d < minimum)
                delta = minimum - value;
            else
                delta = d;
            value += delta;
            updateArrowAndTrack((int)Math.Round((double)delta * getUpdateDelta()));
        }

        /// <summary>
        /// Queries the current visual style for the horizontal gripper element. The grip is drawn
        /// only when that element exists.
        /// </summary>
        internal bool drawThumbGrip { get { return System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined(System.Windows.Forms.VisualStyles.VisualStyleElement.ScrollBar.GripperHorizontal.Normal); } } // GTK draws no grips

        internal void moveIncrement() { this.move(smallChange); }
        internal void moveDecrement() { this.move(-smallChange); }

        internal void moveLargeIncrement() { this.move(largeChange); }
        internal void moveLargeDecrement() { this.move(-largeChange); }

        internal void timerOnTick()
        {
            // Regions are tested against the stored press point, not the current pointer, so the
            // repeated action stays the one first pressed. Tracks are tested before arrows.
            if (decrementTrack.Contains(oldMousePos))
            {
                moveLargeDecrement();
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.LargeDecrement, this.Value));
            }
            else if (incrementTrack.Contains(oldMousePos))
            {
                moveLargeIncrement();
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.LargeIncrement, this.Value));
            }
            else if (decrementArrow.Contains(oldMousePos))
            {
                moveDecrement();
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.SmallDecrement, this.Value));
            }
            else if (incrementArrow.Contains(oldMousePos))
            {
                moveIncrement();
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.SmallIncrement, this.Value));
            }
            // Repaints on every tick, even if the press point lies in no region and nothing moved.
            this.Invalidate();
        }

        #region control interactions
        public override void OnMouseEnter(EventArgs e)
        {
            isMouseInside = true;
            Invalidate();
        }
        public override void OnMouseLeave(EventArgs e)
        {
            // Hover and pressed states are cleared so nothing stays highlighted once the pointer
            // is gone.
            this.state = State.None;
            isMouseInside = false;
            // Auto-repeat is paused rather than abandoned. The region under the press point is
            // kept in lastRect for OnMouseMove to resume.
            if (timer.Enabled)
            {
                timer.Stop();
                timerWasStarted = true;
                if (decrementTrack.Contains(oldMousePos))
                    lastRect = decrementTrack;
                else if (incrementTrack.Contains(oldMousePos))
                    lastRect = incrementTrack;
                else if (incrementArrow.Contains(oldMousePos))
                    lastRect = incrementArrow;
                else if (decrementArrow.Contains(oldMousePos))
                    lastRect = decrementArrow;
            }
            Invalidate();
        }
        public override void OnMouseMove(MouseEventArgs e)
        {
            State oldState = state;

            // While dragging, the thumb follows the pointer even when no button state is checked.
            // Dragging ends only when OnMouseUp changes the state.
            if (state == State.ThumbClicked)
            {
                Point delta = new Point(e.Location.X - oldMousePos.X, e.Location.Y - oldMousePos.Y);
                updateThumb(delta);
                oldMousePos = e.Location;

                // Only the track and thumb area changes during a drag. The local rectangle is
                // shifted by position before the partial invalidate, matching OnMouseDown.
                Rectangle rect = Rectangle.Union(_decrementTrack, Rectangle.Union(_thumb, _incrementTrack));
                rect.Offset(this.position.X, this.position.Y);
                Invalidate(rect);
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left && timerWasStarted && lastRect.Contains(e.Location))
            {
                timer.Start();
                timerWasStarted = false;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.None)
            {
                if (_decrementArrow.Contains(e.Location))
                    state = State.DecrementArrowOver;
                else if (_incrementArrow.Contains(e.Location))
                    state = State.IncrementArrowOver;
                else if (_thumb.Contains(e.Location))
                    state = State.ThumbOver;
                else
                    state = State.None;
            }
            // Avoids a full repaint on moves that change nothing; the drag branch has already
            // invalidated its own area.
            if (state != oldState) Invalidate();
        }
        public override void OnMouseDown(MouseEventArgs e)
        {
            // Stored first so both the timer and a following thumb drag measure from the press
            // point.
            oldMousePos = e.Location;
            // Only a left-button press on the thumb starts a drag. It returns early, so the timer
            // is not started for the thumb.
            if (thumb.Contains(e.Location) && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                state = State.ThumbClicked;
                Rectangle rect = _thumb;
                rect.Offset(position.X, position.Y);
                Invalidate(rect);
                return;
            }
            else if (decrementTrack.Contains(e.Location))
            {
                moveLargeDecrement();
                state = State.DecrementTrackClicked;
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.LargeDecrement, this.Value));
            }
            else if (incrementTrack.Contains(e.Location))
            {
                moveLargeIncrement();
                state = State.IncrementTrackClicked;
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.LargeIncrement, this.Value));
            }
            else if (state == State.DecrementArrowOver)
            {
                moveDecrement();
                state = State.DecrementArrowClicked;
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.SmallDecrement, this.Value));
            }
            else if (state == State.IncrementArrowOver)
            {
                moveIncrement();
                state = State.IncrementArrowClicked;
                scrollEvent.Trigger(new ScrollEventArgs(ScrollEventType.SmallIncrement, this.Value));
            }
            // Started for any non-thumb press, even one that hit nothing. Ticks then repeat
            // whichever region contains oldMousePos.
            timer.Start();
            Invalidate();
        }
        public override void OnMouseUp(MouseEventArgs e)
        {
            State oldState = state;
            // The state after release depends on where the button comes up. Over an arrow or the
            // thumb it returns to the matching Over state; outside all regions the old state is
            // kept.
            if (decrementTrack.Contains(e.Location))
                state = State.None;
            else if (incrementTrack.Contains(e.Location))
                state = State.None;
            else if (incrementArrow.Contains(e.Location))
                state = State.IncrementArrowOver;
            else if (decrementArrow.Contains(e.Location))
                state = State.DecrementArrowOver;
            else if (thumb.Contains(e.Location))
                state = State.ThumbOver;
            // Ends auto-repeat in every case, including after a thumb drag, where the timer was
            // not running.
            timer.Stop();
            if (state != oldState) Invalidate();
        }
        public override void OnPaint(PaintEventArgs e)
        {
            Graphics gfx = e.Graphics;
            if (this.enabled)
            {
                // With the pointer inside the control, the arrows are drawn as a thumb-style
                // background plus a colored triangle. Otherwise the stock arrow button renderer is
                // used with a state chosen by the subclass.
                if (isMouseInside)
                {
                    System.Windows.Forms.VisualStyles.ScrollBarState decrementArrowState;
                    if (state == State.DecrementArrowClicked)
                        decrementArrowState = System.Windows.Forms.VisualStyles.ScrollBarState.Pressed;
                    else if (state == State.DecrementArrowOver)
                        decrementArrowState = System.Windows.Forms.VisualStyles.ScrollBarState.Hot;
                    else
                        decrementArrowState = System.Windows.Forms.VisualStyles.ScrollBarState.Normal;

                    this.drawThumbFunc(gfx, _decrementArrow, decrementArrowState);
                    Tuple<Color, Color> tup = decrementArrowState == System.Windows.Forms.VisualStyles.ScrollBarState.Normal ? normalColors : hotColors;
                    Color fillColor = tup.Item1;
                    Color borderColor = tup.Item2;
                    this.drawDecrementArrow(gfx, fillColor, borderColor);
                }
                else
                {
                    System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState decrementArrowState = getDecrementArrowState(state);
                    System.Windows.Forms.ScrollBarRenderer.DrawArrowButton(gfx, _decrementArrow, decrementArrowState);
                }

                // Track parts only show Pressed or Normal. They have no hover state because
                // OnMouseMove never assigns one to them.
                System.Windows.Forms.VisualStyles.ScrollBarState decrementTrackState;
                if (state == State.DecrementTrackClicked)
                    decrementTrackState = System.Windows.Forms.VisualStyles.ScrollBarState.Pressed;
                else
                    decrementTrackState = System.Windows.Forms.VisualStyles.ScrollBarState.Normal;
                // Parts are painted in order: decrement arrow, decrement track, thumb, grip,
                // increment track, increment arrow. So the thumb sits over the decrement track.
                this.drawDecrementTrackFunc(gfx, _decrementTrack, decrementTrackState);
                #region _thumb

                System.Windows.Forms.VisualStyles.ScrollBarState thumbSizingBottomTopState;
                switch (state)
                {
                    case State.ThumbClicked:
                        thumbSizingBottomTopState =
                            System.Windows.Forms.VisualStyles.ScrollBarState.Pressed;
                        break;
                    case State.ThumbOver:
                        thumbSizingBottomTopState =
                            System.Windows.Forms.VisualStyles.ScrollBarState.Hot;
                        break;
                    default:
                        thumbSizingBottomTopState =
                            System.Windows.Forms.VisualStyles.ScrollBarState.Normal;
                        break;
                }
                this.drawThumbFunc(gfx, _thumb, thumbSizingBottomTopState);

                if (drawThumbGrip)
                {
                    this.drawThumbGripFunc(gfx, _thumb, thumbSizingBottomTopState);
                }
                #endregion


                System.Windows.Forms.VisualStyles.ScrollBarState incrementTrackState;

                if (state == State.IncrementTrackClicked)
                    incrementTrackState = System.Windows.Forms.VisualStyles.ScrollBarState.Pressed;
                else
                    incrementTrackState = System.Windows.Forms.VisualStyles.ScrollBarState.Normal;
                this.drawIncrementTrackFunc(gfx, _incrementTrack, incrementTrackState);

                if (isMouseInside)
                {
                    System.Windows.Forms.VisualStyles.ScrollBarState incrementArrowState;

                    if (state == State.IncrementArrowClicked)
                        incrementArrowState = System.Windows.Forms.VisualStyles.ScrollBarState.Pressed;
                    else if (state == State.IncrementArrowOver)
                        incrementArrowState = System.Windows.Forms.VisualStyles.ScrollBarState.Hot;
                    else
                        incrementArrowState = System.Windows.Forms.VisualStyles.ScrollBarState.Normal;

                    this.drawThumbFunc(gfx, _incrementArrow, incrementArrowState);
                    Tuple<Color, Color> tup = incrementArrowState == System.Windows.Forms.VisualStyles.ScrollBarState.Normal ? normalColors : hotColors;
                    Color fillColor = tup.Item1;
                    Color borderColor = tup.Item2;
                    this.drawIncrementArrow(gfx, fillColor, borderColor);
                }
                else
                {
                    System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState incrementArrowState = getIncrementArrowState(state);
                    System.Windows.Forms.ScrollBarRenderer.DrawArrowButton(gfx, _incrementArrow, incrementArrowState);
                }
            }
            else
            {
                // When disabled, no thumb is drawn. The two track parts are painted as one
                // disabled rectangle between two arrows in the subclass's disabled states.
                System.Windows.Forms.ScrollBarRenderer.DrawArrowButton(gfx, _decrementArrow, getDisabledArrowStates().Item1);
                this.drawDecrementTrackFunc(gfx, Rectangle.Union(_decrementTrack, _incrementTrack), System.Windows.Forms.VisualStyles.ScrollBarState.Disabled);
                System.Windows.Forms.ScrollBarRenderer.DrawArrowButton(gfx, _incrementArrow, getDisabledArrowStates().Item2);
            }
        }

        #endregion
        abstract public System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState getDecrementArrowState(State state);
        abstract public System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState getIncrementArrowState(State state);
        /// <summary>
        /// Item1 is the decrement arrow's disabled state and Item2 the increment arrow's, as
        /// OnPaint uses them.
        /// </summary>
        abstract public Tuple<System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState, System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState> getDisabledArrowStates();
        abstract public Size getDefaultSize();

        /// <summary>
        /// Pixels per unit of value. move multiplies the clamped value change by it and rounds to
        /// get the offset for updateArrowAndTrack.
        /// </summary>
        abstract public float getUpdateDelta();

        /// <summary>
        /// In this class it is triggered after each arrow or track step from mouse-down and timer
        /// ticks, carrying the already-updated Value.
        /// </summary>
        internal Microsoft.FSharp.Control.FSharpEvent<ScrollEventArgs> scrollEvent = new Microsoft.FSharp.Control.FSharpEvent<ScrollEventArgs>();
        public Microsoft.FSharp.Control.IEvent<Microsoft.FSharp.Control.FSharpHandler<ScrollEventArgs>, ScrollEventArgs> Scroll
        {
            get
            {
                return scrollEvent.Publish;
            }
        }
    }
}
