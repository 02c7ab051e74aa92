// Stand-in for a running Visual Studio: its DTE2 automation object, its command table and command bars,
// its tool windows (Forms hosting the named control, F# Interactive among them), the active document and
// the add-in it has connected. It draws no IDE; it lets VSLab's code run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;

namespace VisualStudio.StandIn
{
    public class VisualStudio
    {
        public const string InteractiveWindowGuid = "{dee22b65-9761-4a26-8fb2-759b971d6dfc}";

        /// <summary>Every command run through DTE.ExecuteCommand: its name and its argument.</summary>
        public readonly List<Tuple<string, string>> Executed = new List<Tuple<string, string>>();

        /// <summary>The forms of the tool windows created so far.</summary>
        public readonly List<Form> ToolWindows = new List<Form>();

        /// <summary>The command table: the commands the add-in registered, and the command bars.</summary>
        public readonly CommandTable CommandTable = new CommandTable();

        /// <summary>The F# Interactive tool window, and its object, which keeps what it is sent.</summary>
        public readonly ToolWindow InteractiveWindow;
        public readonly FSharpInteractive Interactive = new FSharpInteractive();

        /// <summary>The active document and the file of the active window's project.</summary>
        public TextBuffer Editor = new TextBuffer("Script.fsx", "");
        public string ProjectFile = "VSLab.fsharpp";

        public readonly List<TextBuffer> NewFiles = new List<TextBuffer>();

        /// <summary>The connected add-in, which runs the commands.</summary>
        public IDTExtensibility2 AddIn;

        public readonly DTE2 DTE;

        public VisualStudio()
        {
            DTE = StandIn.Create<DTE2>(this);
            Form form = new Form();
            form.Text = "F# Interactive";
            InteractiveWindow = new ToolWindow(form, Interactive);
        }

        /// <summary>Connects the add-in as Visual Studio does: OnConnection, then OnStartupComplete.</summary>
        public void Connect(IDTExtensibility2 addIn)
        {
            AddIn = addIn;
            Array custom = new object[0];
            addIn.OnConnection(DTE, ext_ConnectMode.ext_cm_AfterStartup, StandIn.Create<AddIn>(new { ProgID = addIn.GetType().FullName }), ref custom);
            addIn.OnStartupComplete(ref custom);
        }

        /// <summary>
        /// Only OnBeginShutdown reaches the add-in in this stub; Visual Studio goes on to call
        /// OnDisconnection as it unloads an add-in.
        /// </summary>
        public void Shutdown()
        {
            Array custom = new object[0];
            AddIn.OnBeginShutdown(ref custom);
        }

        public Commands2 Commands
        {
            get { return StandIn.Create<Commands2>(CommandTable); }
        }

        public Windows2 Windows
        {
            get { return StandIn.Create<Windows2>(new WindowList(this)); }
        }

        public Document ActiveDocument
        {
            get { return StandIn.Create<Document>(Editor); }
        }

        public Window ActiveWindow
        {
            get { return StandIn.Create<Window>(new { Project = StandIn.Create<Project>(new { FileName = ProjectFile }) }); }
        }

        public ItemOperations ItemOperations
        {
            get { return StandIn.Create<ItemOperations>(this); }
        }

        /// <summary>
        /// Item and ViewKind are ignored: the new document is always empty and the returned window
        /// has no behaviour, unlike Visual Studio, which fills the file from the named template.
        /// </summary>
        public Window NewFile(string Item, string Name, string ViewKind)
        {
            Editor = new TextBuffer(Name, "");
            NewFiles.Add(Editor);
            return StandIn.Create<Window>(null);
        }

        public void ExecuteCommand(string CommandName, string CommandArgs)
        {
            Executed.Add(Tuple.Create(CommandName, CommandArgs));
            if (AddIn != null)
            {
                object argument = CommandArgs, output = null;
                bool handled = false;
                ((IDTCommandTarget)AddIn).Exec(CommandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref argument, ref output, ref handled);
            }
        }

        public class WindowList
        {
            readonly VisualStudio vs;

            public WindowList(VisualStudio vs)
            {
                this.vs = vs;
            }

            /// <summary>
            /// Only F# Interactive's GUID is found here; windows made by CreateToolWindow2 are not,
            /// whereas Visual Studio finds a tool window by the GUID it was created with.
            /// </summary>
            public Window Item(object index)
            {
                if (InteractiveWindowGuid.Equals(index))
                    return StandIn.Create<Window>(vs.InteractiveWindow);
                throw new ArgumentException("No tool window " + index);
            }

            public Window CreateToolWindow2(AddIn Addin, string Assembly, string Class, string Caption, string GuidPosition, ref object ControlObject)
            {
                Control control = (Control)System.Reflection.Assembly.LoadFrom(Assembly).CreateInstance(Class);
                Form form = new Form();
                form.Text = Caption;
                vs.ToolWindows.Add(form);
                ControlObject = control;
                return StandIn.Create<Window>(new ToolWindow(form, control));
            }
        }

        /// <summary>A tool window: a Form that hosts one control.</summary>
        public class ToolWindow
        {
            public readonly Form Form;
            public readonly Control Control;

            public ToolWindow(Form form, Control control)
            {
                Form = form;
                Control = control;
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
            }

            public bool Visible
            {
                get { return Form.Visible; }
                set { Form.Visible = value; }
            }

            public object Object
            {
                get { return Control; }
            }

            /// <summary>
            /// SaveChanges is ignored and the form is simply closed, unlike Visual Studio, where
            /// the option decides whether changes are saved or the user is asked.
            /// </summary>
            public void Close(vsSaveChanges SaveChanges)
            {
                Form.Close();
            }
        }
    }

    /// <summary>F# Interactive's window: shows and keeps each text it is sent.</summary>
    public class FSharpInteractive : TextBox
    {
        public readonly List<string> Sent = new List<string>();

        public FSharpInteractive()
        {
            Multiline = true;
        }

        public void ml_send(string text)
        {
            Sent.Add(text);
            AppendText(text + System.Environment.NewLine);
            Console.WriteLine("F# Interactive <- " + text);
        }
    }

    /// <summary>A text document with a selection: answers for Document, TextSelection and their points.</summary>
    public class TextBuffer
    {
        public string Name;
        public string Content;
        public string Text { get; set; } // the selected text
        public int CurrentLine { get; set; }

        public TextBuffer(string name, string content)
        {
            Name = name;
            Content = content;
            Text = "";
            CurrentLine = 1;
        }

        public object Selection
        {
            get { return StandIn.Create<TextSelection>(this); }
        }

        public VirtualPoint ActivePoint
        {
            get { return StandIn.Create<VirtualPoint>(this); }
        }

        public EditPoint CreateEditPoint()
        {
            return StandIn.Create<EditPoint>(this);
        }

        public string GetLines(int PointLine, int ExclusiveEndLine)
        {
            return string.Join("\n", Content.Split('\n').Skip(PointLine - 1).Take(ExclusiveEndLine - PointLine));
        }

        /// <summary>
        /// Options is ignored and the text always goes to the end of Content, unlike Visual
        /// Studio's EditPoint.Insert, which inserts at the point's position.
        /// </summary>
        public void Insert(string Text, int Options)
        {
            Content += Text;
        }
    }

    /// <summary>Commands2: the registered commands, by full name, and the command bars.</summary>
    public class CommandTable
    {
        public readonly Dictionary<string, Command> Registered = new Dictionary<string, Command>();
        public readonly Dictionary<string, List<object>> Bars = new Dictionary<string, List<object>>();

        public Command AddNamedCommand2(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, object Bitmap, ref object[] ContextUIGUIDs, int vsCommandStatusValue, int CommandStyleFlags, vsCommandControlType ControlType)
        {
            string fullName = AddInInstance.ProgID + "." + Name;
            Command command = StandIn.Create<Command>(new RegisteredCommand(this, fullName, ButtonText, ControlType));
            Registered.Add(fullName, command);
            return command;
        }

        public Command Item(object index, int ID)
        {
            Command command;
            if (Registered.TryGetValue((string)index, out command))
                return command;
            throw new ArgumentException("No command " + index);
        }

        public object AddCommandBar(string Name, vsCommandBarType Type, object CommandBarParent, int Position)
        {
            Bars[Name] = new List<object>();
            return StandIn.Create<CommandBar>(new { Name = Name });
        }

        public class RegisteredCommand
        {
            readonly CommandTable table;
            public string Name { get; private set; }
            public readonly string ButtonText;
            public readonly vsCommandControlType ControlType;

            public RegisteredCommand(CommandTable table, string name, string buttonText, vsCommandControlType controlType)
            {
                this.table = table;
                Name = name;
                ButtonText = buttonText;
                ControlType = controlType;
            }

            /// <summary>A control on the bar: a combo box, or a button keeping what is set on it.</summary>
            public object AddControl(object Owner, int Position)
            {
                object control = ControlType == vsCommandControlType.vsCommandControlTypeDropDownCombo
                    ? (object)StandIn.Create<CommandBarComboBox>(new ComboBox())
                    : StandIn.Create<CommandBarButton>(null);
                string bar = ((CommandBar)Owner).Name;
                table.Bars[bar].Add(control);
                return control;
            }
        }

        public class ComboBox
        {
            public readonly List<string> Items = new List<string>();
            public string Text { get; set; }

            /// <summary>
            /// Index is ignored and the item is always appended, unlike an Office
            /// CommandBarComboBox, which inserts it at the given position.
            /// </summary>
            public void AddItem(string Text, object Index = null)
            {
                Items.Add(Text);
            }

            public void Clear()
            {
                Items.Clear();
            }
        }
    }
}
