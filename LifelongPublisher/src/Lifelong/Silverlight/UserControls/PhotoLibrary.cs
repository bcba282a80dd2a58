/*
 * Lists the current person's photos and implements ILibrary, so the ImageLibraryButton tiles
 * inside it can ask for mode, editability, admin state and media type. Search creates a MediaItems
 * reader, subscribes to its Loaded event and starts ReadBySearch. When Loaded fires, the returned
 * groups become the list's rows, and each tile picks its item from its row. The control's Loaded
 * handler, skipped in the designer, sets up image drag-and-drop, records the parent window and
 * runs the first search; the add and search buttons run it again.
 */
namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.Designer;
    using Lifelong.Silverlight.UI;
public partial class PhotoLibrary : UserControl, ILibrary
    {
        public PhotoLibrary()
        {
            // My mode and editable default to true, so tiles show Delete and open the editor
            // instead of selecting.
            this.IsMyMode = true;
            this.IsEditable = true;

            this.InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Loaded += this.PhotoLibrary_Loaded;
            // Clears the shared tile choice so a value left from an earlier library is not read.
            ImageLibraryButton.CurrentButton = null;
        }

        public bool IsEditable { get; set; }
        public bool IsMyMode { get; set; }

        public void Search()
        {
            // Results arrive through the Loaded event rather than a return value, so ItemsSource
            // changes only when mediaItems_Loaded runs.
            var mediaItems = new MediaItems();
            mediaItems.Loaded += this.mediaItems_Loaded;
            mediaItems.ReadBySearch("%", UIHelper.PersonObjects.Person.PersonId, this.CurrentMediaType, Guid.Empty, false);
        }

        public bool CheckEditable()
        {
            return this.IsEditable;
        }
        public MediaItem.MediaTypes GetMediaType()
        {
            // Always Photo, whatever the CurrentMediaType field holds.
            return MediaItem.MediaTypes.Photo;
        }
        
        public bool CheckMyMode()
        {
            return this.IsMyMode;
        }
        public bool CheckAdmin()
        {
            // Admin rights come from the current customer, not from this library.
            return UIHelper.CurrentCustomer.IsAdmin;
        }
        
        public MediaItem.MediaTypes CurrentMediaType = MediaItem.MediaTypes.Photo;
        DragDropManager<Image> dragDropManager;

        private void mediaItems_Loaded(object sender, EventArgs e)
        {
            // Each MediaItemGroup becomes one ListBox row of tiles.
            this.MediaItemList.ItemsSource = (sender as MediaItems).MediaItemGroups;

        }

        private void PhotoLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            this.dragDropManager = new DragDropManager<Image>(this.MediaItemList);
            this.dragDropManager.CurrentDesignType = CanvasItem.DesignType.Image;
            // The cast gives null when the parent is not a Window.
            UIHelper.CurrentWindow = this.Parent as Window;
            this.Search();
            this.AllowDrop = true;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // The list is refreshed right after the photo selection call returns.
            MediaHelper.SelectPhotos();
            this.Search();
        }

        private void mediaItem_Loaded(object sender, EventArgs e)
        {
            this.Search();
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            this.Search();
        }

    }
}
