// Stand-in for the rich text editor library (Adastra.RichEditorLibrary): RichTextEditor, a WPF RichTextBox that formats
// its selection through plain properties and stores its document as XAML text.
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Adastra.RichEditorLibrary
{
    public class RichTextEditor : RichTextBox
    {
        private bool selectionIsBold;
        private bool selectionIsItalic;
        private bool selectionIsUnderline;

        /// <summary>
        /// The editing box itself.
        /// </summary>
        public RichTextBox RichTextBox
        {
            get { return this; }
        }

        /// <summary>
        /// The whole document as FlowDocument XAML. Setting it also accepts the XAML of SaveXaml, and takes text that is
        /// no markup as one plain paragraph.
        /// </summary>
        public string DocumentBody
        {
            get { return XamlWriter.Save(Document); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Document = new FlowDocument(new Paragraph());
                    return;
                }
                string markup = value.TrimStart();
                if (!markup.StartsWith("<", StringComparison.Ordinal))
                {
                    Document = new FlowDocument(new Paragraph(new Run(value)));
                }
                else if (markup.StartsWith("<FlowDocument", StringComparison.Ordinal))
                {
                    Document = (FlowDocument)XamlReader.Parse(value);
                }
                else
                {
                    LoadXaml(value);
                }
            }
        }

        public bool IsSpellCheckEnabled
        {
            get { return SpellCheck.IsEnabled; }
            set { SpellCheck.IsEnabled = value; }
        }

        /// <summary>
        /// The content as XAML (a Section), the form WPF copies rich text in.
        /// </summary>
        public string SaveXaml()
        {
            using (var stream = new MemoryStream())
            {
                new TextRange(Document.ContentStart, Document.ContentEnd).Save(stream, DataFormats.Xaml);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Replaces the content with XAML written by SaveXaml; empty text gives an empty document.
        /// </summary>
        public void LoadXaml(string xaml)
        {
            if (string.IsNullOrEmpty(xaml))
            {
                Document.Blocks.Clear();
                return;
            }
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
            {
                new TextRange(Document.ContentStart, Document.ContentEnd).Load(stream, DataFormats.Xaml);
            }
        }

        /// <summary>
        /// Reads the selection's bold, italic and underline state into the SelectionIs... properties. The caller names
        /// who asks, for tracing.
        /// </summary>
        public void UpdateSelectionProperties(string caller)
        {
            System.Diagnostics.Debug.WriteLine("RichTextEditor.UpdateSelectionProperties: " + caller);
            object weight = Selection.GetPropertyValue(TextElement.FontWeightProperty);
            object style = Selection.GetPropertyValue(TextElement.FontStyleProperty);
            var decorations = Selection.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
            selectionIsBold = weight is FontWeight && (FontWeight)weight != FontWeights.Normal;
            selectionIsItalic = style is FontStyle && (FontStyle)style == FontStyles.Italic;
            selectionIsUnderline = decorations != null && decorations.Count > 0 && decorations[0].Location == TextDecorationLocation.Underline;
        }

        public bool SelectionIsBold
        {
            get { return selectionIsBold; }
            set
            {
                selectionIsBold = value;
                Selection.ApplyPropertyValue(TextElement.FontWeightProperty, value ? FontWeights.Bold : FontWeights.Normal);
            }
        }

        public bool SelectionIsItalic
        {
            get { return selectionIsItalic; }
            set
            {
                selectionIsItalic = value;
                Selection.ApplyPropertyValue(TextElement.FontStyleProperty, value ? FontStyles.Italic : FontStyles.Normal);
            }
        }

        public bool SelectionIsUnderline
        {
            get { return selectionIsUnderline; }
            set
            {
                selectionIsUnderline = value;
                Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, value ? TextDecorations.Underline : new TextDecorationCollection());
            }
        }

        public bool SelectionIsAlignLeft
        {
            get { return IsSelectionAligned(TextAlignment.Left); }
            set { AlignSelection(value, TextAlignment.Left); }
        }

        public bool SelectionIsAlignCenter
        {
            get { return IsSelectionAligned(TextAlignment.Center); }
            set { AlignSelection(value, TextAlignment.Center); }
        }

        public bool SelectionIsAlignRight
        {
            get { return IsSelectionAligned(TextAlignment.Right); }
            set { AlignSelection(value, TextAlignment.Right); }
        }

        public bool SelectionIsAlignJustify
        {
            get { return IsSelectionAligned(TextAlignment.Justify); }
            set { AlignSelection(value, TextAlignment.Justify); }
        }

        public Brush SelectionForeground
        {
            get { return Selection.GetPropertyValue(TextElement.ForegroundProperty) as Brush; }
            set { Selection.ApplyPropertyValue(TextElement.ForegroundProperty, value); }
        }

        /// <summary>
        /// The family name of the selection; null when the selection mixes families.
        /// </summary>
        public string SelectionFontFamily
        {
            get
            {
                var family = Selection.GetPropertyValue(TextElement.FontFamilyProperty) as FontFamily;
                return family != null ? family.Source : null;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(value));
                }
            }
        }

        /// <summary>
        /// The font size of the selection as text; null when the selection mixes sizes. Setting null or text that is no
        /// number changes nothing.
        /// </summary>
        public string SelectionFontSize
        {
            get
            {
                object size = Selection.GetPropertyValue(TextElement.FontSizeProperty);
                return size is double ? ((double)size).ToString() : null;
            }
            set
            {
                double size;
                if (value != null && double.TryParse(value, out size) && size > 0)
                {
                    Selection.ApplyPropertyValue(TextElement.FontSizeProperty, size);
                }
            }
        }

        private bool IsSelectionAligned(TextAlignment alignment)
        {
            object value = Selection.GetPropertyValue(Block.TextAlignmentProperty);
            return value is TextAlignment && (TextAlignment)value == alignment;
        }

        /// <summary>
        /// Setting true aligns the selected paragraphs; false puts them back to the left.
        /// </summary>
        private void AlignSelection(bool on, TextAlignment alignment)
        {
            Selection.ApplyPropertyValue(Block.TextAlignmentProperty, on ? alignment : TextAlignment.Left);
        }
    }
}
