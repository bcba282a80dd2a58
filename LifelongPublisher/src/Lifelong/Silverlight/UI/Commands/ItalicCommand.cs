/*
 * Toggles italic on the editor selection from a ribbon toggle button and mirrors the selection's
 * font style back onto the button. Unlike underline, OnExecuted is skipped during the internal
 * state write even in the text window editor.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class ItalicCommand : LifelongTextCommand
    {
        bool isInternalChangeState;



        public ItalicCommand(ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (isInternalChangeState)
                return;

            RadToggleButton button = CommandButton as RadToggleButton;
            if (button == null)
                return;
            

            Editor.UpdateSelectionProperties("ItalicCommand.OnExecuted");

            Editor.SelectionIsItalic = button.IsChecked.Value;

            if (!UIHelper.EditTextMediaInWindow)
                Editor.RichTextBox.Focus();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            isInternalChangeState = true;
            // A null style falls back to Editor.SelectionIsItalic. UnsetValue, as for a mixed
            // selection, unchecks the button. Any other value checks it only if it equals
            // FontStyles.Italic.
            object _prop = Editor.RichTextBox.Selection.GetPropertyValue(TextElement.FontStyleProperty);
            (CommandButton as RadToggleButton).IsChecked = _prop == null ? Editor.SelectionIsItalic : _prop != DependencyProperty.UnsetValue && (_prop.Equals(FontStyles.Italic));

            isInternalChangeState = false;
            return true;
        }
    }
}
