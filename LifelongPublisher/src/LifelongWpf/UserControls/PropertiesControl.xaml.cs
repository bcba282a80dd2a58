/*
 * Window that shows and edits the position, size, rotation, opacity and z-index of the first
 * selected designer item, and shows the file size of image items. The constructor binds the text
 * boxes and registers the window in UIHelper.PropertiesControl. It also turns off
 * UIHelper.AllowDelete, and Closing undoes both. BindData is public and can be run again against
 * the current selection.
 */
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for PropertiesControl.xaml
    /// </summary>
    public partial class PropertiesControl : Window
    {
        #region Constructor

        public PropertiesControl()
        {
            InitializeComponent();
            this.BindData();
            // The window stays registered here until Closing sets it back to null.
            UIHelper.PropertiesControl = this;
            this.Closing += new System.ComponentModel.CancelEventHandler(PropertiesControl_Closing);
            UIHelper.AllowDelete = false;
        }

        #endregion

        #region Events

        private void PropertiesControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UIHelper.PropertiesControl = null;
            UIHelper.AllowDelete = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Public Methods

        public void BindData()
        {
            // With nothing selected, no binding is made and the title is left unchanged.
            if (DesignerCanvas.CurrentSelection.Count > 0)
            {
                this.Title = DesignerCanvas.CurrentSelection[0].CanvasItem.CanvasItemName + " Properties";
                // Each text box is bound to a property of the first selected item only, even when
                // several items are selected.
                UIHelper.Bind(this.LeftTextBox, TextBox.TextProperty, "X", DesignerCanvas.CurrentSelection[0], "");
                UIHelper.Bind(this.TopTextBox, TextBox.TextProperty, "Y", DesignerCanvas.CurrentSelection[0], "");
                UIHelper.Bind(this.WidthTextBox, TextBox.TextProperty, "ObjectWidth", DesignerCanvas.CurrentSelection[0], "");
                UIHelper.Bind(this.HeightTextBox, TextBox.TextProperty, "ObjectHeight", DesignerCanvas.CurrentSelection[0], "");
                UIHelper.Bind(this.RotateTextBox, TextBox.TextProperty, "Angle", DesignerCanvas.CurrentSelection[0], "");
                UIHelper.Bind(this.OpacityTextBox, TextBox.TextProperty, "CanvasItemOpacity", DesignerCanvas.CurrentSelection[0], "");
                UIHelper.Bind(this.ZIndexTextBox, TextBox.TextProperty, "ZIndex", DesignerCanvas.CurrentSelection[0], "");
                if (DesignerCanvas.CurrentSelection[0].CanvasItem.CanvasItemType == CanvasItem.DesignType.Image)
                {
                    // Looks the media item up by the selection's MediaItemId. If it is not found,
                    // a bare MediaItem is made from the CanvasItem's MediaItemId instead.
                    MediaItem mi = UIHelper.ProjectObjects.MediaItems.Where(m => m.MediaItemId == DesignerCanvas.CurrentSelection[0].MediaItemId).FirstOrDefault();
                    if (mi == null)
                    {
                        mi = new MediaItem();
                        mi.MediaItemId = DesignerCanvas.CurrentSelection[0].CanvasItem.MediaItemId;
                    }
                    if (mi != null)
                    {
                        string fullPath = MediaHelper.GetFilePath(mi.FileKey);
                        // The size is shown only when the file exists, with group separators
                        // (under en-US, 1234567 becomes "1,234,567"). Otherwise the text box keeps
                        // whatever it held.
                        if (File.Exists(fullPath))
                        {
                            FileInfo fileInfo = new FileInfo(fullPath);
                            this.ImageSizeTextBox.Text = fileInfo.Length.ToString("N0");
                            fileInfo = null;
                        }
                    }

                }
                else
                {
                    // Items that are not images hide both the size label and its text box.
                    this.ImageSizeTextBox.Visibility = Visibility.Collapsed;
                    this.ImageSizeLabel.Visibility = Visibility.Collapsed;
                }

            }
        }

        #endregion
    }
}
