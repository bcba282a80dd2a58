/*
 * Dialog that saves a copy of an existing media item under a new name. On load it fills the name
 * box with the source name plus " - Copy", then either hides the category row for AIStory items or
 * fills the category combo and preselects the source item's category. Save builds a new MediaItem
 * with a fresh id and a category, writes the bitmap through MediaHelper, saves the record, and
 * links non-admin, non-AIStory copies to the current customer. Callers must set MediaItem and
 * BitMap before the control loads and saves.
 */
namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.UI;
    using System.Windows.Media.Imaging;
    using System.Linq;

    public partial class SaveMessageBox 
    {
        #region Declarations
        private bool _allowOverwrite;
        public Image SavedImageControl;
        /// <summary>
        /// Filled either in the Loaded handler or lazily by the Categories getter, whichever runs
        /// first; the getter only fills it while it is null.
        /// </summary>
        private IEnumerable<Category> _categories;

        #endregion

        #region Constructor

        public SaveMessageBox()
        {
            InitializeComponent();
            // Setup waits for Loaded so the caller can assign MediaItem after construction; a null
            // MediaItem at load throws in the handler.
            this.Loaded += new RoutedEventHandler(SaveMessageBox_Loaded);
        }

        #endregion

        #region Events

        void SaveMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // For example, a source named "Garden" gives "Garden - Copy".
            ImageNameTextBox.Text = this.MediaItem.MediaName + " - Copy";

            if (MediaItem.MediaType == MediaItem.MediaTypes.AIStory)
            {
                // A zero height on the third row hides the category picker, since AIStory copies
                // take no category from it.
                LayoutRoot.RowDefinitions[2].Height = new System.Windows.GridLength(0);

            }
            else 
            { 
                // A source item in this one category gets StickyNotes categories instead of the
                // CMap default; this must run before Categories is first read.
                if ((MediaItem.CategoryId).ToString() == "04f256e5-81bc-43c2-a7d1-dc04bf4f3079")
                    _categories = BaseObjects.Default.Categories.Where(c => c.MediaType == MediaItem.MediaTypes.StickyNotes);

                CategoryComboBox.ItemsSource = this.Categories;
                CategoryComboBox.DisplayMemberPath = "CategoryName";

                // Preselects the first category whose id matches the source; with no match,
                // nothing is selected.
                foreach (var cat in this.Categories)
                {
                    if (cat.CategoryId == this.MediaItem.CategoryId)
                    {
                        CategoryComboBox.SelectedValue = cat;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to CMap categories; the Where is deferred, so each enumeration reruns the
        /// filter over BaseObjects.Default.Categories.
        /// </summary>
        public IEnumerable<Category> Categories
        {
            get
            {
                if (_categories == null)
                    _categories = BaseObjects.Default.Categories.Where(c => c.MediaType == MediaItem.MediaTypes.CMap);

                return _categories;
            }
        }

        /// <summary>
        /// Set to true only when saving the bitmap fails.
        /// </summary>
        public bool IsCanceled { get; set; }
        public CanvasItem CanvasItem  { get; set; }
        public WriteableBitmap BitMap { get; set; }
        public MediaItem MediaItem { get; set; }
        public MediaItem.MediaTypes MediaItemType { get; set; }

        public bool AllowOverwrite
        {
            get { return _allowOverwrite; }
            set { _allowOverwrite = value; }
        }

        #endregion

        #region Service Calls

        private void SaveItem()
        {
            // The source item's id, passed to MediaHelper.SaveBitmap together with the new item.
            Guid mediaId = MediaItem.MediaItemId;

            MediaItem mediaItem = new MediaItem();
            // A new Guid makes the copy a separate record rather than an overwrite of the source.
            mediaItem.MediaItemId = Guid.NewGuid();
            mediaItem.MediaName = ImageNameTextBox.Text;
            mediaItem.IsNew = true;
            mediaItem.MediaType = MediaItem.MediaType;
          
            // Active Inspiration has no Category
            if (mediaItem.MediaType != MediaItem.MediaTypes.AIStory)
            {
                // Matched by the combo's display text among the categories it shows; with no match
                // the copy's CategoryId is left unset.
                Category category = (from c in this.Categories
                                     where c.CategoryName == CategoryComboBox.Text
                                     select c).FirstOrDefault();

                if (category != null)
                    mediaItem.CategoryId = category.CategoryId;
            }
            else if (Lifelong.Silverlight.UI.UIHelper.PersonObjects.Person != null)
            {
                // AIStory copies store the current person's PersonId as their CategoryId; with no
                // person, it stays unset.
                mediaItem.CategoryId = Lifelong.Silverlight.UI.UIHelper.PersonObjects.Person.PersonId;
            }

            mediaItem.IsAdmin = Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.IsAdmin;
            

            // If the bitmap can't be saved, the record and the customer link are not saved either.
            if (!MediaHelper.SaveBitmap(mediaItem, BitMap, mediaId))
            {
                this.IsCanceled = true;
                return;
            }

            mediaItem.Save();
            
            // Only non-admin customers saving non-AIStory copies get a CustomerMediaItem row.
            if (mediaItem.MediaType != MediaItem.MediaTypes.AIStory
                && !Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.IsAdmin)
            {
                CustomerMediaItem cmi = new CustomerMediaItem();
                cmi.CustomerMediaItemId = Guid.NewGuid();
                cmi.MediaItemId = mediaItem.MediaItemId;
                cmi.CustomerId = Lifelong.Silverlight.UI.UIHelper.CurrentCustomer.CustomerId;

                cmi.Save();
            }            
        }
        #endregion

        #region Event

        private void cancelSaveButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty name is rejected, and the dialog stays open; otherwise it collapses
            // after SaveItem even when IsCanceled was set.
            if (ImageNameTextBox.Text.Length == 0)
            {
                MessageBox.Show("You must specify a name for the new image.");
                return;
            }
            else
            {
                this.SaveItem();
            }
            this.Visibility = Visibility.Collapsed;
        }
        

        #endregion
    }
}
