/*
 * Shows the text of one media item in a rich text box. When the window loads, it starts
 * downloading the item's file from the server and puts the downloaded text into the box once the
 * download finishes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for TextView.xaml
    /// </summary>
    public partial class TextView : Window
    {
        /// <summary>
        /// Must be set before the window loads, because BindData reads its MediaItemId.
        /// </summary>
        public MediaItem MediaItem { get; set; }

        public TextView()
        {
            InitializeComponent();
        }

        private void BindData()
        {
           
            System.Net.WebClient webClient = new System.Net.WebClient();
            webClient.OpenReadCompleted += new System.Net.OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            // A new Guid is added to each request so that every URL is different and a cache
            // cannot return an earlier copy of the file.
            var url = new Uri(UIHelper.RootUrl + string.Format("/GetFile.aspx?file={0}&Refresh={1}", MediaItem.MediaItemId, Guid.NewGuid()));

            webClient.OpenReadAsync(url);

            
        }

        void webClient_OpenReadCompleted(object sender, System.Net.OpenReadCompletedEventArgs e)
        {
            // If the download fails or is cancelled, the box is left as it was.
            if (e.Error == null && !e.Cancelled)
            {
                StreamReader reader = new StreamReader(e.Result);
                string xml = reader.ReadToEnd();
              
                this.richTB.DocumentBody = xml;
                reader.Close();
                reader.Dispose();
            }

        }
        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BindData();
        }

       

       
    }
}
