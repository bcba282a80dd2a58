/*
 * Applies the colour picked in a ribbon drop-down to the editor's selected text. The colour is
 * applied when the drop-down closes, not in OnExecuted. OnCanCommandExecute copies the selection's
 * current solid colour into the selector, so it opens on that colour. The handler attached in the
 * constructor is detached again in Dispose.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Adastra.RichEditorLibrary;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    public class FontColorCommand : LifelongTextCommand
    {



        public FontColorCommand(ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {
            (CommandButton as RadRibbonDropDownButton).DropDownClosed += new RoutedEventHandler(FontColorCommand_DropDownClosed);
        }

        private void FontColorCommand_DropDownClosed(object sender, RoutedEventArgs e)
        {
            RadColorSelector selector = (CommandButton as RadRibbonDropDownButton).DropDownContent as RadColorSelector;

            // Whatever colour the selector holds at close time is applied, even if the user did
            // not pick a new one.
            Editor.SelectionForeground = new SolidColorBrush(selector.SelectedColor);

            if (!UIHelper.EditTextMediaInWindow)
                Editor.RichTextBox.Focus();
        }

        public override void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            System.Console.WriteLine("FIRED");

        }

        public override bool OnCanCommandExecute(object sender)
        {
            RadColorSelector selector = (CommandButton as RadRibbonDropDownButton).DropDownContent as RadColorSelector;

            SolidColorBrush brush = (Editor.SelectionForeground as SolidColorBrush);



            // A foreground that is not a SolidColorBrush leaves the selector on its previous
            // colour.
            if (brush != null)
            {
                selector.SelectedColor = brush.Color;

            }
            return true;
        }
        public override void Dispose()
        {
            base.Dispose();

            (CommandButton as RadRibbonDropDownButton).DropDownClosed -= new RoutedEventHandler(FontColorCommand_DropDownClosed);


        }
    }
}
