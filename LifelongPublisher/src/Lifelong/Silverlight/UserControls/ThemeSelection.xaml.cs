/*
 * Opens theme image libraries and navigates back to project start. Each of the four theme handlers
 * builds a fresh, fixed-size ImageLibraryWindow, marks its library editable, sets one media type
 * and the my-mode flag, then blocks in ShowDialog until the window closes. The handlers share no
 * state and read nothing back from the window. The back button replaces this whole control in the
 * main window through UIHelper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lifelong.Silverlight.UI;
using Lifelong.BusinessTier;
namespace Lifelong.Silverlight.UserControls
{
	public partial class ThemeSelection : UserControl
	{
		public ThemeSelection()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Empty, so loading runs no setup beyond InitializeComponent in the constructor.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
           
		}

        private void StationaryThemes_Click(object sender, RoutedEventArgs e)
        {
            ImageLibraryWindow win = new ImageLibraryWindow() { Width = 830, Height = 690, Title = "Stationary Themes" };
            // Editing is switched on for every user; only IsMyMode depends on the current customer
            // being an admin.
            win.ImageLibrary.IsEditable = true;
            win.ImageLibrary.CurrentMediaType = MediaItem.MediaTypes.StationaryThemeSelectionImages;
            // Admins open the library in my-mode; everyone else browses the shared items. The
            // other three theme handlers differ only in title and media type.
            win.ImageLibrary.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            // The handler returns only after the window closes, and nothing is read from it
            // afterwards.
            win.ShowDialog();
        }

        private void CandleThemes_Click(object sender, RoutedEventArgs e)
        {
            ImageLibraryWindow win = new ImageLibraryWindow() { Width = 830, Height = 690, Title = "Candle Theme" };
            win.ImageLibrary.IsEditable = true;
            win.ImageLibrary.CurrentMediaType = MediaItem.MediaTypes.CandleThemeSelectionImages;
            win.ImageLibrary.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            win.ShowDialog();
        }

        private void PortraitPanel_Click(object sender, RoutedEventArgs e)
        {
            ImageLibraryWindow win = new ImageLibraryWindow() { Width = 830, Height = 690, Title = "Portrait Panel Theme" };
            win.ImageLibrary.IsEditable = true;
            win.ImageLibrary.CurrentMediaType = MediaItem.MediaTypes.PortraitPanelSelectionImages;
            win.ImageLibrary.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            win.ShowDialog();
        }

        private void CasketPanel_Click(object sender, RoutedEventArgs e)
        {
            ImageLibraryWindow win = new ImageLibraryWindow() { Width = 830, Height = 690, Title = "Casket Panel Theme" };
            win.ImageLibrary.IsEditable = true;
            win.ImageLibrary.CurrentMediaType = MediaItem.MediaTypes.CasketPanelThemeSelectionImages;
            win.ImageLibrary.IsMyMode = UIHelper.CurrentCustomer.IsAdmin;
            win.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A new ProjectStartSelection instance is built on each click rather than reused.
            UIHelper.MainWindow.SwitchControl(new ProjectStartSelection());
        }
	}
}
