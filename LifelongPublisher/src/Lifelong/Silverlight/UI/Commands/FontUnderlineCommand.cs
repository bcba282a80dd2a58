/*
 * Toggles underline on the editor selection from a ribbon toggle button and sets the button from
 * the selection. OnCanCommandExecute raises isInternalChangeState while it writes IsChecked.
 * OnExecuted ignores calls made during that time, except in the separate text window editor.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class FontUnderlineCommand : LifelongTextCommand
    {
        bool isInternalChangeState;

        public FontUnderlineCommand(ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (isInternalChangeState && !UIHelper.EditTextMediaInWindow)
                return;

            RadToggleButton button = CommandButton as RadToggleButton;
            if (button == null)
                return;
            
            // UpdateSelectionProperties runs first; then the underline flag follows the button's
            // new checked state.
            Editor.UpdateSelectionProperties("FontUnderlineCommand.OnExecuted");
            Editor.SelectionIsUnderline = button.IsChecked.Value;
            
            if (!UIHelper.EditTextMediaInWindow)
                Editor.RichTextBox.Focus();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            isInternalChangeState = true;

            // Exactly one decoration decides the state, checked only if it is an underline. No
            // decorations, several, or a mixed selection fall back to Editor.SelectionIsUnderline.
            var textDecorations = Editor.RichTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
            (CommandButton as RadToggleButton).IsChecked = textDecorations != null && textDecorations.Count == 1 ? textDecorations[0].Location.Equals(TextDecorationLocation.Underline) : Editor.SelectionIsUnderline;

            isInternalChangeState = false;
            return true;
        }
    }
}
