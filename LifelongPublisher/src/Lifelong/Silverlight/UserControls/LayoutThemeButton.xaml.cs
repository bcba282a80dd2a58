/*
 * Shows one project thumbnail in the layout library and applies it or deletes it. When the control
 * loads, it binds to the Project of its list item and requests its preview image. Select saves the
 * chosen project's text into the library's current project. It may show a busy overlay, then
 * starts a two-second one-shot timer. The timer marks the layout as set, publishes the project to
 * UIHelper.ProjectObjects and closes the library. A static flag shared by every button decides
 * whether the overlay is shown.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;

using System.Windows.Media.Animation;

#endregion

namespace Lifelong.Silverlight.UserControls
{
    public partial class LayoutThemeButton : UserControl
    {
        public static LayoutThemeButton CurrentButton;
        public static LayoutThemeButton CurrentSelectedButton;
        public Guid MediaItemId;
        public MediaItem.MediaTypes CurrentMediaType;
        /// <summary>
        /// Static, so setting ShowLoadingAnimation affects every LayoutThemeButton at once.
        /// </summary>
        private static bool bShowLoadingAnimation;
        public static bool ShowLoadingAnimation
        {
            get
            {
                return bShowLoadingAnimation;
            }
            set
            {
                bShowLoadingAnimation = value;
            }
        }

        public LayoutThemeButton()
        {
            InitializeComponent();
            this.Loaded += LayoutThemeButton_Loaded;
        }


        void LayoutThemeButton_Loaded(object sender, RoutedEventArgs e)
        {
            var listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            LoadButton.Visibility = Visibility.Visible;

            if (listBoxItem == null)
                return;

            var project = listBoxItem.DataContext as Project;
            this.DataContext = project;

            if (listBoxItem.Style == null)
            {
                listBoxItem.Style =
                    Application.Current.Resources["ListBoxItemStyleTransparent"] as Style;
            }

            ProjectTextBlock.Text = project.ProjectName;
            
            // Requests the full preview image: there is no "&Size=S" parameter, unlike the image
            // library thumbnails.
            BitmapImage imgsource = new BitmapImage(new Uri(UIHelper.RootUrl + string.Format("/Getimage.aspx?image={0}", project.ProjectId)));
            Image.Stretch = Stretch.Uniform;
            Image.SetValue(System.Windows.Controls.Image.SourceProperty, imgsource);
            this.Visibility = Visibility.Visible;

            // Only projects owned by a customer, meaning a non-empty CustomerId, get a Delete
            // button.
            if (project.CustomerId != Guid.Empty)
            {
                DeleteButton.Visibility = Visibility.Visible;
            }

        }


        /// <summary>
        /// Sets the wait cursor and optionally shows the overlay. It then calls SaveText with the
        /// chosen project's id and defers the rest to timer_Tick after two seconds.
        /// </summary>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ShowHideBusyWindow(true);
                var lbi = UIHelper.FindVisualParent<ListBoxItem>(this);
                var project = lbi.DataContext as Project;

                LayoutLibrary layoutLibrary = UIHelper.FindVisualParent<LayoutLibrary>(this);
                layoutLibrary.CurrentProject.SaveText(project.ProjectId);
            DispatcherTimer dt = new DispatcherTimer();
            dt.Interval = new TimeSpan(0, 0, 2);
            dt.Tick += new EventHandler(timer_Tick);
            dt.Start();
        }
        private void ShowHideBusyWindow(bool show)
        {
            // Nothing happens unless the static flag is set. Passing false also does nothing.
            if (!bShowLoadingAnimation)
                return;

            Window parentWindowRef = null;
            FrameworkElement parent = UIHelper.FindVisualParent<FrameworkElement>(this);
            // Climbs the visual parents until it reaches a Window, or runs out of parents.
            while (parent != null && !(parent is Window))
            {
                parent = UIHelper.FindVisualParent<FrameworkElement>(parent);
            }
            if (parent != null)
                parentWindowRef = parent as Window;
            if (parentWindowRef != null)
            {
                if (show)
                {
                    Grid grid = parentWindowRef.Content as Grid;
                    if (grid != null)
                    {
                        LoadingAnimation loader = new LoadingAnimation();
                        loader.Name = "BusyControl";
                        loader.DisplayText = "Loading Template\r\nData...";
                        loader.SetBorder();
                        loader.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        // Offsets by 44 from the window centre. For example, an 800x600 window
                        // gives a left margin of 356 and a top margin of 256.
                        loader.Margin = new Thickness(parentWindowRef.ActualWidth / 2 - 44, parentWindowRef.ActualHeight / 2 - 44, 0, 0);

                        grid.Children.Add(loader);
                    }
                    // Processes pending window messages so the overlay can paint before the caller
                    // continues.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes this run once. Any exception is caught and ignored,
            // and if it happens before the cursor reset the wait cursor stays.
            try
            {
                ((DispatcherTimer)sender).Stop();
                LayoutLibrary layoutLibrary = UIHelper.FindVisualParent<LayoutLibrary>(this);
                layoutLibrary.LayoutSet = true;
                // Project is cleared and then set to the library's current project.
                UIHelper.ProjectObjects.Project = null;
                UIHelper.ProjectObjects.Project = layoutLibrary.CurrentProject;
                Mouse.OverrideCursor = null;

                if (layoutLibrary != null)
                {
                    layoutLibrary.Close();
                }
            }
            catch { }
        }

        private void SetCurrentProduct(Guid ProductId)
        {
            // Sets the current product to the first product with a matching id, or to null if none
            // matches.
            UIHelper.CurrentProduct = BaseObjects.Default.Products
                .Where(p => p.ProductId == ProductId)
                .FirstOrDefault();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var listBoxItem = UIHelper.FindVisualParent<ListBoxItem>(this);
            var project = listBoxItem.DataContext as Project;
            // Deletes without confirmation. The project is then removed from the list's Projects
            // source so the list updates.
            project.Delete();
            ListBox _lb = UIHelper.FindVisualParent<ListBox>(this);
            if (_lb != null)
            {
                Projects _ps = (Projects)_lb.ItemsSource;
                _ps.Remove(project);

            }
        }
    }
}
