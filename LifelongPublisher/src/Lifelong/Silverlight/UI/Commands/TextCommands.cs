/*
 * Four rich text editor commands: centering the selection, selecting all text, copying and
 * cutting. Each acts on the editor given at construction and then returns focus to the editor,
 * unless UIHelper.EditTextMediaInWindow is set. All of them return true from OnCanCommandExecute,
 * so every state refresh enables them.
 */
using System.Windows.Controls;
using Adastra.RichEditorLibrary;
using System.Windows;
using System.Windows.Forms;
using Lifelong.Silverlight.Designer;
using LifelongWpf;
using static LifelongWpf.UserControls.TextEdit;
using System.Printing;

namespace Lifelong.Silverlight.UI.Commands
{
    public class CenterCommand : LifelongTextCommand
    {
        public CenterCommand(System.Windows.Controls.Primitives.ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Only this command checks Editor for null; the others dereference it directly and
            // need it set.
            if (Editor != null)
            {
                Editor.SelectionIsAlignCenter = true;
                if (!UIHelper.EditTextMediaInWindow)
                {
                    // Focus is called on the editor itself here, while the other commands focus
                    // its inner RichTextBox.
                    Editor.Focus();
                }
            }
            // Refreshes the text command list reached through the static TextEdit import rather
            // than UIHelper.LifelongCommands. It runs even when Editor is null.
            TextCommandList.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {

            return true;
        }
    }

    public class SelectTextCommand : LifelongTextCommand
    {
        public SelectTextCommand(System.Windows.Controls.Primitives.ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // SelectAll covers the whole document, so a following copy or cut takes all of the
            // text.
            Editor.RichTextBox.SelectAll();
            if (!UIHelper.EditTextMediaInWindow)
            {
                Editor.RichTextBox.Focus();
            }

        }

        public override bool OnCanCommandExecute(object sender)
        {
            return true;
        }
    }

    public class CopyTextCommand : LifelongTextCommand
    {
        public CopyTextCommand(System.Windows.Controls.Primitives.ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Editor.RichTextBox.Copy();
            if (!UIHelper.EditTextMediaInWindow)
            {
                Editor.RichTextBox.Focus();
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {

            return true;
        }
    }

    public class CutTextCommand : LifelongTextCommand
    {
        public CutTextCommand(System.Windows.Controls.Primitives.ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Cut and Copy go through the RichTextBox's own clipboard handling.
            Editor.RichTextBox.Cut();
            if (!UIHelper.EditTextMediaInWindow)
            {
                Editor.RichTextBox.Focus();
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return true;
        }
    }
}
