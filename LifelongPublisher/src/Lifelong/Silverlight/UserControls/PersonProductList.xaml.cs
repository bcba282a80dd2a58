/*
 * Shows the products (projects) belonging to the person held in the shared UIHelper.PersonObjects
 * state, and offers buttons to edit that person, add a product, go home or open help. When the
 * control loads, Search creates a Projects collection, asks it to read by the person's id and
 * binds it to ProjectsListBox once the collection raises Loaded. Each navigation button replaces
 * the main window's content by passing a newly built control to SwitchControl, so this control
 * keeps no state once it is switched away from.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.UserControls
{
	public partial class PersonProductList : UserControl
	{

        private Projects projects;

		public PersonProductList()
		{
			// Required to initialize variables

			InitializeComponent();

            this.Loaded += new RoutedEventHandler(PersonProductList_Loaded);

            // When no person is set, the title and the ProductName text stay as they are.
            if (UI.UIHelper.PersonObjects.Person != null)
            {
                UI.UIHelper.MainWindow.Title = "Lifelong Publisher - Select a Product for " + UI.UIHelper.PersonObjects.Person.PersonName;
                // Appends to the text already in ProductName rather than replacing it.
                this.ProductName.Text += UI.UIHelper.PersonObjects.Person.PersonName;
            }
        }

        void PersonProductList_Loaded(object sender, RoutedEventArgs e)
        {
            this.Search();
        }

        /// <summary>
        ///Retrieve list of projects used in the projects list box
        /// </summary>
        public void Search()
        {
            ProjectLibrary.MyThemeMode = true;
            // A new collection is built on every call, so each Search binds fresh results.
            this.projects = new Projects();
            this.projects.ReadByPerson(UI.UIHelper.PersonObjects.Person.PersonId);
            this.projects.Loaded += new EventHandler(projects_Loaded);
        }

        private void projects_Loaded(object sender, EventArgs e)
        {
            // Removing a new delegate for the same method and target detaches the earlier one, so
            // this handler runs only once per collection.
            this.projects.Loaded -= new EventHandler(projects_Loaded);
            this.ProjectsListBox.ItemsSource = projects;

        }

        private void EditUserInfo_Click(object sender, RoutedEventArgs e)
        {
            UI.UIHelper.MainWindow.SwitchControl(new PersonEdit());
        }

        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            UI.UIHelper.MainWindow.SwitchControl(new ProductLibrary());
           
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            UI.UIHelper.MainWindow.SwitchControl(new ProjectStartSelection());
        }


        private void Help_Click(object sender, RoutedEventArgs e)
        {
            UI.UIHelper.ShowHelpPage("PersonProductList");
        }

	}
}
