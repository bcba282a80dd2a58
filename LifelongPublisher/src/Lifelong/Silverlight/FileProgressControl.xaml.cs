/*
 * Uploads a bitmap to the site's FileReceiver.ashx handler while showing progress, then applies
 * the new picture in the designer. The constructor wires a FileSender to the window's dispatcher.
 * Send stores the bitmap locally, reads its bytes back and hands them to the sender.
 * ProgressChanged drives the progress bar. Completed either pushes the bitmap into every displayed
 * copy of the image and repoints the selected canvas item, or leaves the window open with the
 * error text. Cancelling only sets a flag that Completed checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight
{
    public partial class FileProgressControl : Window
    {
        private FileSender _Sender;

        public BitmapSource Bitmap { get; set; }

        public bool IsCanceled;
        /// <summary>
        /// Set when the upload has succeeded and the picture was applied.
        /// </summary>
        public bool IsSent { get; private set; }
        private byte[] _fileDetails;

        public Guid OriginalMediaItemId = Guid.Empty;

        public FileProgressControl(IImageSave ImageMetaInfo, string FileSavePath)
        {
            InitializeComponent();

            _Sender = new FileSender(this.Dispatcher);
            _Sender.Uri = new Uri(UIHelper.RootUrl + "/FileReceiver.ashx");
            _Sender.ImageMetaInfo = ImageMetaInfo;
            _Sender.FileSavePath = FileSavePath;
            _Sender.ProgressChanged += new FileSenderProgressChangedEventHandler(_Sender_ProgressChanged);
            _Sender.Completed += new FileSenderCompletedEventHandler(_Sender_Completed);

            // Unloading the window closes it, so removing it from view also ends it.
            this.Unloaded += new RoutedEventHandler(FileProgressControl_Unloaded);
        }

        private void FileProgressControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public FileProgressControl(string FileSavePath)
        {
            InitializeComponent();

            _Sender = new FileSender(this.Dispatcher);
            _Sender.Uri = new Uri(UIHelper.RootUrl + "/FileReceiver.ashx");
            _Sender.FileSavePath = FileSavePath;
            _Sender.ProgressChanged += new FileSenderProgressChangedEventHandler(_Sender_ProgressChanged);
            _Sender.Completed += new FileSenderCompletedEventHandler(_Sender_Completed);
        }

        ~FileProgressControl()
        {
            if (_Sender != null)
                _Sender.Dispose();
        }

        private byte[] FileDetails
        {
            get { return _fileDetails; }
            set { _fileDetails = value; }
        }

        /// <summary>
        /// Bitmap and the sender's ImageMetaInfo must both be set first. The image is saved locally
        /// under the meta info's key, and the stored bytes read back under that key, not the bitmap
        /// itself, are what is uploaded.
        /// </summary>
        public void Send()
        {
            LifelongImage.SaveLocalImage(_Sender.ImageMetaInfo.GetKey(), this.Bitmap);
            this.FileDetails = LifelongImage.GetLocalBytes(_Sender.ImageMetaInfo.GetKey());

            this._Sender.Send(this.FileDetails);
        }

        /// <summary>
        /// Success counts only if the user has not pressed Cancel; a cancelled upload that still
        /// finishes lands in the error branch, which shows the sender's message.
        /// </summary>
        private void _Sender_Completed(object sender, FileSenderCompletedEventArgs e)
        {
            if (e.Status == FileSender.SendStatus.Success && !IsCanceled)
            {
                IsSent = true;
                // Every on-screen image registered under the uploaded id gets the new bitmap, so
                // all views update without reloading.
                if (LifelongImage.LifelongImages.ContainsKey(_Sender.ImageMetaInfo.GetId()))
                {
                    foreach (var lifelongImage in LifelongImage.LifelongImages[_Sender.ImageMetaInfo.GetId()])
                    {
                        lifelongImage.CurrentImage.Source = this.Bitmap;
                    }
                }

                // The first selected item is moved to the uploaded media id only if it still shows
                // the media this dialog replaced; if the selection changed meanwhile, it is left
                // alone.
                if (Designer.DesignerCanvas.CurrentSelection.Count > 0 && Designer.DesignerCanvas.CurrentSelection[0].MediaItemId == OriginalMediaItemId)
                {
                    Designer.DesignerCanvas.CurrentSelection[0].MediaItemId = _Sender.ImageMetaInfo.GetId();
                    Designer.DesignerCanvas.CurrentSelection[0].LoadMedia();
                }

                Close();
            }
            else
            {
                uxText.Text = e.Message;
                // Relabelling the button makes the click handler stop flagging a cancel once the
                // upload has ended.
                CloseButton.Content = "Close";
            }
        }

        private void _Sender_ProgressChanged(object sender, FileSenderProgressChangedEventArgs e)
        {
            uxProgress.Maximum = e.TotalSteps;
            uxProgress.Value = e.CurrentStep;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden rather than closed either way. The upload itself is not
            // stopped, so Completed still runs later and sees IsCanceled.
            if (CloseButton.Content.ToString() == "Cancel")
                IsCanceled = true;
            this.Visibility = Visibility.Collapsed;
        }
    }
}
