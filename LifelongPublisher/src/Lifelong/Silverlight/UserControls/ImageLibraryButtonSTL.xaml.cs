/*
 * Renders one thumbnail in an image or photo library list and handles its Select, Edit, Add,
 * Delete and Customize actions. When the control loads, it finds its list item, library and media
 * item by walking up the visual tree and reading its Tag. It then starts a thread that waits for a
 * shared static download slot. That thread loads the thumbnail through the UI dispatcher. The slot
 * is released by the download events or by the thread itself, so instances fetch images one after
 * another. The static button fields are shared by all instances and track the hovered and the last
 * clicked button.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;
using System.Threading;

#endregion

namespace Lifelong.Silverlight.UserControls
{
    public partial class ImageLibraryButtonSTL : UserControl
    {
        private bool _isDragging;

        /// <summary>
        /// Shared by all instances. It is set on mouse enter and cleared on leave only if it still
        /// points at this button. Button_Click also sets it just before closing the popup in select
        /// mode.
        /// </summary>
        public static ImageLibraryButtonSTL CurrentButton;
        /// <summary>
        /// The last clicked button. Its highlight goes back to white when a different button is
        /// clicked.
        /// </summary>
        public static ImageLibraryButtonSTL CurrentSelectedButton;

        public static LibraryPopup CurrentLibraryPopup;
        /// <summary>
        /// Taken from the group at the Tag index during Loaded, and null until then. The download
        /// thread and the Add and Delete handlers read it.
        /// </summary>
        public MediaItem MediaItem;
        public MediaItem.MediaTypes CurrentMediaType;
        /// <summary>
        /// Comes from CheckEditable on load and decides whether Button_Click opens the editor or
        /// selects the image and closes.
        /// </summary>
        private bool IsEditable;


        /// <summary>
        /// This lock and counter are static, so every instance shares one download slot.
        /// thread_count is volatile so the unlocked spin check in ThreadingImageDownload sees
        /// updates made by other threads.
        /// </summary>
        private static object lockobj = new object();
        private static volatile int thread_count = 0;

        Thread thr;


        public ImageLibraryButtonSTL()
        {
            InitializeComponent();

            // Reflection products show thumbnails on a black canvas.
            if (UIHelper.CurrentProduct != null)
            {
                if (UIHelper.CurrentProduct.IsReflectionProduct)
                {
                    ImageCanvas.Background = Brushes.Black;
                }
            }

            Loaded += ImageLibraryButtonSTL_Loaded;
            MouseEnter += ImageLibraryButtonSTL_MouseEnter;
            MouseLeave += ImageLibraryButtonSTL_MouseLeave;
            MouseMove += ImageLibraryButtonSTL_MouseMove;
        }

        /// <summary>
        /// Walks the visual tree on every access. An ImageLibrary ancestor wins over a
        /// PhotoLibrary, and the result is null when neither exists.
        /// </summary>
        public ILibrary CurrentLibrary
        {
            get
            {
                ImageLibrary _il = UIHelper.FindVisualParent<ImageLibrary>(this);
                PhotoLibrary pl = UIHelper.FindVisualParent<PhotoLibrary>(this);

                if (_il != null)
                {
                    return _il;
                }

                return pl;
            }
        }

        private void ImageLibraryButtonSTL_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void ImageLibraryButtonSTL_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clear only our own reference, so a leave event does not remove a reference another
            // button has already taken.
            if (CurrentButton == this)
            {
                CurrentButton = null;
            }
        }

        private void ImageLibraryButtonSTL_MouseEnter(object sender, MouseEventArgs e)
        {
            CurrentButton = this;
        }
        private void ImageLibraryButtonSTL_Loaded(object sender, RoutedEventArgs e)
        {
            var listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);

            // A button outside a ListBoxItem, or outside a library, keeps its XAML defaults and
            // never starts a download.
            if (listBoxItem == null)
                return;

            if (CurrentLibrary == null)
                return;

            IsEditable = CurrentLibrary.CheckEditable();
            CurrentMediaType = CurrentLibrary.GetMediaType();
            CustomizeButton.Visibility = CurrentMediaType == MediaItem.MediaTypes.Background ? Visibility.Visible : Visibility.Collapsed;

            // In the customer's own mode only Delete shows. Otherwise admins get Delete and Main,
            // non-admins get Add, and Add is always hidden for backgrounds.
            if (CurrentLibrary.CheckMyMode())
            {
                DeleteButton.Visibility = Visibility.Visible;
                MainButton.Visibility = Visibility.Collapsed;
                AddButton.Visibility = Visibility.Collapsed;

            }
            else
            {
                DeleteButton.Visibility = CurrentLibrary.CheckAdmin() ? Visibility.Visible : Visibility.Collapsed;
                MainButton.Visibility = CurrentLibrary.CheckAdmin() ? Visibility.Visible : Visibility.Collapsed;
                AddButton.Visibility = CurrentLibrary.CheckAdmin() ? Visibility.Collapsed : Visibility.Visible;

                if (CurrentMediaType == MediaItem.MediaTypes.Background)
                {
                    AddButton.Visibility = Visibility.Collapsed;
                }
            }


            // A non-editable library overrides the choices above: Delete is hidden and Main
            // becomes a "Select" button.
            if (!IsEditable)
            {
                DeleteButton.Visibility = Visibility.Collapsed;
                MainButton.Visibility = Visibility.Visible;
                MainButton.Content = "Select";
            }

            var mediaItemGroup = (listBoxItem.DataContext as MediaItemGroup);
            try
            {
                // Tag holds this button's position within its MediaItemGroup. A null or
                // non-numeric Tag throws, and the empty catch below swallows it, leaving the
                // button with its visibility settings but no image.
                int index = int.Parse(Tag.ToString());
                if (listBoxItem.Style == null)
                {
                    listBoxItem.Style =
                        Application.Current.Resources["ListBoxItemStyleTransparent"] as Style;
                }

                if (mediaItemGroup != null)
                {
                    // An index past the group end hides the button. For example, a group of 3
                    // items fills Tags 0 to 2, so a button tagged 3 collapses.
                    if (mediaItemGroup.Count > index)
                    {
                        MediaItem = mediaItemGroup[index];
                        Image.Tag = MediaItem;
                        // The click handler is attached only when there is an item to show.
                        MouseLeftButtonUp += ImageLibraryButtonSTL_MouseLeftButtonUp;

                        if (UIHelper.IsDebug)
                        {
                            // FileSize is divided by 1048576 to give megabytes. For example,
                            // 2621440 bytes shows as "2.50 MB " followed by the name.
                            this.NameTextBox.Text = ((double)mediaItemGroup[index].FileSize / 1048576).ToString("N2") + " MB " + mediaItemGroup[index].MediaName;
                        }
                        else
                        {
                            this.NameTextBox.Text = mediaItemGroup[index].MediaName;
                        }

                        if (MediaItem.IsAdded)
                        {
                            AddButton.Content = "Added";
                            AddButton.IsEnabled = false;
                        }


                        // One thread per button. It blocks until the shared slot is free, so
                        // thumbnails download in turn.
                        thr = new Thread(this.ThreadingImageDownload);

                        thr.Name = "Serial Images load " + index.ToString();

                        thr.Start();
                    }
                    else
                    {
                        Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void ThreadingImageDownload()
        {
            // Spin without the lock while another download holds the slot, then re-check under the
            // lock. Two threads can both see 0 outside the lock, but only the first to take the
            // lock increments and proceeds.
            while (true)
            {
                if (thread_count > 0)
                {
                    Thread.Sleep(100);
                    continue;
                }

                lock (lockobj)
                {
                    if (thread_count == 0)
                    {
                        thread_count++;
                        break;
                    }
                }
            }

            bool exception = false;
            BitmapImage requestedImage = null;

            // BitmapImage and the Image control belong to the UI thread. Invoke blocks, so
            // requestedImage and exception are set once it returns.
            this.Dispatcher.Invoke(new Action(() =>
                                                  {
                                                      try
                                                      {
                                                          BitmapImage imgsource = new BitmapImage(new Uri(UIHelper.RootUrl + string.Format("/Getimage.aspx?image={0}&Size=S", MediaItem.MediaItemId)));
                                                          // The thumbnail is always requested from the server
                                                          // instead of reusing a cached image.
                                                          imgsource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                                                          // Both events release the download slot, on the UI
                                                          // thread, once the transfer ends.
                                                          imgsource.DownloadFailed += new EventHandler<ExceptionEventArgs>(imgsource_DownloadFailed);
                                                          imgsource.DownloadCompleted += new EventHandler(imgsource_DownloadCompleted);
                                                          Image.Stretch = Stretch.Uniform;
                                                          Image.SetValue(System.Windows.Controls.Image.SourceProperty, imgsource);

                                                          this.Visibility = Visibility.Visible;

                                                          requestedImage = imgsource;
                                                      }
                                                      catch (Exception)
                                                      {
                                                          exception = true;
                                                      }
                                                  }), null);

            // If building the image threw, no download event will fire, so the slot is released
            // here.
            if (exception)
            {
                lock (lockobj)
                {
                    // Decrements a positive count and resets anything else to 0, so the counter
                    // never ends below zero. The same pattern appears in each release below.
                    if (thread_count == 1)
                    {
                        thread_count--;
                    }
                    else if (thread_count >= 2)
                    {
                        thread_count--;
                    }
                    else
                    {
                        thread_count = 0;
                    }
                }
                return;
            }

            bool isdownloading = false;
            int k = 0;
            // Reads IsDownloading on the UI thread. If a transfer is running, the loop ends and
            // the download events release the slot. If not, the lock block releases the slot on
            // the first pass and exits the loop.
            while (!isdownloading)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    isdownloading = requestedImage.IsDownloading;
                }), null);

                if (isdownloading)
                {
                    break;
                }

                k++;

                if (k > 0)
                {
                    lock (lockobj)
                    {

                        if (thread_count == 1)
                        {
                            thread_count--;
                            break;
                        }
                        else if (thread_count >= 2)
                        {
                            thread_count--;
                            break;
                        }
                        else
                        {
                            thread_count = 0;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised on the UI thread when the thumbnail arrives. Freeing the slot lets the next
        /// waiting thread's spin loop proceed.
        /// </summary>
        void imgsource_DownloadCompleted(object sender, EventArgs e)
        {
            lock (lockobj)
            {
                if (thread_count == 1)
                {
                    thread_count--;

                }
                else if (thread_count >= 2)
                {
                    thread_count--;
                }
                else
                {
                    thread_count = 0;
                }
            }
        }

        /// <summary>
        /// A failed download frees the slot the same way, so one bad image does not stall the rest.
        /// </summary>
        void imgsource_DownloadFailed(object sender, ExceptionEventArgs e)
        {
            lock (lockobj)
            {
                if (thread_count == 1)
                {
                    thread_count--;

                }
                else if (thread_count >= 2)
                {
                    thread_count--;
                }
                else
                {
                    thread_count = 0;
                }
            }

        }

        /// <summary>
        /// Moves the highlight: the previous selection is painted white and this button gets the
        /// light blue ARGB 255,203,230,239.
        /// </summary>
        private void ImageLibraryButtonSTL_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CurrentSelectedButton != null)
            {
                CurrentSelectedButton.LayoutRoot.Background =
                    new SolidColorBrush(Colors.White);
            }

            var listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            var imageLibrary = UIHelper.FindVisualParent<ImageLibrary>(this);
            var mi = (listBoxItem.DataContext as MediaItemGroup)[int.Parse(Tag.ToString())];

            LayoutRoot.Background = new SolidColorBrush(Color.FromArgb(255, 203, 230, 239));

            CurrentSelectedButton = this;
        }

        /// <summary>
        /// In editable libraries this opens a modal ImageEdit window for the item at the Tag index.
        /// Otherwise it records this button as CurrentButton and closes the enclosing popup.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (IsEditable)
            {
                var listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
                var imageLibrary = UIHelper.FindVisualParent<ImageLibrary>(this);
                var mediaItemGroup = (listBoxItem.DataContext as MediaItemGroup);

                MediaItem mi = null;
                mi = mediaItemGroup[int.Parse(Tag.ToString())];

                ImageEdit oImageEditWindow = new ImageEdit
                {
                    Title = "Edit Image",
                    Width = 710,
                    Height = 500,
                    CurrentMediaType = CurrentMediaType,
                    CurrentMediaItem = mi
                };

                oImageEditWindow.ShowDialog();

            }
            else
            {
                CurrentButton = this;
                CloseParent();
            }
        }

        /// <summary>
        /// Does nothing when the button is not inside a LibraryPopup.
        /// </summary>
        public void CloseParent()
        {
            LibraryPopup _lp = UIHelper.FindVisualParent<LibraryPopup>(this);

            if (_lp != null)
            {
                _lp.Close();
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation, with No as the default answer.
            MessageBoxResult _mr = MessageBox.Show("Are you sure you want to delete this image?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

            if (_mr == MessageBoxResult.Yes)
            {
                var lbi = UIHelper.FindVisualParent<ListBoxItem>(this);
                var il = UIHelper.FindVisualParent<ImageLibrary>(this);
                var mig = (lbi.DataContext as MediaItemGroup);

                // Admins and background items delete the media item itself. Anyone else only
                // deletes the customer's link, keyed by media item id and customer id.
                if (CurrentLibrary.CheckAdmin() || MediaItem.MediaType == MediaItem.MediaTypes.Background)
                {
                    mig[int.Parse(Tag.ToString())].Delete();
                }
                else
                {
                    MediaItem mi = mig[int.Parse(Tag.ToString())];
                    CustomerMediaItem CMI = new CustomerMediaItem { MediaItemId = MediaItem.MediaItemId, CustomerId = UIHelper.CurrentCustomer.CustomerId };
                    CMI.Delete();
                }

                // Search reloads the library so the deleted item leaves the list.
                if (CurrentLibrary != null)
                {
                    CurrentLibrary.Search();
                }
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves a new customer link with a fresh id, then shows the same disabled "Added"
            // state that Loaded sets for items already added.
            CustomerMediaItem cmi = new CustomerMediaItem { MediaItemId = MediaItem.MediaItemId, CustomerMediaItemId = Guid.NewGuid(), CustomerId = UIHelper.CurrentCustomer.CustomerId };
            cmi.Save();
            this.AddButton.Content = "Added";
            this.AddButton.IsEnabled = false;
        }

        private void CustomizeButton_Click(object sender, RoutedEventArgs e)
        {
            var lbi = UIHelper.FindVisualParent<ListBoxItem>(this);
            var il = UIHelper.FindVisualParent<ImageLibrary>(this);
            var mig = (lbi.DataContext as MediaItemGroup);
            MediaItem mi = null;
            mi = mig[int.Parse(Tag.ToString())];
            // Appends the item at the Tag index to the project's media items.
            UIHelper.ProjectObjects.MediaItems.Add(mi);
        }
    }
}
