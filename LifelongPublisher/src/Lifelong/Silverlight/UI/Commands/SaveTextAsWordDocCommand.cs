/*
 * Prompts for a destination path and, only when the user confirms, writes the editor's whole
 * document to it as RTF.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Adastra.RichEditorLibrary;
using Microsoft.Win32;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Saves the editor's text, with its formatting, to a file that Word opens (the document is
    /// written as rich text).
    /// </summary>
    public class SaveTextAsWordDocCommand : LifelongTextCommand
    {
        public SaveTextAsWordDocCommand(ButtonBase CommandButton, RichTextEditor Editor)
            : base(CommandButton, Editor)
        {

        }

        public override void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Word Document (*.doc)|*.doc";
            // ShowDialog returns a nullable bool, so cancel or closing (false or null) writes
            // nothing.
            if (dialog.ShowDialog() == true)
            {
                // File.Create replaces any existing file, and the using block closes the stream
                // even if saving throws.
                using (FileStream stream = File.Create(dialog.FileName))
                {
                    // Spanning ContentStart to ContentEnd saves the whole document, not just the
                    // selection.
                    new TextRange(Editor.RichTextBox.Document.ContentStart, Editor.RichTextBox.Document.ContentEnd).Save(stream, DataFormats.Rtf);
                }
            }
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return true;
        }
    }
}
