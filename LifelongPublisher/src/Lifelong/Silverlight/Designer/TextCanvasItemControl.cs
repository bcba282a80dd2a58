/*
 * Shows a canvas item's rich text in a read-only editor and fills bracketed placeholders with
 * details of the current person. LoadMedia takes the stored text from the canvas item, or
 * downloads it asynchronously and caches it back there. Both paths then apply a drop shadow when
 * the item has action text and run the placeholder replacement. Clone copies another item's text,
 * shadow setting and text source before loading, so the copy renders the same content.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Lifelong.Silverlight.PaintTasks;
using System.Security;
using Adastra.RichEditorLibrary;
using System.Windows.Controls.Primitives;

namespace Lifelong.Silverlight.Designer
{
    public class TextCanvasItemControl : CanvasItemControl
    {
        /// <summary>
        /// Guid.Empty means no separate source has been set.
        /// </summary>
        private Guid _copyMediaItemId = Guid.Empty;
        public Guid CopyMediaItemId
        {
            // Falls back to MediaItemId, so an item that was never cloned downloads its own text
            // file.
            get
            {
                if (_copyMediaItemId == Guid.Empty)
                    return MediaItemId;
                else
                    return _copyMediaItemId;
            }
            set
            {
                _copyMediaItemId = value;
            }
        }

        public bool IsEditMode { get; set; }


        public MediaItem currentMediaItem = new MediaItem();
        public RichTextEditor RichTextBox = new RichTextEditor();

        public TextCanvasItemControl()
            : base(Guid.NewGuid())
        {
        }

        public TextCanvasItemControl(string path)
        {
            RichTextBox.LostFocus += new RoutedEventHandler(RichTextBox_LostFocus);
        }

        /// <summary>
        /// Marks the routed event as handled, so handlers further up the element tree are not
        /// invoked.
        /// </summary>
        private void RichTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }



        public override void LoadMedia()
        {
            // An empty Html means the text has not been fetched yet. The completion handler stores
            // the downloaded text, so later loads skip the request.
            if (String.IsNullOrEmpty(CanvasItem.Html))
            {
                WebClient client = new WebClient();
                client.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
                // The fresh Guid in Refresh makes every request URL distinct, so a response cached
                // for an earlier URL is not reused.
                Uri addr = new Uri(UIHelper.RootUrl + string.Format("/GetFile.aspx?file={0}&Refresh={1}", CopyMediaItemId, Guid.NewGuid()));
                client.OpenReadAsync(addr);
            }
            else
            {
                // Text beginning with an RTF header is not loaded. The canvas item is deleted
                // instead.
                if (!CanvasItem.Html.StartsWith(@"{\rtf1\"))
                    RichTextBox.DocumentBody = CanvasItem.Html;
                else
                    CanvasItem.Delete();
            }
            RichTextBox.Background = new SolidColorBrush(Colors.Transparent);
            RichTextBox.BorderBrush = new SolidColorBrush(Colors.Transparent);
            RichTextBox.SnapsToDevicePixels = true;
            // The editor is display-only here: it ignores hit testing and keyboard edits.
            RichTextBox.IsHitTestVisible = false;
            RichTextBox.IsSpellCheckEnabled = false;
            RichTextBox.RichTextBox.IsReadOnly = true;
            currentMediaItem = UIHelper.ProjectObjects.MediaItems.GetById(this.MediaItemId);
            // The media item may not be loaded yet, so the shadow is applied again once its Loaded
            // event fires.
            if (currentMediaItem.IsNew)
            {
                currentMediaItem.Loaded += new EventHandler(currentMediaItem_Loaded);
            }
            ApplyEffect(CanvasItem);
 
            // Runs on whatever the editor holds now. If a download is still pending, the
            // completion handler repeats it on the fetched text.
            ReplaceText();                                                                                                                                                                                      
            base.SetContent(RichTextBox);
        }

        public void ApplyEffect(CanvasItem canvasItem)
        {
            // A non-empty ActionText turns the customer's shadow setting on. An empty one removes
            // any shadow.
            if (!String.IsNullOrEmpty(canvasItem.ActionText))
            {
                DropShaddowTask task = new DropShaddowTask(UIHelper.CurrentCustomer.ShadowSetting);
                SetShadow(RichTextBox, task.DropShadowEffect);
            }
            else
                SetShadow(RichTextBox, null);
        }

        /// <summary>
        /// Puts the shadow (or none, for null) on the element. BitmapEffect keeps it for the code
        /// that reads it back, but draws nothing since .NET 4, so the same shadow is drawn through
        /// Effect; Softness 0..1 becomes a blur radius of 0..10 (the defaults 0.5 and 5 match).
        /// </summary>
        public static void SetShadow(UIElement element, DropShadowBitmapEffect shadow)
        {
            element.BitmapEffect = shadow;
            element.Effect = shadow == null ? null : new DropShadowEffect() { Color = shadow.Color, Opacity = shadow.Opacity, ShadowDepth = shadow.ShadowDepth, Direction = shadow.Direction, BlurRadius = shadow.Softness * 10 };
        }

        private void currentMediaItem_Loaded(object sender, EventArgs e)
        {
            ApplyEffect(CanvasItem);
        }
        /// <summary>
        /// Resolves a bracketed token such as "[Birth Date]" to the person's value. Custom fields
        /// match on "[" + FieldCode + "]". An unknown token yields an empty string, so it is erased
        /// from the text.
        /// </summary>
        private string GetTextItem(string itemName)
        {
            if (itemName == "[Person's Name]")
            {
                return UIHelper.PersonObjects.Person.PersonName;
            }
            if (itemName == "[Birth Date]")
            {
               return UIHelper.PersonObjects.Person.BirthDate;
            }
            if (itemName == "[Death Date]")
            {
                return UIHelper.PersonObjects.Person.DeathDate;   
            }
            foreach (var secFld in UIHelper.PersonObjects.PersonFields)
            {
                if (String.Format("[{0}]", secFld.FieldCode) == itemName)
                {
                    return UIHelper.PersonObjects.PersonFieldValues.GetValue(secFld);
                }   
            }

            return String.Empty;
        }

        /// <summary>
        /// Works on the editor's XAML. Each pass takes the first "[" and its next "]", then
        /// replaces every occurrence of that token. For example, "[Person's Name]" becomes the
        /// person's name everywhere in the text. Scanning restarts from the beginning after each
        /// replacement.
        /// </summary>
        private void ReplaceText()
        {
            if (UIHelper.PersonObjects.Person != null)
            {
                int openPos = 0;
                int closePos = 0;
                string htmlText = RichTextBox.SaveXaml();
                openPos = htmlText.IndexOf("[");
                // A "[" at index 0 does not start the loop.
                if (openPos > 0)
                {
                    while (openPos > 0)
                    {
                        closePos = htmlText.IndexOf("]", openPos);
                        // A "[" with no closing "]" ends the scan and leaves the rest of the text
                        // unchanged.
                        if (closePos == -1)
                        {
                            break;
                        }
                        string findText = htmlText.Substring(openPos, closePos + 1 - openPos);
                        if (findText.Length <= 0)
                        {
                            break;
                        }
                        // The value is escaped because it goes into XAML markup; for example, "&"
                        // becomes "&amp;".
                        string s = SecurityElement.Escape(GetTextItem(findText));
                        htmlText = htmlText.Replace(findText, s);
                        openPos = htmlText.IndexOf("[");
                    }

                    // The XAML is reloaded only when at least one token was found.
                    RichTextBox.LoadXaml(htmlText);
                }
            }
            
        }

        /// <summary>
        /// Unlike ApplyEffect, this only adds a shadow and never removes one.
        /// </summary>
        void DoEffects()
        {
            if (!String.IsNullOrEmpty(CanvasItem.ActionText))
            {
                DropShaddowTask task = new DropShaddowTask(UIHelper.CurrentCustomer.ShadowSetting);
                SetShadow(RichTextBox, task.DropShadowEffect);
            }
        }
        /// <summary>
        /// On error or cancellation nothing changes, and the editor keeps its earlier content.
        /// </summary>
        void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                StreamReader reader = new StreamReader(e.Result);
                string html = reader.ReadToEnd();
                RichTextBox.DocumentBody = html;
                // Caches the text, so later LoadMedia calls skip the download.
                CanvasItem.Html = html;
                reader.Close();
                reader.Dispose();
                DoEffects();
                ReplaceText();
            }
        }

        public override void Clone(CanvasItemControl item)
        {
            // The copy gets its own identity but keeps the source item's text file through
            // CopyMediaItemId.
            MediaItemId = Guid.NewGuid();
            CopyMediaItemId = (item as TextCanvasItemControl).CopyMediaItemId;
            // Html and ActionText are copied before LoadMedia. LoadMedia then uses the copied text
            // instead of downloading it and applies the same shadow.
            CanvasItem.Html = item.CanvasItem.Html;
            CanvasItem.ActionText = item.CanvasItem.ActionText;
            if (MediaItemId != Guid.Empty)
                LoadMedia();
            base.Clone(item);
        }

        public override void Select(bool value)
        {
            base.Select(value);
            // Deselecting always leaves edit mode. Selecting does not enter it.
            if (!value) IsEditMode = false;
        }
    }
}
