/*
 * Connects the VSLab add-in to Visual Studio and routes its commands to F# Interactive.
 * ConnectHandler runs on connection. It stores the host and the add-in and creates the VSLab
 * toolbar. It looks up or registers each command and places the first seven on the bar. Then it
 * shows the splash, makes the script window visible and calls InitHandler, which sends the
 * start-up script and marks the add-in ready. Exec maps each command name to an action. Most
 * actions send a line of F# through scriptSender; PopulateHiddenSynorexsList instead refills the
 * combo box that ConnectHandler stored.
 */
using System;
using System.Drawing;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.CommandBars;

public static partial class VSLabAddin
{
  /// <summary>The VSLab folder, where the add-in lies beside Splash.png and vslabstartup.fsx.</summary>
  public static string fetchVSLabDir()
  {
    // Ends with a separator so a file name can be appended directly, as ConnectHandler does for
    // the button images.
    return Path.GetDirectoryName(typeof(Addin).Assembly.Location) + Path.DirectorySeparatorChar;
  }

  internal partial class ScriptSender
  {
    public ScriptSender(global::VSLabAddin.Addin @this)
    {
      this.@this = @this;
    }
  }

  internal partial class SplashPaintHandler
  {
    public override Unit Invoke(System.Windows.Forms.PaintEventArgs e)
    {
      // The image is loaded on each paint and disposed right after, so the file is not held open
      // between paints.
      using (Image image = Image.FromFile(img))
        e.Graphics.DrawImage(image, 0, 0, form.Width, form.Height);
      return null;
    }
  }

  /// <summary>Sends the start-up script to F# Interactive.</summary>
  [Serializable]
  internal class InitHandler : FastFunc<Unit, Unit>
  {
    public Addin @this;

    public InitHandler(Addin @this)
    {
      this.@this = @this;
    }

    public override Unit Invoke(Unit _unit)
    {
      this.@this.scriptSender.Invoke(this.@this.startupScript);
      // isReady is set only after the start-up script has been sent.
      this.@this.isReady = true;
      return null;
    }
  }

  /// <summary>OnAddInsUpdate: nothing to do.</summary>
  [Serializable]
  internal class AddInsUpdateHandler : FastFunc<Unit, Unit>
  {
    public Addin @this;

    public AddInsUpdateHandler(Addin @this)
    {
      this.@this = @this;
    }

    public override Unit Invoke(Unit _unit)
    {
      return null;
    }
  }

  /// <summary>OnConnection: registers the commands, puts them on the VSLab bar, shows the splash and starts VSLab in F# Interactive.</summary>
  [Serializable]
  internal class ConnectHandler : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<object, object, Unit>
  {
    public Addin @this;

    public ConnectHandler(Addin @this)
    {
      this.@this = @this;
    }

    public override Unit Invoke(object app, object addInInstance)
    {
      @this.hostApplication = (DTE2)app;
      @this.addIn = (AddIn)addInInstance;
      Commands2 commands = (Commands2)@this.hostApplication.Commands;
      CommandBar bar = (CommandBar)commands.AddCommandBar("VSLab", vsCommandBarType.vsCommandBarTypeToolbar, null, 1);
      CommandFinder finder = new CommandFinder();
      CommandButtonImageSetter setImage = new CommandButtonImageSetter();
      // The index gives the position on the bar, and only the first seven names, through
      // ShowConfiguration, are placed there. PopulateHiddenSynorexsList and FSIExec are registered
      // but reached only through ExecuteCommand, as Environment.OpenNS and Synorexs' hidden-list
      // populator use them.
      string[] names = { "SendSelection", "SendLine", "SendTo", "ShowVSLab", "HiddenSynorexs", "SendInitVSLab", "ShowConfiguration", "PopulateHiddenSynorexsList", "FSIExec" };
      int visible = 7;
      object[] contexts = new object[0];
      for (int i = 0; i < names.Length; i++)
      {
        string name = names[i];
        vsCommandStatus status = 0;
        object text = null;
        ((IDTCommandTarget)@this).QueryStatus("VSLabAddin+Addin." + name, vsCommandStatusTextWanted.vsCommandStatusTextWantedName, ref status, ref text);
        vsCommandControlType type = name == "HiddenSynorexs" ? vsCommandControlType.vsCommandControlTypeDropDownCombo : vsCommandControlType.vsCommandControlTypeButton;
        // A new command is registered only when finder returns null; otherwise the command found
        // under that name is used. HiddenSynorexs alone is a drop-down combo; the rest are
        // buttons.
        Command command = finder.Invoke(commands, name) ?? commands.AddNamedCommand2(@this.addIn, name, (string)text, (string)text, true, 59, ref contexts,
          (int)(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled), (int)vsCommandStyle.vsCommandStylePictAndText, type);
        if (i < visible)
        {
          // Bar positions are one-based, so index 0 goes to position 1.
          CommandBarControl control = (CommandBarControl)command.AddControl(bar, i + 1);
          // Keeps only the first control placed, the SendSelection button.
          if (@this.commandBarControl == null)
            @this.commandBarControl = control;
          if (type == vsCommandControlType.vsCommandControlTypeDropDownCombo)
            @this.synorexComboBox = (CommandBarComboBox)control;
          else
          {
            try
            {
              // On Mono, where setting the picture throws NotImplementedException, the button
              // simply keeps no image and the loop goes on.
              setImage.Invoke((CommandBarButton)control, VSLabAddin.fetchVSLabDir() + name + ".png");
            }
            catch (NotImplementedException)
            {
              // Mono has no OLE pictures (AxHost.GetIPictureFromPicture)
            }
          }
        }
      }
      @this.isMenuAttached = true;
      // The splash is shown before the script window opens and before the start-up script is sent.
      @this.splashStarter.Invoke(null);
      @this.scriptWindow = @this.hostApplication.Windows.Item("{dee22b65-9761-4a26-8fb2-759b971d6dfc}");
      @this.scriptWindow.Visible = true;
      @this.isConnected = true;
      // isConnected is already true when the start-up script goes out.
      @this.initHandler.Invoke(null);
      return null;
    }
  }

  public partial class Addin
  {
    void IDTCommandTarget.Exec(string cmdName, vsCommandExecOption executeOption, ref object variantIn, ref object variantOut, ref bool handled)
    {
      // handled stays true for every name the switch knows; any other name falls through to false.
      handled = true;
      switch (cmdName)
      {
        case "VSLabAddin+Addin.SendSelection":
          scriptSender.Invoke(((TextSelection)hostApplication.ActiveDocument.Selection).Text);
          return;
        case "VSLabAddin+Addin.SendLine":
        {
          TextSelection selection = (TextSelection)hostApplication.ActiveDocument.Selection;
          // GetLines takes a start line and an exclusive end line, so this sends only the caret's
          // line.
          scriptSender.Invoke(selection.ActivePoint.CreateEditPoint().GetLines(selection.CurrentLine, selection.CurrentLine + 1));
          return;
        }
        case "VSLabAddin+Addin.SendTo":
        {
          string text = ((TextSelection)hostApplication.ActiveDocument.Selection).Text;
          // The new file becomes the active document, so the selection read next belongs to it and
          // receives the text copied above.
          hostApplication.ItemOperations.NewFile("General\\Text File", newFileName, Constants.vsViewKindTextView);
          ((TextSelection)hostApplication.ActiveDocument.Selection).Insert(text, (int)vsInsertFlags.vsInsertFlagsContainNewText);
          return;
        }
        case "VSLabAddin+Addin.ShowVSLab":
          // Toggles, so the same command hides the script window if it is shown.
          scriptWindow.Visible = !scriptWindow.Visible;
          return;
        case "VSLabAddin+Addin.SendInitVSLab":
          scriptSender.Invoke(startupScript);
          return;
        case "VSLabAddin+Addin.HiddenSynorexs":
          // The item chosen in the combo box arrives in variantIn and is put in quotes as the
          // argument of an F# call.
          scriptSender.Invoke("Synorexs.ShowHidden(\"" + (string)variantIn + "\")");
          return;
        case "VSLabAddin+Addin.ShowConfiguration":
          scriptSender.Invoke("Synorexs.ShowConfiguration()");
          return;
        case "VSLabAddin+Addin.PopulateHiddenSynorexsList":
          // Names arrive comma separated, as Synorexs' HiddenFunPopulator joins them; empty
          // entries are dropped, so "a,,b" gives two items. The combo box is cleared first, so the
          // list is replaced, not added to.
          hiddenSynorexs = ((string)variantIn).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
          synorexComboBox.Clear();
          foreach (string name in hiddenSynorexs)
            synorexComboBox.AddItem(name, Type.Missing);
          return;
        case "VSLabAddin+Addin.FSIExec":
          scriptSender.Invoke((string)variantIn);
          return;
      }
      handled = false;
    }
  }
}
