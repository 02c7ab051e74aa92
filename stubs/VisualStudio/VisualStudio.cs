// Stand-in for a running Visual Studio: its DTE2 automation object, its tool windows (Forms hosting
// the named control) and the add-in it has connected. It draws no IDE; it lets VSLab's code run.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace VisualStudio.StandIn
{
    public class VisualStudio
    {
        /// <summary>Every command run through DTE.ExecuteCommand: its name and its argument.</summary>
        public readonly List<Tuple<string, string>> Commands = new List<Tuple<string, string>>();

        /// <summary>The forms of the tool windows created so far.</summary>
        public readonly List<Form> ToolWindows = new List<Form>();

        /// <summary>The connected add-in, which runs the commands.</summary>
        public IDTCommandTarget AddIn;

        public readonly DTE2 DTE;

        public VisualStudio()
        {
            DTE = StandIn.Create<DTE2>(this);
        }

        public Windows2 Windows
        {
            get { return StandIn.Create<Windows2>(this); }
        }

        public void ExecuteCommand(string CommandName, string CommandArgs)
        {
            Commands.Add(Tuple.Create(CommandName, CommandArgs));
            if (AddIn != null)
            {
                object argument = CommandArgs, output = null;
                bool handled = false;
                AddIn.Exec(CommandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref argument, ref output, ref handled);
            }
        }

        public Window CreateToolWindow2(AddIn Addin, string Assembly, string Class, string Caption, string GuidPosition, ref object ControlObject)
        {
            Control control = (Control)System.Reflection.Assembly.LoadFrom(Assembly).CreateInstance(Class);
            Form form = new Form();
            form.Text = Caption;
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            ToolWindows.Add(form);
            ControlObject = control;
            return StandIn.Create<Window>(new ToolWindow(form, control));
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

            public void Close(vsSaveChanges SaveChanges)
            {
                Form.Close();
            }
        }
    }
}
