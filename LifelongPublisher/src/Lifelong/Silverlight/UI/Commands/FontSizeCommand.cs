/*
 * Keeps a ribbon font-size combo box and the editor's selected font size in step.
 * OnSelectionChanged applies the chosen size unless isInternalChangeSelectedValue is set.
 * OnCanCommandExecute raises that flag, reads the selection's size, rounds it to a whole number
 * and shows it. When that size is not listed yet, it adds a new list entry for it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class FontSizeCommand : LifelongTextCommand
    {
        bool isInternalChangeSelectedValue;



        public FontSizeCommand(RadRibbonComboBox CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public override void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Do not change style when internally OnCanCommandExecute was called because of selection change event
            if (isInternalChangeSelectedValue)
                return;

            if (e.AddedItems.Count > 0)
            {
                string selectedValue = ((e.AddedItems[0] as RadRibbonComboBoxItem).Content).ToString();
                // Clearing first means the setter always goes from null to the new value, even
                // when the same size is picked again.
                Editor.SelectionFontSize = null;
                Editor.SelectionFontSize = selectedValue;

            }
            if (!UIHelper.EditTextMediaInWindow)
                Editor.Focus();
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        public override bool OnCanCommandExecute(object sender)
        {
            isInternalChangeSelectedValue = true;

            TextRange tr = new TextRange(Editor.RichTextBox.Selection.Start, Editor.RichTextBox.Selection.End);
            object _prop = tr.GetPropertyValue(TextElement.FontSizeProperty);

            // Spell checking is switched on every time the state is queried.
            Editor.RichTextBox.SpellCheck.IsEnabled = true;

            // UnsetValue, which WPF returns for a selection with mixed sizes, blanks the box.
            // Parse or conversion errors are swallowed and leave the box as it was.
            if (DependencyProperty.UnsetValue != _prop)
            {
                try
                {
                    // Sizes are compared as whole numbers: a selection at 12.4 formats as "12"
                    // through N0, so a box already showing "12" is left alone.
                    if ((CommandButton as RadRibbonComboBox).Text != (double.Parse(_prop.ToString()).ToString("N0")))
                    {
                        RadRibbonComboBox rrcb = CommandButton as RadRibbonComboBox;
                        int val = Convert.ToInt16(double.Parse(_prop.ToString()).ToString("N0"));
                        foreach (RadRibbonComboBoxItem rribBoxItem in rrcb.Items)
                        {
                            if (rribBoxItem.Content.Equals(val.ToString()))
                            {
                                (CommandButton as RadRibbonComboBox).Text = val.ToString();

                                isInternalChangeSelectedValue = false;
                                return true;
                            }

                        }
                        // No entry matched, so the size is added, for example 13 when only 12 and
                        // 14 are listed; the list grows with each new size seen.
                        RadRibbonComboBoxItem rri = new RadRibbonComboBoxItem();
                        rri.Content = val.ToString();
                        rrcb.Items.Add(rri);
                        (CommandButton as RadRibbonComboBox).Text = val.ToString();
                        

                    }
                }
                catch (Exception ex)
                {

                }
            }
            else
                (CommandButton as RadRibbonComboBox).Text = string.Empty;

            isInternalChangeSelectedValue = false;
            return true;
        }
    }
}
