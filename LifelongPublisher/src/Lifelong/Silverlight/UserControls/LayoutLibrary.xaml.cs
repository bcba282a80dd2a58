/*
 * Lets the user pick a text layout project for the current product and customer, trying one read
 * first and falling back to a second, master read when the first returns nothing. The constructor
 * starts the first read, and the shared projects_Loaded handler switches to LoadMaster when that
 * result is empty; _masterMode is set before the second read so the handler stops falling back
 * after that. The window refuses to close until LayoutSet is true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.UserControls
{
    public partial class LayoutLibrary : Window
    {
        public Lifelong.BusinessTier.Project CurrentProject
        {
            get;set;
        }

        /// <summary>
        /// Once true, projects_Loaded no longer falls back, so an empty master result does not
        /// start yet another read.
        /// </summary>
        private bool _masterMode = false;
        /// <summary>
        /// Must be true before the window may close; LayoutLibrary_Closing cancels every close
        /// while it is false.
        /// </summary>
        public bool LayoutSet { get; set; }

        private bool bShowLoadingAnimation;
        /// <summary>
        /// Both get and set pass straight through to LayoutThemeButton.ShowLoadingAnimation.
        /// </summary>
        public bool ShowLoadingAnimation
        {
            get
            {
                return LayoutThemeButton.ShowLoadingAnimation;
            }

            set
            {
                LayoutThemeButton.ShowLoadingAnimation = value;
            }
        }

        public LayoutLibrary()
        {
            InitializeComponent();
            // Search runs before the Loaded handler is hooked, so the list read starts as soon as
            // the window is built.
            Search();
            this.Loaded += new RoutedEventHandler(LayoutLibrary_Loaded);
            Closing += new System.ComponentModel.CancelEventHandler(LayoutLibrary_Closing);
            
        }

        void LayoutLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            string txt = "Select a text template to use to add the text information to your project.";
            txt += Environment.NewLine + Environment.NewLine + 
                        "The second step is to select a text template to use for your project. The text template is what is used for formatting your text information from the data you inputted for the project.";

            // The explanation appears only while the designer's wizard prompting is switched on.
            if (UIHelper.Designer.PromptWizard)
                MessageBox.Show(txt, "Select text information", MessageBoxButton.OK, MessageBoxImage.Information);
        }


        void LayoutLibrary_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!LayoutSet)
            {
                MessageBox.Show("You have not selected a text layout to use with your project.  If you have not added one to your library, select the 'Add Text Templates from Master Text Library' button to get a list of the Master Text Layouts", "Select Text Layout", MessageBoxButton.OK);
                // Cancelling keeps the window open, so the user can't leave it without choosing a
                // layout.
                e.Cancel = true;
            }
        }

        public void Search()
        {               
            Lifelong.BusinessTier.Projects projects = new Lifelong.BusinessTier.Projects();
            projects.Loaded += new EventHandler(projects_Loaded);
            // The trailing true is the only difference from the read in LoadMaster, which passes
            // false; the list is bound at once and its contents arrive when the collection raises
            // Loaded.
            projects.ReadByProductIdAndCategoryId(UIHelper.CurrentProduct.ProductId, new Guid("A322438A-524D-4CA7-9E1E-D1E1B22C9CE6"), UIHelper.CurrentCustomer.CustomerId, true);
            ProjectsListBox.ItemsSource = projects;
        }

        void projects_Loaded(object sender, EventArgs e)
        {
            if (!_masterMode)
            {
                // Example: a first read that comes back with zero projects switches the list to
                // the master read without the user clicking anything.
                if ((sender as Lifelong.BusinessTier.Projects).Count == 0)
                {
                    LoadMaster();
                }               
            }
        }

        private void LoadMaster()
        {
            // Set before the read so that the shared projects_Loaded handler skips the empty check
            // for this result and any later one.
            _masterMode = true;

            Lifelong.BusinessTier.Projects projects = new Lifelong.BusinessTier.Projects();
            projects.Loaded += new EventHandler(projects_Loaded);
            projects.ReadByProductIdAndCategoryId(UIHelper.CurrentProduct.ProductId, new Guid("A322438A-524D-4CA7-9E1E-D1E1B22C9CE6"), UIHelper.CurrentCustomer.CustomerId, false);
            ProjectsListBox.ItemsSource = projects;
        }

        private void MasterLayouts_Click(object sender, RoutedEventArgs e)
        {
            LoadMaster();
        }
    }
}
