/*
 * Shows the current customer's color-style media items in a list box, filling it once the control
 * has loaded and again after the add dialog closes. Adding opens a modal color picker on a fresh
 * item whose category id is set to the customer id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using LifelongWpf.Dialogs;
using Telerik.Windows.Controls;

namespace LifelongWpf.UserControls
{
  public partial class ColorThemeLibrary 
  {
      public ColorThemeLibrary()
    {
        InitializeComponent();
        Loaded += ColorThemeLibrary_Loaded; 
    }

    void ColorThemeLibrary_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      Search();
    }
   
    public bool IsMyMode { get; set; }

    /// <summary>
    /// IsMyMode is read here, so it must be set before Loaded fires to affect the first fill.
    /// </summary>
    public void Search()
    {
      MediaItems mediaItems = new MediaItems();
      Guid customerId = UIHelper.CurrentCustomer.CustomerId;
      mediaItems.ReadBySearch("%", Guid.Empty, MediaItem.MediaTypes.ColorStyle, UIHelper.CurrentCustomer.CustomerId, IsMyMode);
      LibraryListBox.ItemsSource   = mediaItems;
    }

    private void Home_Click(object sender, RoutedEventArgs e)
    {

    }

    private void AddButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        ColorPickerDialog d = new ColorPickerDialog();
        d.CurrentMediaItem = new MediaItem();
      d.CurrentMediaItem.MediaItemId = Guid.NewGuid(); 
      d.CurrentMediaItem.CategoryId = UIHelper.CurrentCustomer.CustomerId;
      d.Owner  = this;
      d.ShowDialog();
      // ShowDialog blocks until the dialog closes, so the list is reloaded afterwards to pick up
      // anything it saved.
      Search();
    }

  }
}
