/*
 * Keeps a ribbon font combo box and the editor's selected font family in step in both directions.
 * OnSelectionChanged applies the chosen family to the selection. OnCanCommandExecute reads the
 * family of the current selection and writes it into the combo box text. The
 * isInternalSelectionChange flag is raised around that write, so a selection change it causes is
 * not applied back to the text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class FontFamilyCommand : LifelongTextCommand
    {

        bool isInternalSelectionChange;

        /// <summary>
        /// When true, list entries are RadComboBoxItems whose Content is the family name; otherwise
        /// the added item's own ToString is used.
        /// </summary>
        bool _useFontStylesOnList;


        public FontFamilyCommand(RadRibbonComboBox CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
        }

        public FontFamilyCommand(RadRibbonComboBox CommandButton, RichTextEditor Editor, bool bUseFontStylesOnList)
            : base(CommandButton, Editor)
        {
            _useFontStylesOnList = bUseFontStylesOnList;
        }

        public override void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RadComboBoxItem selectedItem = e.AddedItems.Count > 0 ? e.AddedItems[0] as RadComboBoxItem : null;

            // Do not change style when internally OnCanCommandExecute was called because of selection change event
            // Unless it is the sub-window editor -- then we want the selection applied.
            if (isInternalSelectionChange && !UIHelper.EditTextMediaInWindow)
                return;
            
            if (e.AddedItems.Count > 0)
            {
                if (_useFontStylesOnList && selectedItem != null)
                    Editor.SelectionFontFamily = selectedItem.Content.ToString();
                else
                    Editor.SelectionFontFamily = e.AddedItems[0].ToString();
            }
            // Focus returns to the editor only on the page; in the separate text window it is left
            // where it is.
            if (!UIHelper.EditTextMediaInWindow)
                Editor.Focus();
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        public override bool OnCanCommandExecute(object sender)
        {
            isInternalSelectionChange = true;

            TextRange tr = new TextRange(Editor.RichTextBox.Selection.Start, Editor.RichTextBox.Selection.End);
            object _prop = tr.GetPropertyValue(TextElement.FontFamilyProperty);

            // The text is written only when it differs, so a repeated state query with an
            // unchanged family writes nothing.
            if ((CommandButton as RadRibbonComboBox).Text != _prop.ToString())
                (CommandButton as RadRibbonComboBox).Text = _prop.ToString();

            isInternalSelectionChange = false;
            return true;
        }
    }
}
