/*
 * Checks the lightweight controls. A horizontal scrollbar is hosted in a 300 by 200
 * LightweightHost and driven by Windows mouse messages delivered to the host's handle. The
 * scrollbar's value and range rules are also tested on their own, along with a group box painted
 * into a bitmap and the AnimeHeap queue of tasks ordered by due time. Scroll events are written to
 * scrolls as their type and new value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LightweightControls;
using Xunit;
using Messages = VSLabCore.Messages;

namespace Tests
{
    public class LightweightTests
    {
        readonly LightweightHost host = new LightweightHost { Size = new Size(300, 200) };
        readonly List<string> scrolls = new List<string>();

        static LightweightTests()
        {
            Application.EnableVisualStyles(); // with MONO_VISUAL_STYLES=gtkplus, as the README runs the tests
        }

        void Mouse(Messages msg, int x, int y, int buttons = 0)
        {
            // lParam packs y in the high word and x in the low word; wParam carries the button
            // state, 1 for the left button.
            ExampleHost.WindowsMessages.Deliver(host.Handle, (int)msg, new IntPtr(buttons), new IntPtr(y << 16 | x));
        }

        void Click(int x, int y)
        {
            Mouse(Messages.WM_MOUSEMOVE, x, y);
            Mouse(Messages.WM_LBUTTONDOWN, x, y, 1);
            Mouse(Messages.WM_LBUTTONUP, x, y);
        }

        LWHorizontalScrollbar HostedScrollbar()
        {
            LWHorizontalScrollbar bar = new LWHorizontalScrollbar { Size = new Size(120, 17) };
            host.Add(bar, new Point(10, 10)); // arrows 10..30 and 110..130, thumb from 30, track between
            bar.Scroll.AddHandler((sender, e) => scrolls.Add(e.Type + " " + e.NewValue));
            return bar;
        }

        [Fact]
        public void TheHostsMouseEventsDriveAScrollbar()
        {
            LWHorizontalScrollbar bar = HostedScrollbar();
            // x 120 is on the right arrow, a small step to 1. x 90 is on the track right of the
            // thumb, a large step of 10 to 11. Pressing at 40 and dragging 5 pixels to 45 then
            // brings Value to 16.
            Click(120, 18);
            Click(90, 18);
            Assert.Equal(new[] { "SmallIncrement 1", "LargeIncrement 11" }, scrolls);
            Mouse(Messages.WM_MOUSEMOVE, 40, 18);
            Mouse(Messages.WM_LBUTTONDOWN, 40, 18, 1);
            Mouse(Messages.WM_MOUSEMOVE, 45, 18, 1);
            Mouse(Messages.WM_LBUTTONUP, 45, 18);
            Assert.Equal(16, bar.Value);
        }

        [Fact]
        public void TheArrowsAndTheTrackMoveBySmallChangeAndLargeChange()
        {
            LWHorizontalScrollbar bar = HostedScrollbar();
            bar.SmallChange = 5;
            bar.LargeChange = 20;
            // With SmallChange 5 and LargeChange 20, the same two clicks give 5 and then 5 + 20 =
            // 25.
            Click(120, 18);
            Click(90, 18);
            Assert.Equal(new[] { "SmallIncrement 5", "LargeIncrement 25" }, scrolls);
        }

        [Fact]
        public void AssigningTheValueOrTheRangeMovesTheThumb()
        {
            LWHorizontalScrollbar bar = new LWHorizontalScrollbar(); // 80 wide: 40 between the arrows, the first ending at 20
            // The thumb's offset from the first arrow scales (Value − Minimum) / (Maximum −
            // Minimum) over 40 pixels. Value 60 in 0..100 gives 24, in 0..80 gives 30, and in
            // 40..80 gives 20. The track left of the thumb runs from 20 up to the thumb.
            bar.Value = 60;
            Assert.Equal(20 + 24, bar.thumb.X);
            bar.Maximum = 80;
            Assert.Equal(20 + 30, bar.thumb.X);
            bar.Minimum = 40;
            Assert.Equal(20 + 20, bar.thumb.X); // 60 is halfway from 40 to 80
            Assert.Equal(new Rectangle(20, 0, 20, 17), bar.decrementTrack);
        }

        [Fact]
        public void HoldingTheButtonRepeatsThroughTheTimer()
        {
            LWHorizontalScrollbar bar = HostedScrollbar();
            Mouse(Messages.WM_MOUSEMOVE, 120, 18);
            Mouse(Messages.WM_LBUTTONDOWN, 120, 18, 1);
            // Pumping lets the repeat timer fire while the button stays down, and each tick adds
            // another small step.
            Host.Pump(() => scrolls.Count >= 3);
            Mouse(Messages.WM_LBUTTONUP, 120, 18);
            Assert.Equal(new[] { "SmallIncrement 1", "SmallIncrement 2", "SmallIncrement 3" }, scrolls.Take(3));
        }

        [Fact]
        public void ValueKeepsWithinMinimumAndMaximum()
        {
            LWHorizontalScrollbar bar = new LWHorizontalScrollbar();
            // The default range accepts 60 but not 101 or -1. Lowering Maximum below Value pulls
            // Value down, and raising Minimum above Maximum pulls both Maximum and Value up to it.
            Assert.Throws<ArgumentOutOfRangeException>(() => bar.Value = 101);
            Assert.Throws<ArgumentOutOfRangeException>(() => bar.Value = -1);
            Assert.Throws<ArgumentOutOfRangeException>(() => bar.SmallChange = -1);
            bar.Value = 60;
            bar.Maximum = 40;
            Assert.Equal(40, bar.Value);
            bar.Minimum = 50;
            Assert.Equal(new[] { 50, 50, 50 }, new[] { bar.Minimum, bar.Maximum, bar.Value });
        }

        [Fact]
        public void TheGroupBoxPaintsItsFrameAndTextAtItsPosition()
        {
            LightweightGroupBox group = new LightweightGroupBox { Text = "Group" };
            host.BackColor = Color.White;
            host.Add(group, new Point(20, 30));
            using (Bitmap shot = new Bitmap(300, 200))
            {
                host.DrawToBitmap(shot, new Rectangle(0, 0, 300, 200));
                // Ink is any pixel below 0.9 brightness on the white host.
                Func<int, int, bool> ink = (x, y) => shot.GetPixel(x, y).GetBrightness() < 0.9;
                // Row 90 crosses the frame's left edge near x 20 but has nothing at x 10. The text
                // is ink in the upper rows, in a column that row 90 leaves clear, so it cannot be
                // the frame's side.
                Assert.True(Enumerable.Range(19, 3).Any(x => ink(x, 90)));
                Assert.False(ink(10, 90));
                Assert.True(Enumerable.Range(26, 70).Any(x => Enumerable.Range(30, 40).Any(y => ink(x, y) && !ink(x, 90))));
            }
        }

        [Fact]
        public void TheHeapGivesTasksBackInDueOrderAfterRemovingFromTheMiddle()
        {
            AnimeHeap heap = new AnimeHeap();
            AnimeTask[] tasks = new[] { 1, 10, 2, 11, 12, 3, 4 }.Select(d => new AnimeTask(d, null)).ToArray();
            foreach (AnimeTask t in tasks)
                heap.Insert(t);
            // The task due at 11 comes out of the middle of the heap once, and the second removal
            // returns false. The rest drain in due order until Remove returns null.
            Assert.True(heap.Remove(tasks[3]));
            Assert.False(heap.Remove(tasks[3]));
            List<int> order = new List<int>();
            while (heap.Count > 0)
                order.Add(heap.Remove().Value.Due);
            Assert.Equal(new[] { 1, 2, 3, 4, 10, 12 }, order);
            Assert.Null(heap.Remove());
        }
    }
}
