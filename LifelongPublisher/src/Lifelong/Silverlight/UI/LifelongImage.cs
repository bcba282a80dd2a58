using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;

namespace Lifelong.Silverlight.UI
{
    /// <summary>
    /// Shows the picture of a media item in an Image: from the local file cache when the file is
    /// there, else downloaded from the server's image page and kept in the cache. Client draw
    /// actions are applied to the loaded picture. Every instance is registered under its media item
    /// id, so a new upload of that item can replace the picture everywhere it is shown.
    /// </summary>
    public class LifelongImage
    {
        public static Dictionary<Guid, List<LifelongImage>> LifelongImages = new Dictionary<Guid, List<LifelongImage>>();

        private MediaItem _mediaItem;
        private ImageDrawActions _imageDrawActions;

        public Image CurrentImage { get; private set; }

        public LifelongImage(MediaItem MediaItem, ImageDrawActions ImageDrawActions, Image Image)
        {
            _mediaItem = MediaItem;
            _imageDrawActions = ImageDrawActions;
            CurrentImage = Image ?? new Image();

            if (!LifelongImages.ContainsKey(MediaItem.MediaItemId))
            {
                LifelongImages[MediaItem.MediaItemId] = new List<LifelongImage>();
            }
            LifelongImages[MediaItem.MediaItemId].Add(this);

            byte[] bytes = GetLocalBytes(MediaItem.GetKey());
            if (bytes != null)
            {
                SetSource(bytes);
            }
            else
            {
                WebClient client = new WebClient();
                client.DownloadDataCompleted += new DownloadDataCompletedEventHandler(client_DownloadDataCompleted);
                client.DownloadDataAsync(new Uri(UIHelper.RootUrl + string.Format("/Getimage.aspx?image={0}", MediaItem.MediaItemId)));
            }
        }

        private void client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // A failed download leaves the Image empty.
            if (e.Error != null || e.Cancelled || e.Result == null || e.Result.Length == 0)
            {
                return;
            }
            File.WriteAllBytes(MediaHelper.GetFilePath(_mediaItem.GetKey()), e.Result);
            SetSource(e.Result);
        }

        private void SetSource(byte[] bytes)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(bytes);
            bitmap.EndInit();
            bitmap.Freeze();

            CurrentImage.Source = ApplyActions(bitmap);
        }

        /// <summary>
        /// Runs the client actions in list order on a writeable copy of the picture. Server
        /// actions are not applied here.
        /// </summary>
        private ImageSource ApplyActions(BitmapSource bitmap)
        {
            if (_imageDrawActions == null || !_imageDrawActions.Exists(a => a.IsClientAction))
            {
                return bitmap;
            }
            WriteableBitmap currentImage = new WriteableBitmap(bitmap);
            foreach (ImageDrawAction action in _imageDrawActions)
            {
                if (action.IsClientAction)
                {
                    new ClientImageDrawAction(action.ActionName, action.ActionParameter).DoAction(ref currentImage);
                }
            }
            return currentImage;
        }

        /// <summary>
        /// Writes the bitmap as PNG into the local cache file of the key.
        /// </summary>
        public static void SaveLocalImage(string Key, BitmapSource Bitmap)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Bitmap));
            using (FileStream stream = File.Create(MediaHelper.GetFilePath(Key)))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// The bytes of the cached file of the key, or null when it is not cached.
        /// </summary>
        public static byte[] GetLocalBytes(string Key)
        {
            string path = MediaHelper.GetFilePath(Key);
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllBytes(path);
        }
    }
}
