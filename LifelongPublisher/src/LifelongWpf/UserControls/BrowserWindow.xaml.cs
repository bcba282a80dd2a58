/*
 * Shows either a web page or a plain message: callers set Url before the window loads so the
 * Loaded handler can navigate, or call SetText to hide the browser and show centred text instead.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Interop;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for BrowserWindow.xaml
    /// </summary>
    public partial class BrowserWindow : Window
    {
        public string Url;        

        public BrowserWindow()
        {
            InitializeComponent();
            Loaded += BrowserWindow_Loaded;
        }

        void BrowserWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // An unset or empty Url leaves the browser blank instead of passing it to the Uri
            // constructor.
            if (!String.IsNullOrEmpty(Url))
            {
                myBrowser.Navigate(new Uri(Url));
            }
        }

        public void SetText(string txt)
        {
            myBrowser.Visibility = System.Windows.Visibility.Hidden;
            (Content as Grid).Children.Add(new TextBlock() { Text = txt, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center});
        }
    }
}
