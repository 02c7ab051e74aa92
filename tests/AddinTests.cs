/*
 * Drives the VSLab add-in through the Visual Studio object in vs, which has an F# script open in
 * its editor. The constructor connects a fresh vs and add-in for each test before the test body
 * runs. Commands are run by their full name through DTE.ExecuteCommand, or queried through
 * IDTCommandTarget.QueryStatus and Exec. The tests then read back what reached F# Interactive, the
 * command table and the open forms. Dispose closes every form left open, such as the splash.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using VisualStudio.StandIn;
using Xunit;
using Combo = VisualStudio.StandIn.CommandTable.ComboBox;

namespace Tests
{
    /// <summary>The add-in, connected by the Visual Studio stand-in as Visual Studio connects it.</summary>
    public class AddinTests : IDisposable
    {
        /// <summary>
        /// A fresh Visual Studio object and add-in for each test, since xUnit builds a new instance
        /// of the class for every test.
        /// </summary>
        readonly VisualStudio.StandIn.VisualStudio vs = new VisualStudio.StandIn.VisualStudio();
        readonly VSLabAddin.Addin addin = new VSLabAddin.Addin();

        public AddinTests()
        {
            // The buffer holds a two-line script. Text is the selection and CurrentLine is the
            // caret's line, counted from 1, so SendLine later sends the printfn line.
            vs.Editor = new VisualStudio.StandIn.TextBuffer("Script.fsx", "let x = 6 * 7\nprintfn \"%d\" x") { Text = "let x = 6 * 7", CurrentLine = 2 };
            vs.Connect(addin);
        }

        public void Dispose()
        {
            // OpenForms changes as forms are disposed, so it is copied to an array before the
            // loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
        }

        string LastSent
        {
            // The newest text sent to F# Interactive; Sent keeps every send in order, with the
            // startup text first.
            get { return vs.Interactive.Sent.Last(); }
        }

        void Run(string command, string argument = "")
        {
            // Commands are registered under the add-in's full class name, so the short name gets
            // the VSLabAddin+Addin. prefix.
            vs.DTE.ExecuteCommand("VSLabAddin+Addin." + command, argument);
        }

        Combo HiddenCombo
        {
            // Exactly one control on the VSLab bar is a combo box; Single throws if there are none
            // or several.
            get { return (Combo)StandIn.BehaviourOf(vs.CommandTable.Bars["VSLab"].Single(c => c is Microsoft.VisualStudio.CommandBars.CommandBarComboBox)); }
        }

        vsCommandStatus Status(string command)
        {
            vsCommandStatus status = 0;
            object text = null;
            ((IDTCommandTarget)addin).QueryStatus("VSLabAddin+Addin." + command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            return status;
        }

        [Fact]
        public void ConnectingRegistersTheCommandsShowsTheSplashAndStartsVSLab()
        {
            // Connecting registers nine commands and puts seven controls on the VSLab bar; the
            // splash is the form titled VSLab at 529 by 320.
            Assert.Equal(9, vs.CommandTable.Registered.Count);
            Assert.Contains("VSLabAddin+Addin.FSIExec", vs.CommandTable.Registered.Keys);
            Assert.Equal(7, vs.CommandTable.Bars["VSLab"].Count);
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Text == "VSLab" && f.Width == 529 && f.Height == 320);
            Assert.True(vs.InteractiveWindow.Visible);
            string dir = Path.GetDirectoryName(typeof(VSLabAddin.Addin).Assembly.Location) + Path.DirectorySeparatorChar;
            // Connecting sends exactly one text: #light, the current process id bound to
            // ___VS_PID, and a #use of vslabstartup.fsx from the add-in assembly's folder.
            Assert.Equal("#light\nlet ___VS_PID = " + System.Diagnostics.Process.GetCurrentProcess().Id + ";;\n#use @\"" + dir + "vslabstartup.fsx\"", vs.Interactive.Sent.Single());
            Assert.True(File.Exists(dir + "vslabstartup.fsx") && File.Exists(dir + "Splash.png"));
        }

        [Fact]
        public void ConnectingAgainFindsTheRegisteredCommands()
        {
            // A second add-in connecting to the same command table reuses the nine registered
            // commands instead of adding more.
            vs.Connect(new VSLabAddin.Addin());
            Assert.Equal(9, vs.CommandTable.Registered.Count);
        }

        [Fact]
        public void ShutdownQuitsTheSynorexs()
        {
            vs.Shutdown();
            Assert.Equal("Synorexs.Quit()", LastSent);
        }

        [Fact]
        public void SendSelectionSendsTheSelectedText()
        {
            Run("SendSelection");
            Assert.Equal("let x = 6 * 7", LastSent);
        }

        [Fact]
        public void SendLineSendsTheSelectionsLine()
        {
            Run("SendLine");
            Assert.Equal("printfn \"%d\" x", LastSent);
        }

        [Fact]
        public void SendToPutsTheSelectionIntoANewDocument()
        {
            Run("SendTo");
            Assert.Equal("New File", vs.NewFiles.Single().Name);
            Assert.Equal("let x = 6 * 7", vs.NewFiles.Single().Content);
        }

        [Fact]
        public void ShowVSLabTogglesFSharpInteractive()
        {
            Run("ShowVSLab");
            Assert.False(vs.InteractiveWindow.Visible);
            Run("ShowVSLab");
            Assert.True(vs.InteractiveWindow.Visible);
        }

        [Fact]
        public void SendInitVSLabSendsTheStartupScriptAgain()
        {
            Run("SendInitVSLab");
            // The startup text is sent again unchanged, so the second send equals the first.
            Assert.Equal(2, vs.Interactive.Sent.Count);
            Assert.Equal(vs.Interactive.Sent[0], LastSent);
        }

        [Fact]
        public void HiddenSynorexsAsksForTheChosenSynorex()
        {
            Run("HiddenSynorexs", "perfmon");
            Assert.Equal("Synorexs.ShowHidden(\"perfmon\")", LastSent);
        }

        [Fact]
        public void ShowConfigurationAsksForTheConfiguration()
        {
            Run("ShowConfiguration");
            Assert.Equal("Synorexs.ShowConfiguration()", LastSent);
        }

        [Fact]
        public void PopulateHiddenSynorexsListFillsTheCombo()
        {
            // The argument is a comma-separated list, so "a,b" gives two items. An empty string
            // clears both the combo and the add-in's own list instead of leaving one empty entry.
            Run("PopulateHiddenSynorexsList", "a,b");
            Assert.Equal(new[] { "a", "b" }, HiddenCombo.Items);
            Run("PopulateHiddenSynorexsList", "");
            Assert.Empty(HiddenCombo.Items);
            Assert.Empty(addin.hiddenSynorexs);
        }

        [Fact]
        public void FSIExecSendsItsArgument()
        {
            Run("FSIExec", "open VSLab.Chart3D");
            Assert.Equal("open VSLab.Chart3D", LastSent);
        }

        [Fact]
        public void SendToIsOnlyForFSharpProjectsWithASelection()
        {
            // With a selection in an F# script, SendTo is supported and enabled. An empty
            // selection makes it unsupported, and a .csproj project makes it invisible even while
            // the selection is still empty.
            const vsCommandStatus available = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
            Assert.Equal(available, Status("SendTo"));
            vs.Editor.Text = "";
            Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, Status("SendTo"));
            vs.ProjectFile = "VSLab.csproj";
            Assert.Equal(vsCommandStatus.vsCommandStatusInvisible, Status("SendTo"));
        }

        [Fact]
        public void CommandsOfTheWindowAreInvisibleUntilConnected()
        {
            // An add-in that was never connected reports both a window command and SendTo as
            // invisible, while the connected one enables ShowVSLab.
            VSLabAddin.Addin unconnected = new VSLabAddin.Addin();
            vsCommandStatus status = 0;
            object text = null;
            ((IDTCommandTarget)unconnected).QueryStatus("VSLabAddin+Addin.ShowVSLab", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Assert.Equal(vsCommandStatus.vsCommandStatusInvisible, status);
            ((IDTCommandTarget)unconnected).QueryStatus("VSLabAddin+Addin.SendTo", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Assert.Equal(vsCommandStatus.vsCommandStatusInvisible, status);
            Assert.Equal(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled, Status("ShowVSLab"));
        }

        [Fact]
        public void AnUnknownCommandIsNotHandled()
        {
            object input = null, output = null;
            // handled starts true, so the assertion shows that Exec itself sets it to false for an
            // unknown name.
            bool handled = true;
            ((IDTCommandTarget)addin).Exec("VSLabAddin+Addin.Unknown", vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
            Assert.False(handled);
        }
    }
}
