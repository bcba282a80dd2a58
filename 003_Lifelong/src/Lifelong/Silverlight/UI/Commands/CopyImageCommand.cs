using System.Windows;
using System.Windows.Input;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Puts a picture of the current page on the Windows clipboard, so it can be pasted into other
    /// programs.
    /// </summary>
    public class CopyImageCommand : LifelongCommand
    {
        public CopyImageCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is cleared first, so no handles appear on the picture.
            UIHelper.Designer.CurrentDesignerControl.UIPage.ClearSelection();
            Clipboard.SetImage(MediaHelper.CaptureScreen(UIHelper.Designer.CurrentDesignerControl.UIPage, 1));
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null &&
                UIHelper.Designer.CurrentDesignerControl.UIPage != null;
        }
    }
}
