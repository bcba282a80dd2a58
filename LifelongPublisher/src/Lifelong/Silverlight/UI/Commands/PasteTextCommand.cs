/*
 * Pastes clipboard content into the editor's inner RichTextBox and returns focus to it, unless
 * editing happens in the separate text window. Both constructors only pass their control on, and
 * the command is always enabled.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using RadRibbonSplitButton = Telerik.Windows.Controls.RadRibbonSplitButton;

namespace Lifelong.Silverlight.UI.Commands
{
    public class PasteTextCommand : LifelongTextCommand
    {



        public PasteTextCommand(ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }
        public PasteTextCommand(RadRibbonSplitButton CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }


        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Editor.RichTextBox.Paste();
            if (!UIHelper.EditTextMediaInWindow)
                Editor.RichTextBox.Focus();
        }

        public override bool OnCanCommandExecute(object sender)
        {

            return true;
        }
    }
}
