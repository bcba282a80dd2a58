/*
 * Sets left alignment on the editor selection; the button is always enabled.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using LifelongWpf.UserControls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class LeftAlignCommand : LifelongTextCommand
    {



        public LeftAlignCommand(ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Editor.SelectionIsAlignLeft = true;

            if (!UIHelper.EditTextMediaInWindow)
                Editor.Focus();

            // StateChanged makes the text commands re-read their state, so the other alignment
            // buttons can update after this one is applied.
            TextEdit.TextCommandList.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {

            return true;
        }
    }
}
