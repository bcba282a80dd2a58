/*
 * Shows one project or theme as a tile inside a list box item, sets which action buttons appear
 * from theme mode and the customer's admin flag, and opens, copies, adds or deletes the project
 * bound to that item. The Project comes from the enclosing ListBoxItem's DataContext. The handlers
 * write their results into shared static state on UIHelper (current project, product and person)
 * before switching to a DesignerPage or closing the enclosing ProjectLibrary. Loading runs in a
 * fixed order: CheckSave, an optional busy animation, a wait until BaseObjects.Default is loaded,
 * and then either opening the theme or copying it. The static fields belong to the class, so
 * ShowLoadingAnimation set once applies to every tile.
 */
namespace Lifelong.Silverlight.UserControls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Forms = System.Windows.Forms;

    using Lifelong.BusinessTier;
    using Lifelong.Silverlight.UI;

    /// <summary>
    /// The project theme button.
    /// </summary>
    public partial class ProjectThemeButton
    {
        /// <summary>
        /// The current button.
        /// </summary>
        public static ProjectThemeButton CurrentButton;

        /// <summary>
        /// The current selected button.
        /// </summary>
        public static ProjectThemeButton CurrentSelectedButton;

        /// <summary>
        /// The media item id.
        /// </summary>
        public Guid MediaItemId;

        /// <summary>
        /// The current media type.
        /// </summary>
        public MediaItem.MediaTypes CurrentMediaType;

        /// <summary>
        /// The b show loading animation.
        /// </summary>
        private static bool bShowLoadingAnimation;

        /// <summary>
        /// The _edit visible.
        /// </summary>
        private bool _editVisible = true;
        
        /// <summary>
        /// Gets or sets a value indicating whether edit visible.
        /// </summary>
        public bool EditVisible
        {
            get
            {
                return this._editVisible;
            }
            
            set
            {
                // The value is read only by ProjectThemeButton_Loaded, so a change takes effect on
                // the Edit button the next time Loaded runs.
                this._editVisible = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectThemeButton"/> class. 
        /// </summary>
        public ProjectThemeButton()
        {
            this.InitializeComponent();
            // Setup is deferred to Loaded because the handler searches the visual tree for the
            // enclosing ListBoxItem, which it can only find once the tile is placed in the tree.
            this.Loaded += (this.ProjectThemeButton_Loaded);
        }

        /// <summary>
        /// Gets or sets a value indicating whether show loading animation.
        /// </summary>
        public static bool ShowLoadingAnimation
        {
            get
            {
                return bShowLoadingAnimation;
            }

            set
            {
                // The flag is static and shared by every tile. ShowHideBusyWindow does nothing
                // while it is false, and CopyProjectTheme passes it on to the LayoutLibrary
                // window.
                bShowLoadingAnimation = value;
            }
        }

        /// <summary>
        /// The project theme button_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ProjectThemeButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The item is looked up first but checked only after the button visibility is set, so
            // the buttons are configured even when the tile has no enclosing list box item.
            var item = UIHelper.FindVisualParent<ListBoxItem>(this);
            // In theme mode, Delete is shown, Add and Select are collapsed, Edit follows
            // EditVisible, and Load appears only once a person is set.
            if (ProjectLibrary.MyThemeMode)
            {
                this.DeleteButton.Visibility = Visibility.Visible;
                this.AddButton.Visibility = Visibility.Collapsed;
                // Hidden, unlike Collapsed, keeps the Edit button's layout space while it is
                // invisible.
                this.EditButton.Visibility = this.EditVisible ? Visibility.Visible : Visibility.Hidden;
                this.LoadButton.Visibility = UIHelper.PersonObjects.Person != null ? Visibility.Visible : Visibility.Collapsed;
                this.SelectButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Outside theme mode, admins get Delete, Edit and Load, and non-admins get Add. A
                // non-admin also gets Select, but only while the designer is prompting the wizard;
                // with PromptWizard false, a non-admin sees only Add.
                this.AddButton.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Collapsed : Visibility.Visible; 
                this.SelectButton.Visibility = !UIHelper.CurrentCustomer.IsAdmin && UIHelper.Designer.PromptWizard
                                                   ? Visibility.Visible
                                                   : Visibility.Collapsed;
                this.DeleteButton.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Collapsed;
                this.EditButton.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Collapsed;
                this.LoadButton.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Collapsed;                
            }

            if (item == null)
            {
                return;
            }

            Project project = item.DataContext as Project;

            // The theme's product is looked up by id in the loaded product list; if nothing
            // matches, ProductText keeps its XAML text.
            Product themeProduct = BaseObjects.Default.Products.Where(p => p.ProductId == project.ProductId).FirstOrDefault();
            if (themeProduct != null)
            {
                this.ProductText.Text = themeProduct.ProductName;
            }
            
            // Binding the project to the tile itself lets LoadButton_Click and AddButton_Click
            // read it from this.DataContext without searching for the item again.
            this.DataContext = project;

            // Only an item with no style of its own is given the shared transparent style.
            if (item.Style == null)
            {
                item.Style = (Style)Application.Current.Resources["ListBoxItemStyleTransparent"];
            }            

            // An already added theme shows the same disabled "Added" state that AddButton_Click
            // leaves after it makes a copy.
            if (project.IsAdded)
            {
                this.AddButton.IsEnabled = false;
                this.AddButton.Content = "Added";
            }            

            this.ProjectTextBlock.Text = project.ProjectName;
            // The thumbnail is requested from the server's Getimage.aspx page using only the
            // project id.
            var url = new Uri(UIHelper.RootUrl + string.Format("/Getimage.aspx?image={0}", project.ProjectId));
            var bitmap = new BitmapImage(url);
            this.Image.Stretch = Stretch.Uniform;
            this.Image.SetValue(System.Windows.Controls.Image.SourceProperty, bitmap);            
            // The tile is made visible last, after its text, buttons and image are set.
            this.Visibility = Visibility.Visible;            
        }

        /// <summary>
        /// The copy project theme.
        /// </summary>
        private void CopyProjectTheme()
        {
            // A theme (PersonId empty) is copied for the current customer and person, while a
            // project already tied to a person is opened directly in a new DesignerPage.
            var project = UIHelper.FindVisualParent<ListBoxItem>(this).DataContext as Project;
            if (project.PersonId == Guid.Empty)
            {
                // The copy keeps the category, product and name but gets a fresh ProjectId and the
                // current customer's id.
                var newProject = new Project
                {
                    ProjectId = Guid.NewGuid(),
                    CategoryId = project.CategoryId,
                    ProductId = project.ProductId,
                    ProjectName = project.ProjectName,
                    CustomerId = UIHelper.CurrentCustomer.CustomerId
                };                

                // Without a current person, the theme branch saves and opens nothing.
                if (UIHelper.PersonObjects.Person != null)
                {
                    newProject.PersonId = UIHelper.PersonObjects.Person.PersonId;                    
                    // The handler is attached before SaveCopy, so when the copy raises Loaded it
                    // becomes the current project; SaveCopy is given the source theme's id.
                    newProject.Loaded += this.project_Loaded;
                    newProject.SaveCopy(project.ProjectId);
                    SetCurrentProduct(project.ProductId);

                    // Only products that are not color styles open the modal LayoutLibrary on the
                    // new copy. ShowDialog blocks until that window closes, and its animation flag
                    // is then cleared.
                    if (!UIHelper.CurrentProduct.IsColorStyle)
                    {
                        LayoutLibrary libraryWindow = new LayoutLibrary
                                                          {
                                                              CurrentProject = newProject, 
                                                              WindowStartupLocation = WindowStartupLocation.CenterOwner, 
                                                              Owner =
                                                                  UIHelper.MainWindow, 
                                                              ShowLoadingAnimation = ShowLoadingAnimation
                                                          };
                        libraryWindow.ShowDialog();
                        libraryWindow.ShowLoadingAnimation = false;
                    }
                }
            }
            else
            {
                // The product is set before the project and before the designer page is built, so
                // the new DesignerPage starts with both in place.
                SetCurrentProduct(project.ProductId);                
                UIHelper.ProjectObjects.Project = project;                
                UIHelper.MainWindow.SwitchControl(new DesignerPage());
            }
        }

        /// <summary>
        /// The project_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void project_Loaded(object sender, System.EventArgs e)
        {
            // The "as" cast gives null when the sender is not a Project, and that null would then
            // become the current project.
            UIHelper.ProjectObjects.Project = (sender as Project);
        }

        /// <summary>
        /// The show project theme.
        /// </summary>
        private void ShowProjectTheme()
        {
            ListBoxItem item = UIHelper.FindVisualParent<ListBoxItem>(this);
            // The person is cleared, so the theme opens without any person attached.
            UIHelper.PersonObjects.Person = null;            
            UIHelper.ProjectObjects.Project = item.DataContext as Project;
        }

        /// <summary>
        /// The edit button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = UIHelper.FindVisualParent<ListBoxItem>(this);
            var projectlibrary = UIHelper.FindVisualParent<ProjectLibrary>(this);
            
            // The project becomes current before the role check, so both branches act on it.
            // Admins then edit it through the library, and other users open it and close the
            // library.
            UIHelper.ProjectObjects.Project = item.DataContext as Project;           
            
            if (UIHelper.CurrentCustomer.IsAdmin)
            {
                if (projectlibrary != null)
                {
                    projectlibrary.EditProject();
                }
            }
            else
            {
                ShowProjectTheme();                
                if (projectlibrary != null)
                {
                    projectlibrary.Close();
                }
            }
        }

        /// <summary>
        /// The check save.
        /// </summary>
        /// <returns>
        /// The System.Windows.MessageBoxResult.
        /// </returns>
        private MessageBoxResult CheckSave()
        {
            // The prompt appears only when a designer page holds a changed UIPage and a project is
            // loaded; otherwise Yes is returned so callers go on.
            if (UIHelper.Designer != null
                && UIHelper.Designer.CurrentDesignerControl != null
                && UIHelper.Designer.CurrentDesignerControl.UIPage != null
                && UIHelper.Designer.CurrentDesignerControl.UIPage.IsChanged() && UIHelper.ProjectObjects.Project != null)
            {
                var result = MessageBox.Show(
                    "Your current project has changed.  Would you like to save your changes?", 
                    "Changes", 
                    MessageBoxButton.YesNoCancel, 
                    MessageBoxImage.Question);

                // Yes saves before returning. No returns without saving, and callers stop only on
                // Cancel.
                if (result == MessageBoxResult.Yes)
                {
                    UIHelper.Designer.CurrentDesignerControl.SaveData();
                }

                return result;
            }

            return MessageBoxResult.Yes;
        }

        /// <summary>
        /// The load button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel returns before the cursor, the busy window or the library are touched.
            if (CheckSave() == MessageBoxResult.Cancel)
            {
                return;
            }

            var projectlibrary = UIHelper.FindVisualParent<ProjectLibrary>(this);
            
            Mouse.OverrideCursor = Cursors.Wait;

            ShowHideBusyWindow(true);
            // The loop polls every 500 ms and calls DoEvents so pending messages keep running. It
            // does not exit until BaseObjects.Default reports that it is loaded.
            while (!BaseObjects.Default.IsLoaded)
            {
                Forms::Application.DoEvents();
                System.Threading.Thread.Sleep(500);
            }

            if (projectlibrary != null)
            {
                // The library is hidden during the load and closed only after the project has been
                // opened or copied.
                projectlibrary.Visibility = Visibility.Hidden;
            }                        
            
            // The shared LifelongImages collection is emptied before another project is opened.
            Silverlight.UI.LifelongImage.LifelongImages.Clear();

            // Admins open the theme itself. Other users get their own copy of it, and a person's
            // project (the person's product list) is opened as it is, with its person.
            if (UIHelper.CurrentCustomer.IsAdmin && (this.DataContext as Project).PersonId == Guid.Empty)
            {
                this.ShowProjectTheme();
            }
            else
            {
                this.CopyProjectTheme();
            }                             

            if (projectlibrary != null)
            {
                projectlibrary.Close();
            }

            // The wait cursor set above is restored only here, at the end of the normal path.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The show hide busy window.
        /// </summary>
        /// <param name="show">
        /// The show.
        /// </param>
        private void ShowHideBusyWindow(bool show)
        {
            if (!bShowLoadingAnimation)
            {
                return;
            }

            Window window = null;
            var parent = UIHelper.FindVisualParent<FrameworkElement>(this);
            // The search climbs one visual ancestor at a time until it reaches a Window or runs
            // out of parents.
            while (parent != null && !(parent is Window))
            {
                parent = UIHelper.FindVisualParent<FrameworkElement>(parent);
            }

            if (parent != null)
            {
                window = parent as Window;
            }

            if (window != null)
            {
                if (show)
                {
                    // The busy control is added only when the window's root content is a Grid;
                    // otherwise only DoEvents runs.
                    Grid grid = window.Content as Grid;
                    if (grid != null)
                    {
                        var busyControl = new LoadingAnimation
                                              {
                                                  Name = "BusyControl", 
                                                  DisplayText =
                                                      "Building\r\n" + (UIHelper.CurrentProduct != null ? UIHelper.CurrentProduct.ProductName : "")
                                                      + "..."
                                              };
                        busyControl.SetBorder();

                        // The top-left corner is placed 44 px left of and above the window's
                        // centre. For an 800 by 600 window, the margin is 356, 256, 0, 0.
                        busyControl.Margin = new Thickness((window.ActualWidth / 2) - 44, (window.ActualHeight / 2) - 44, 0, 0);
                        grid.Children.Add(busyControl);
                    }

                    // DoEvents processes pending messages here so the added control can be laid
                    // out and drawn before the load continues.
                    Forms::Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// The set current product.
        /// </summary>
        /// <param name="ProductId">
        /// The product id.
        /// </param>
        private void SetCurrentProduct(Guid ProductId)
        {
            // FirstOrDefault returns null when no product has this id, which leaves
            // UIHelper.CurrentProduct null.
            UIHelper.CurrentProduct = BaseObjects.Default.Products.Where(p => p.ProductId == ProductId).FirstOrDefault();
        }

        /// <summary>
        /// The delete button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The project is deleted only on OK. Afterwards the nearest ProjectLibrary is
            // refreshed, or, when there is none, the nearest PersonProductList.
            if (MessageBox.Show("Continuing will remove this project.", "Remove Project", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                ListBoxItem item = UIHelper.FindVisualParent<ListBoxItem>(this);
                var project = item.DataContext as Project;
                project.Delete();
                var projectLibrary = UIHelper.FindVisualParent<ProjectLibrary>(item);
                if (projectLibrary != null)
                {
                    projectLibrary.Search();
                }
                else
                {
                    var productList = UIHelper.FindVisualParent<PersonProductList>(item);
                    if (productList != null)
                    {
                        productList.Search();
                    }
                }
            }
        }

        /// <summary>
        /// The add button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // A non-admin adds a theme as a customer-level copy with PersonId empty. The button is
            // then disabled, so a second click on this tile cannot make another copy.
            var project = this.DataContext as Project;
            var newProject = new Project
                                 {
                                     ProjectId = Guid.NewGuid(), 
                                     CategoryId = project.CategoryId, 
                                     ProductId = project.ProductId, 
                                     ProjectName = project.ProjectName, 
                                     CustomerId = UIHelper.CurrentCustomer.CustomerId, 
                                     PersonId = Guid.Empty, 
                                 };
            newProject.SaveCopy(project.ProjectId);
            this.AddButton.IsEnabled = false;
            this.AddButton.Content = "Added";
        }

        /// <summary>
        /// The select button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
           // Select runs exactly the same steps as Load.
           LoadButton_Click(sender, e);
        }
    }
}
