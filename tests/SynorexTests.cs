/*
 * Shows Recorder, a synorex that remembers its last paint clip, its last mouse press and each
 * visibility change, in a tool window of the host's Visual Studio. It checks that handles, paints,
 * clicks and visibility pass between the two. It also covers the socket exchange of handles,
 * ShowHidden, the configuration form, Quit and PerfMonSynorex sampling. The constructor waits
 * until the handles are exchanged, and Dispose calls Synorexs.Quit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using VSLab;
using VSLab.Shell;
using Xunit;
using Messages = VSLabCore.Messages;

namespace Tests
{
    /// <summary>Synorexs shown in tool windows of the Visual Studio stand-in, their messages carried by the user32 stand-in.</summary>
    public class SynorexTests : IDisposable
    {
        class Recorder : Synorex
        {
            public Rectangle painted;
            public MouseEventArgs down;
            public List<bool> visibility = new List<bool>();

            public override void OnPaint(PaintEventArgs e) { painted = e.ClipRectangle; }
            public override void OnMouseDown(MouseEventArgs e) { down = e; }
            public override void OnSynorexVisibilityChange(bool v) { visibility.Add(v); }
        }

        readonly Recorder synorex = new Recorder { Name = "recorder" };
        readonly VSLabCore.SynorexToolWindow toolWindow;

        public SynorexTests()
        {
            // Only runs Host's static constructor; done is already true, so nothing is pumped.
            Host.Pump(() => true);
            synorex.Show();
            toolWindow = (VSLabCore.SynorexToolWindow)synorex.ToolWindow.Object;
            Assert.True(Host.Pump(() => synorex.SynorexHandle != IntPtr.Zero));
        }

        public void Dispose()
        {
            Synorexs.Quit();
        }

        [Fact]
        public void TheSynorexAndItsToolWindowExchangeHandles()
        {
            Assert.Equal(toolWindow.Handle, synorex.SynorexHandle);
            Assert.Equal(synorex.Handle, toolWindow.target);
            Assert.Contains(synorex, VSLab.Environment.LoadedControls);
        }

        [Fact]
        public void TheToolWindowRaisesHandleCreatedAndTheSynorexTakesOnlyAHandle()
        {
            VSLabCore.SynorexToolWindow window = new VSLabCore.SynorexToolWindow();
            bool raised = false;
            window.HandleCreated += (sender, e) => raised = true;
            // The server thread is started before Handle is read, and the new window ends up with
            // the synorex's handle as its target.
            new Thread(new SocketServer(synorex).CreateServer).Start();
            Assert.NotEqual(IntPtr.Zero, window.Handle);
            Assert.True(raised);
            Assert.Equal(synorex.Handle, window.target);
            window.Dispose();

            SocketServer server = new SocketServer(synorex);
            Exception refused = null;
            Thread serving = new Thread(() => { try { server.CreateServer(); } catch (Exception e) { refused = e; } });
            serving.Start();
            // The client reads the synorex's handle from the server, then answers with the wrong
            // type. Join inside the using keeps the connection open until the server thread ends,
            // which it does with a SerializationException.
            using (TcpClient client = new TcpClient("127.0.0.1", 13000))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                Assert.Equal(synorex.Handle, (IntPtr)formatter.Deserialize(client.GetStream()));
                formatter.Serialize(client.GetStream(), new Point(1, 2)); // a point, where the tool window's handle belongs
                serving.Join();
            }
            Assert.IsType<SerializationException>(refused);
        }

        [Fact]
        public void APaintOfTheToolWindowReachesTheSynorexWithItsClip()
        {
            toolWindow.Invalidate(new Rectangle(3, 4, 30, 20));
            toolWindow.Update();
            Assert.True(Host.Pump(() => synorex.painted != Rectangle.Empty));
            // The synorex's clip is compared with the clip the tool window recorded for this
            // paint, not with the invalidated rectangle itself.
            Assert.Equal(toolWindow.clip, synorex.painted);
        }

        [Fact]
        public void AMouseClickInTheToolWindowReachesTheSynorex()
        {
            // lParam 20 << 16 | 10 is y 20 and x 10, and wParam 1 marks the left button.
            VSLabCore.SendMessage(toolWindow.Handle, (int)Messages.WM_LBUTTONDOWN, new IntPtr(1), new IntPtr(20 << 16 | 10));
            Assert.Equal(new Point(10, 20), synorex.down.Location);
            Assert.Equal(MouseButtons.Left, synorex.down.Button);
        }

        [Fact]
        public void HidingTheToolWindowTellsTheSynorexAndVisualStudio()
        {
            synorex.ToolWindow.Visible = false;
            Assert.True(Host.Pump(() => synorex.visibility.Contains(false)));
            // Hiding also runs PopulateHiddenSynorexsList in Visual Studio with the synorex's Name
            // as the argument.
            Assert.Contains(Tuple.Create("VSLabAddin+Addin.PopulateHiddenSynorexsList", "recorder"), Host.VS.Executed);
        }

        [Fact]
        public void ShowHiddenShowsTheNamedSynorexAgain()
        {
            synorex.ToolWindow.Visible = false;
            Synorexs.ShowHidden("recorder");
            Assert.True(synorex.ToolWindow.Visible);
        }

        [Fact]
        public void TheConfigurationShowsTheStylePropertiesOfEachSynorex()
        {
            PerfMonSynorex perfMon = new PerfMonSynorex { Name = "perfmon" };
            perfMon.Show();
            Synorexs.ShowConfiguration();
            // The newest configuration form holds a TabControl with a page titled perfmon. The
            // page's grid edits that synorex itself and shows only its Perfmon Style category.
            Form form = Application.OpenForms.Cast<Form>().Last(f => f.Text == "VSLab configuration");
            TabPage page = ((TabControl)form.Controls[0]).TabPages.Cast<TabPage>().Single(p => p.Text == "perfmon");
            PropertyGrid grid = (PropertyGrid)page.Controls[0];
            Assert.Same(perfMon, grid.SelectedObject);
            Assert.Equal(new Attribute[] { new CategoryAttribute("Perfmon Style") }, grid.BrowsableAttributes.Cast<Attribute>());
            form.Dispose();
        }

        [Fact]
        public void QuitClosesEveryShownSynorex()
        {
            // The tool window opened by the constructor is the newest in Host.VS.ToolWindows.
            Form form = Host.VS.ToolWindows.Last();
            Synorexs.Quit();
            Assert.True(form.IsDisposed);
            Assert.Empty(VSLab.Environment.LoadedControls);
        }

        [Fact]
        public void PerfMonSamplesBothProcessesOnItsTimer()
        {
            PerfMonSynorex perfMon = new PerfMonSynorex();
            DateTime created = perfMon.LastSampleTime;
            // The PerfMon timer runs without the synorex being shown, and the message loop is
            // pumped until a sample newer than construction arrives.
            Assert.True(Host.Pump(() => perfMon.LastSampleTime > created));
            Assert.InRange(perfMon.FsCpuPercent, 1, 100);
            Assert.InRange(perfMon.VsCpuPercent, 1, 100);
            Assert.True(perfMon.WorkingSetMb > 0 && perfMon.PrivateMemoryMb > 0);
            bool timerReleased = false;
            perfMon.SampleTimer.Disposed += (sender, e) => timerReleased = true;
            ((IDisposable)perfMon).Dispose();
            Assert.True(timerReleased && perfMon.IsDisposed);
        }
    }
}
