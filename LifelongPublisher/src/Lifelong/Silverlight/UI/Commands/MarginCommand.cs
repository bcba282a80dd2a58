/*
 * Sets and shows the space below the selected paragraphs through a ribbon combo box.
 * OnSelectionChanged applies the chosen number as a bottom margin to the selection.
 * OnCanCommandExecute reads the selection's margin and shows its bottom value rounded to a whole
 * number.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class MarginCommand : LifelongTextCommand
    {



        public MarginCommand(RadRibbonComboBox CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is applied while the box text is empty, which is the state
            // OnCanCommandExecute leaves for a selection with mixed margins.
            if ((CommandButton as RadRibbonComboBox).Text != string.Empty)
            {
                if (e.AddedItems.Count > 0)
                {
                    TextRange range = new TextRange(Editor.RichTextBox.Selection.Start, Editor.RichTextBox.Selection.End);

                    // Only the bottom comes from the list: choosing "10" applies Thickness(0, 0,
                    // 0, 10), which also sets the other three sides to zero.
                    range.ApplyPropertyValue(System.Windows.Documents.Block.MarginProperty,
                                             new Thickness(0, 0, 0,
                        double.Parse(((e.AddedItems[0] as RadRibbonComboBoxItem).Content).ToString())));
                }
                if (!UIHelper.EditTextMediaInWindow)
                    Editor.RichTextBox.Focus();
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {

            TextRange tr = new TextRange(Editor.RichTextBox.Selection.Start, Editor.RichTextBox.Selection.End);
            object _prop = tr.GetPropertyValue(Block.MarginProperty);

            // A failed cast or format is swallowed and leaves the box text unchanged.
            if (DependencyProperty.UnsetValue != _prop)
            {
                try
                {
                    if ((CommandButton as RadRibbonComboBox).Text !=
                        ((Thickness)_prop).Bottom.ToString("N0"))
                        (CommandButton as RadRibbonComboBox).Text = ((Thickness)_prop).Bottom.ToString("N0");
                }
                catch (Exception ex)
                {

                }
            }
            else
                (CommandButton as RadRibbonComboBox).Text = string.Empty;

            return true;
        }
    }
}
