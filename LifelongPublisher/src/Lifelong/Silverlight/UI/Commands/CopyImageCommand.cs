using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Lifelong.Silverlight.Designer;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UI.Commands
{
    /// <summary>
    /// Puts a picture of the current page on the Windows clipboard, so it can be pasted into other
    /// programs.
    /// </summary>
    public class CopyImageCommand : LifelongCommand
    {
        public CopyImageCommand(RadRibbonButton CommandButton)
            : base(CommandButton)
        {
        }

        public override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is cleared first, so no handles appear on the picture.
            UIHelper.Designer.CurrentDesignerControl.UIPage.ClearSelection();
            BitmapSource picture = MediaHelper.CaptureScreen(UIHelper.Designer.CurrentDesignerControl.UIPage, 1);

            // Non-admin customers get the print preview's watermark on the picture too: it is laid
            // on a page of the picture's size as the preview lays it, and that page is copied.
            if (!UIHelper.CurrentCustomer.IsAdmin)
            {
                FixedPage page = new FixedPage() { Width = picture.Width, Height = picture.Height };
                page.Children.Add(new System.Windows.Controls.Image() { Source = picture });
                PageContent pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(page);
                FixedDocument doc = new FixedDocument();
                doc.Pages.Add(pageContent);
                UIPage.ApplyWaterMark(doc);
                // The page is off screen, so it is laid out here before it is drawn.
                page.Measure(new Size(page.Width, page.Height));
                page.Arrange(new Rect(0, 0, page.Width, page.Height));
                picture = MediaHelper.CaptureScreen(page, 1);
            }
            Clipboard.SetImage(picture);
            UIHelper.LifelongCommands.StateChanged();
        }

        public override bool OnCanCommandExecute(object sender)
        {
            return UIHelper.Designer != null && UIHelper.Designer.CurrentDesignerControl != null &&
                UIHelper.Designer.CurrentDesignerControl.UIPage != null;
        }
    }
}
