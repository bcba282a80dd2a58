/*
 * Dialog that names the shared project, picks or types its ProjectThemes category, and saves it or
 * saves a copy. The window stays disabled until Loaded fills the name and category and hides the
 * busy window. Save turns the category text into an existing or a newly saved category. It then
 * takes the copy path when CopyProjectId is set, otherwise the plain save. Both paths close the
 * dialog with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using System.Windows.Controls;


namespace Lifelong.Silverlight.UserControls
{
    public partial class ProjectSave : Window
    {
        /// <summary>
        /// When this is not Guid.Empty, Save calls SaveCopy with it instead of Save.
        /// </summary>
        public Guid CopyProjectId { get; set; }
        /// <summary>
        /// When set, Save requires a name different from the shared project's name and then makes
        /// this the shared project.
        /// </summary>
        public Project CurrentProject;
        /// <summary>
        /// Ensures ProjectObjects.Fetch runs at most once per dialog, even if Loaded fires
        /// repeatedly.
        /// </summary>
        bool _isLoaded;
        /// <summary>
        /// Cached category query. AddCategory resets it to null so the next read rebuilds it.
        /// </summary>
        IEnumerable<Category> _categories = null;

        public ProjectSave()
        {
            InitializeComponent();
            CategoryComboBox.ItemsSource = Categories;
            this.IsEnabled = false;
            this.Loaded += new RoutedEventHandler(ProjectSave_Loaded);
            // Only admins can type a new category name, which Save then creates.
            CategoryComboBox.IsEditable = UIHelper.CurrentCustomer.IsAdmin;
        }

        void ProjectSave_Loaded(object sender, RoutedEventArgs e)
        {
            // The caller sets this title before showing the dialog, to hide category selection for
            // Save As.
            if (this.Title == "Save Project As")
            {
                CategoryLabel.Visibility = Visibility.Collapsed;
                CategoryComboBox.Visibility = Visibility.Collapsed;
            }

            BindData();
        }

        void BindData()
        {
            if (UIHelper.ProjectObjects.Project != null)
            {
                this.NameTextBox.Text = UIHelper.ProjectObjects.Project.ProjectName ?? "";

            }

            // Selects the first category whose id matches the project's. With no match, nothing is
            // selected.
            foreach (Category cat in this.Categories)
            {
                if (UIHelper.ProjectObjects.Project != null && cat.CategoryId == UIHelper.ProjectObjects.Project.CategoryId)
                {
                    this.CategoryComboBox.SelectedValue = cat;
                    break;
                }

            }


            this.IsEnabled = true;
            UIHelper.HideBusyWindow();
        }

        void Save()
        {
            Category category = null;
            // Matches by name against the combo text. Typing "Holiday" with no ProjectThemes
            // category of that name makes AddCategory save one.
            var cats = from Category c in BaseObjects.Default.Categories
                       where c.CategoryName == this.CategoryComboBox.Text && c.MediaType == MediaItem.MediaTypes.ProjectThemes
                       select c;

            if (cats.Count() == 0)
            {
                category = AddCategory();
            }
            else
            {
                category = cats.First();
            }

            if (this.CurrentProject != null)
            {
                // By this point the category lookup, and any AddCategory, has already run. A
                // matching name only shows the message and saves nothing.
                if (UIHelper.ProjectObjects.Project.ProjectName == NameTextBox.Text)
                {
                    MessageBox.Show("Please enter a new name for the project.");
                    return;
                }
                UIHelper.ProjectObjects.Project = CurrentProject;
            }

            if (this.CopyProjectId != Guid.Empty)
            {
                this.SaveProjectCopy(category);
            }
            else
            {
                this.SaveProject(category);
            }

        }

        void SaveProject(Category category)
        {
            UIHelper.ProjectObjects.Project.ProjectName = this.NameTextBox.Text;
            UIHelper.ProjectObjects.Project.CategoryId = category.CategoryId;
            UIHelper.ProjectObjects.Project.ProductId = UIHelper.CurrentProduct.ProductId;
            // Saves by admins leave the project's CustomerId unchanged.
            if (!UIHelper.CurrentCustomer.IsAdmin)
            {
                UIHelper.ProjectObjects.Project.CustomerId = UIHelper.CurrentCustomer.CustomerId;
            }

            UIHelper.ProjectObjects.Project.Save();
            this.DialogResult = true;
            this.Close();

        }

        void SaveProjectCopy(Category category)
        {
            UIHelper.ProjectObjects.Project.ProjectName = this.NameTextBox.Text;
            UIHelper.ProjectObjects.Project.CategoryId = category.CategoryId;
            UIHelper.ProjectObjects.Project.ProductId = UIHelper.CurrentProduct.ProductId;
            if (!UIHelper.CurrentCustomer.IsAdmin)
            {
                UIHelper.ProjectObjects.Project.CustomerId = UIHelper.CurrentCustomer.CustomerId;
            }

            // The handler is attached before SaveCopy, so a Loaded event raised by the copy
            // triggers one Fetch of the shared objects.
            UIHelper.ProjectObjects.Project.Loaded += new EventHandler(ProjectObjects_Loaded);
            UIHelper.ProjectObjects.Project.SaveCopy(this.CopyProjectId);
            this.DialogResult = true;
            this.Close();
        }

        void ProjectObjects_Loaded(object sender, EventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                UIHelper.ProjectObjects.Fetch();
            }
        }

        Category AddCategory()
        {
            Category newCategory = new Category();
            newCategory.CategoryId = System.Guid.NewGuid();
            newCategory.MediaType = MediaItem.MediaTypes.ProjectThemes;
            newCategory.CategoryName = this.CategoryComboBox.Text;
            // Saved first, then added to the shared list so later lookups by name find it.
            newCategory.Save();
            BaseObjects.Default.Categories.Add(newCategory);
            _categories = null;
            return newCategory;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }
        /// <summary>
        /// The LINQ query is deferred, so each enumeration sees categories added to
        /// BaseObjects.Default.Categories after it was built.
        /// </summary>
        public IEnumerable<Category> Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = from Category c in BaseObjects.Default.Categories
                                  where c.MediaType == MediaItem.MediaTypes.ProjectThemes
                                  select c;
                }
                return _categories;
            }
        }
    }
}
