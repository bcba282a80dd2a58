/*
 * Saves the text edit that hosts the editor. FindVisualParent walks up from Editor to the nearest
 * TextEdit ancestor, whose Save is then called. The command is always enabled.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using LifelongWpf.UserControls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class SaveTextCommand : LifelongTextCommand
    {



        public SaveTextCommand(ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }



        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UIHelper.FindVisualParent<TextEdit>(Editor).Save();
        }

        public override bool OnCanCommandExecute(object sender)
        {

            return true;
        }
    }
}
