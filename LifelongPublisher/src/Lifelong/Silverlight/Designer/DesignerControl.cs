/*
 * Base designer control that subclasses extend through its empty virtual hooks, holding the
 * current UIPage and page index. A successful SaveData captures a reduced picture of the page,
 * sends it to the business tier, swaps the matching thumbnail button's image and, for the
 * product's first default-type page, also sends it keyed by the project. Page changes go through
 * the page list box: RefreshPage reselects an index, and setting CurrentPageIndex to a new value
 * other than -1 calls SetCurrentPage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.UserControls;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.Designer
{
    public class DesignerControl : UserControl
    {
        private bool _maintainPage;
        public BusinessTier.Page.PageTypes PageType;
        private UIPage _uiPage;

        /// <summary>
        /// -1 means no page is selected; the CurrentPageIndex setter never calls SetCurrentPage for
        /// it.
        /// </summary>
        private int _currentPageIndex = -1;

        public DesignerControl() { }

        /// <summary>        
        /// This is the method to bind the data of the Proejct to the designer.
        /// </summary>
        public virtual void BindPage()
        {
            // Without a UIPage nothing is bound and IsEnabled is left unchanged.
            if (UIPage != null)
            {
                UIPage.BindData();
                IsEnabled = true;
            }
        }

        public void SaveProductPreview(UIPage UIPage, byte[] ImageData)
        {
            //if it's first page, save thumbnail image of product
            if (UIHelper.Pages.Where(p => p.PageIndex == 0 && p.PageType == UIHelper.CurrentProduct.DefaultPageType).First().PageId == UIPage.CurrentPage.PageId && UIPage.CurrentPage.PageType == UIHelper.CurrentProduct.DefaultPageType)
            {
                // This is reached only when the saved page is the index-0 page of the product's
                // default page type and is itself of that type. The First() lookup throws if
                // UIHelper.Pages holds no such page. Unlike page previews, this image is keyed by
                // ProjectId alone.
                List<BusinessTier.ObjectParameter> _Parameters = new List<BusinessTier.ObjectParameter>();
                _Parameters.Add(BusinessTier.ObjectParameter.GetObjectParameter(UIHelper.ProjectObjects.Project.ProjectId.ToString(), ImageData));
                BusinessTier.Person person = new BusinessTier.Person();
                BusinessHelper.DoWork("SaveResourceFile", _Parameters, person);
            }
        }
        
        public virtual void AdjustZoom()
        {
        }

        //this method saves the preview screen for current page
        public void SavePagePreview(UIPage UIPage)
        {
            // Returns without capturing or sending anything when no project is loaded.
            if (UIHelper.ProjectObjects.Project == null)
            {
                return;
            }
            List<BusinessTier.ObjectParameter> _Parameters = new List<BusinessTier.ObjectParameter>();
            //take photo of page - scaled down 30%, resize it to 150x150 and save as a image.
            BitmapSource previewBitmap = MediaHelper.ResizeImage(MediaHelper.CaptureScreen(UIPage, 0.3), 150, 150);
            byte[] smallImageData = MediaHelper.GetImageBytes(previewBitmap);
            // The resource key is the page id's text followed by the project id's text, e.g.
            // PageId 12 and ProjectId 5 give "125".
            _Parameters.Add(BusinessTier.ObjectParameter.GetObjectParameter(UIPage.CurrentPage.PageId.ToString() + UIHelper.ProjectObjects.Project.ProjectId.ToString(), smallImageData));
            BusinessTier.Person person = new BusinessTier.Person();
            BusinessHelper.Fetch("SaveResourceFile", _Parameters, person, false);

            // The same reduced bitmap updates the on-screen thumbnail, and its bytes are reused
            // for the product check, so the page is captured only once.
            UpdateCurrentPagePreview(UIPage, previewBitmap);

            SaveProductPreview(UIPage, smallImageData);
        }

        public virtual void UpdateCurrentUIPage(DesignerCanvas CurrentCanvas)
        {
        }

        //Update Current Page thumbnail
        public void UpdateCurrentPagePreview(UIPage UIPage, BitmapSource bitmap)
        {
            foreach (PagePreviewButton pagePreviewButton in UIHelper.FindVisualChildren<PagePreviewButton>(UIHelper.Designer.PageListBox))
            {
                // Only the first button whose page id matches gets the image; if none matches,
                // nothing changes.
                if (pagePreviewButton.CurrentPage.PageId == UIPage.CurrentPage.PageId)
                {
                    pagePreviewButton.BindImage(bitmap);
                    return;
                }
            }
        }

        public virtual void SaveData()
        {
            // The preview is captured only when UIPage.SaveData returns true; the null check comes
            // first, so SaveData is never called on a null page.
            if (UIPage != null && UIPage.SaveData())
            {
                SavePagePreview(UIPage);
            }
        }

        public virtual void ResizePageCanvas() { }

        public virtual void RefreshPage()
        {
            RefreshPage(UIHelper.Designer.PageListBox.SelectedIndex);
        }

        public virtual void RefreshPage(int PageIndex)
        {
            // Clearing the selection first lets re-selecting the current index count as a change
            // for the list box. An index past the end, e.g. 5 with 3 items, leaves the selection
            // cleared.
            UIHelper.Designer.PageListBox.SelectedIndex = -1;
            if (UIHelper.Designer.PageListBox.Items.Count > PageIndex)
            {
                UIHelper.Designer.PageListBox.SelectedIndex = PageIndex;
            }
        }

        public virtual void BindProject(bool MaintainPage)
        {
        }

        public UIPage UIPage
        {
            get { return _uiPage; }
            set { _uiPage = value; }
        }

        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                // Assigning the current value again does nothing, e.g. setting 2 while already at
                // 2 does not rebind; -1 is stored but not bound.
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    if (_currentPageIndex != -1)
                    {
                        SetCurrentPage(CurrentPageIndex);
                    }
                }
            }
        }

        public virtual void SetBorder() { }

        public virtual void SetGrid() { }

        public virtual void SetCurrentPage(int CurrentPageIndex)
        {
            // The base version ignores the index and rebinds whichever canvas
            // DesignerCanvas.CurrentDesigner holds.
            DesignerCanvas.CurrentDesigner.BindData();
        }

        public bool MaintainPage
        {
            get { return _maintainPage; }
            set { _maintainPage = value; }
        }

    }
}
