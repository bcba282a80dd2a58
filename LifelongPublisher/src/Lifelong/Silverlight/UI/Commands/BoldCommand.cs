/*
 * Keeps a bold toggle button and a rich text editor in step. A click copies the button's checked
 * state into the editor's selection, and each state refresh reads the selection's font weight back
 * into the button.
 */
using System;
using System.Windows.Documents;
using System.Windows;
using Adastra.RichEditorLibrary;
using Lifelong.BusinessTier;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class BoldCommand : LifelongTextCommand
    {
        /// <summary>
        /// True only while OnCanCommandExecute writes IsChecked, so an OnExecuted call that arrives
        /// during that write returns without touching the editor.
        /// </summary>
        private bool isInternalChangeState = false;

        public BoldCommand(System.Windows.Controls.Primitives.ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var cb = CommandButton as RadToggleButton;
            if (isInternalChangeState || cb == null)
            {
                return;
            }
            Editor.UpdateSelectionProperties("BoldCommand.OnExecuted");
            Editor.SelectionIsBold = (bool)cb.IsChecked;
            if (!UIHelper.EditTextMediaInWindow)
            {
                Editor.RichTextBox.Focus();
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            isInternalChangeState = true;
            // Null falls back to SelectionIsBold, and UnsetValue, as for a mixed selection,
            // unchecks. Any other weight checks unless it equals Normal, so both Bold and SemiBold
            // check.
            var value = Editor.RichTextBox.Selection.GetPropertyValue(TextElement.FontWeightProperty);
            (CommandButton as RadToggleButton).IsChecked =  value == null ? Editor.SelectionIsBold : (value != DependencyProperty.UnsetValue) && (!value.Equals(FontWeights.Normal));
            isInternalChangeState = false;
            return true;
        }
    }
}
