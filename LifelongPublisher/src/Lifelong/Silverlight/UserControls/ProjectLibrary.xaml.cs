/*
 * Window for browsing project themes by category and starting a new project. On Loaded it rereads
 * the ProjectThemes categories, filters them in _categories_Loaded and binds them to CategoryGrid.
 * The My and Master buttons set the static MyThemeMode flag, and DoSearch puts the button's
 * category id into SelectedCategories. Search then reads the projects for the current product,
 * customer, first selected category and mode. Creating a project stores a new Project in the
 * shared UIHelper.ProjectObjects before ProjectSave is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using Telerik.Windows.Controls;

namespace Lifelong.Silverlight.UserControls
{
    public partial class ProjectLibrary : Window
    {

        /// <summary>
        /// These flags are static, so they are shared by every instance and keep their values
        /// between windows. MyThemeMode is also read on Loaded to decide whether to show the wizard
        /// prompt.
        /// </summary>
        public static bool MyThemeMode;
        public static bool ReturnToMyTheme;
        public static bool ShowSelect;
        /// <summary>
        /// Passes straight through to ProjectThemeButton, so it needs InitializeComponent to have
        /// run.
        /// </summary>
        public bool ShowLoadingAnimation
        {
            get { return ProjectThemeButton.ShowLoadingAnimation; }
            set { ProjectThemeButton.ShowLoadingAnimation = value; }
        }
        bool bShowLoadingAnimation;
        /// <summary>
        /// Narrows the window to one fixed category, hides the first grid column and shrinks the
        /// window. That category must be present in Categories, or FirstOrDefault gives null before
        /// CategoryId is read.
        /// </summary>
        public void SelectPageLayout()
        {
            SelectedCategories.Clear();
            SelectedCategories.Add(Categories.Where(c => c.CategoryId == new Guid("A322438A-524D-4CA7-9E1E-D1E1B22C9CE6")).FirstOrDefault().CategoryId);
            MainGrid.ColumnDefinitions[0].Width = new GridLength(0);
            this.Title = "Select a Project Layout";
            this.Height = 250;
            this.Width = 600;
        }
        
        Categories _categories;
        public List<Guid> SelectedCategories = new List<Guid>();
        public ProjectLibrary()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ProjectLibrary_Loaded);

            
           
        }

        void ProjectLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            NewProjectButton.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Collapsed;
            BindCategories();

            if (MyThemeMode && (UIHelper.Designer.PromptWizard))
            {
                MessageBox.Show("Select a Graphic Theme for Your Product." + Environment.NewLine + Environment.NewLine
                    + "The first step is to select a Graphic theme you would like to use for the background of your product. If you do not find the theme in your libraries you may have to add them from the Master Library." + Environment.NewLine + Environment.NewLine
                    , "Select Graphic Theme", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            Project p = new Project();

            p.ProjectId = Guid.NewGuid();

            UIHelper.ProjectObjects.Project = p;
            EditProject();
        }

        /// <summary>
        /// Opens ProjectSave modally, then closes this window whatever the dialog result.
        /// </summary>
        public void EditProject()
        {
            ProjectSave projSave = new ProjectSave();
            projSave.ShowDialog();
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds and reads the collection lazily on first use. After BindCategories runs, it
        /// returns the collection that _categories_Loaded filters.
        /// </summary>
        public Categories Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = new Categories();
                    _categories.ReadAllByType(MediaItem.MediaTypes.ProjectThemes);
                }
                return _categories;
            }
        }

        public void BindCategories()
        {
            _categories = null;
            _categories = new Categories();
            // Removing before adding leaves exactly one subscription on the new collection.
            _categories.Loaded -= new EventHandler(_categories_Loaded);
            _categories.Loaded += new EventHandler(_categories_Loaded);
            _categories.ReadAllByType(MediaItem.MediaTypes.ProjectThemes);
        }

        /// <summary>
        /// Collects every category other than Backgrounds and _Templates, and remembers
        /// Pre-Printed, before changing the collection.
        /// </summary>
        void _categories_Loaded(object sender, EventArgs e)
        {
            List<Category> toRemove = new List<Category>();
            Category prePrinted = null;
            foreach (Category cat in _categories)
            {
                if (cat.CategoryName == "Pre-Printed")
                {
                    prePrinted = cat;
                }
                if (cat.CategoryName != "Backgrounds" && cat.CategoryName != "_Templates")
                {
                    toRemove.Add(cat);
                }
            }

            // Template products keep only Backgrounds and _Templates unless a template is being
            // edited.
            if (UIHelper.CurrentProduct.ProdType == Product.ProductType.Template && !UIHelper.EditTemplate)
            {
                foreach (Category cat in toRemove)
                {
                    _categories.Remove(cat);
                }
            }
            // Pre-Printed is removed in every mode.
            _categories.Remove(prePrinted);
            // Non-admin users in the wizard do not see names starting with an underscore, for
            // example _Templates.
            if (UIHelper.Designer.PromptWizard && !UIHelper.CurrentCustomer.IsAdmin)
            {
                CategoryGrid.ItemsSource = Categories.Where(c => !c.CategoryName.StartsWith("_")).ToList();
            }
            else
            {
                CategoryGrid.ItemsSource = Categories.ToList();
            }
        }

        /// <summary>
        /// With no category selected, the list box is bound to an empty Projects that was never
        /// read. Only the first selected category is used.
        /// </summary>
        public void Search()
        {
            Projects projects = new Projects();
            if (SelectedCategories.Count > 0)
            {
                projects.ReadByProductIdAndCategoryId(UIHelper.CurrentProduct.ProductId, SelectedCategories[0], UIHelper.CurrentCustomer.CustomerId, MyThemeMode);
            }
            ProjectsListBox.ItemsSource = projects;
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            MyThemeMode = true;
            DoSearch(sender as RadButton);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MasterButton_Click(object sender, RoutedEventArgs e)
        {
            MyThemeMode = false;
            DoSearch(sender as RadButton);
        }

        private void DoSearch(RadButton button)
        {
            this.SelectedCategories.Clear();
            // The button's Tag must be a boxed Guid, or the cast throws.
            Guid categoryId = (Guid)button.Tag;
            SelectedCategories.Add(categoryId);
            Search();
        }

    }
}
