/*
 * Start screen that sends the user on to the project, account, theme and template screens. Most
 * buttons replace the main window's content through SwitchControl. New-project first puts an empty
 * Person for the current customer into UIHelper.PersonObjects and waits for its fields to load.
 * The template editor clears the current person and sets EditTemplate before it opens the product
 * library.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lifelong.Silverlight.UI;
namespace Lifelong.Silverlight.UserControls
{
	/// <summary>
	/// The start screen after login: new, open, delete, archive and unarchive a person's project,
	/// the account, the themes and templates (admins), help and logout.
	/// </summary>
	public partial class ProjectStartSelection : UserControl
	{
		public ProjectStartSelection()
		{
			this.InitializeComponent();
            UIHelper.MainWindow.Title = "Lifelong Publisher - Select a Project";
            // The constructor needs UIHelper.MainWindow and CurrentCustomer already set, and it
            // shows the admin tools only to an admin.
            AdminPanel.Visibility = UIHelper.CurrentCustomer.IsAdmin ? Visibility.Visible : Visibility.Collapsed;
		}

		private void createNewButton_Click(object sender, RoutedEventArgs e)
		{
            UIHelper.PersonObjects.Person = new BusinessTier.Person();
            UIHelper.PersonObjects.Person.CustomerId = UIHelper.CurrentCustomer.CustomerId;
            // The person editor opens only when Fetch raises Loaded, after the fetched field
            // values are copied onto the new Person.
            UIHelper.PersonObjects.Loaded+=new EventHandler(PersonObjects_Loaded);
            UIHelper.PersonObjects.Fetch();
		}

        void PersonObjects_Loaded(object sender, EventArgs e)
        {
            UIHelper.PersonObjects.Person.PersonFieldValues = UIHelper.PersonObjects.PersonFieldValues;
            UIHelper.MainWindow.SwitchControl(new PersonEdit());
        }

		private void openProjectButton_Click(object sender, RoutedEventArgs e)
		{
            ShowPersonList(PersonList.EditType.Edit);
		}

        private void deleteProject_Click(object sender, RoutedEventArgs e)
        {
            // The prompt defaults to No, and only Yes opens the person list in delete mode.
            if (MessageBox.Show("Are you sure you want to delete this theme?", "Delete", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                ShowPersonList(PersonList.EditType.Delete);
            }
        }

        /// <summary>
        /// One PersonList serves open, delete, archive and unarchive, and the EditType set here
        /// tells it which of these it is for.
        /// </summary>
        private void ShowPersonList(PersonList.EditType PersonListType)
        {
            PersonList personList = new PersonList();
            personList.CurrentEditType = PersonListType;
            UIHelper.MainWindow.SwitchControl(personList);
        }

        private void unarchiveProject_Click(object sender, RoutedEventArgs e)
        {
            ShowPersonList(PersonList.EditType.Unarchive);
        }

        private void archiveProject_Click(object sender, RoutedEventArgs e)
        {
            ShowPersonList(PersonList.EditType.Archive);
        }

        private void ManageAccount_Click(object sender, RoutedEventArgs e)
        {
            // Passing the current customer opens the dialog in edit mode, with the login section
            // hidden.
            CreateCustomerAccount c = new CreateCustomerAccount()
            {
                Customer = UIHelper.CurrentCustomer
            };
            c.ShowDialog();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ShowHelpPage("ProjectStartSelection");
        }

        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            System.IO.File.Delete(UIHelper.UserKeyPath);
            UIHelper.MainWindow.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Any failure to start the browser process is ignored, leaving this screen unchanged.
            try
            {
                System.Diagnostics.Process.Start("iexplore.exe", "http://orders.example");
            }
            catch (Exception)
            {
            }
        }

        private void EditTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Both settings are made before ProductLibrary is created, so it is built with them in
            // place.
            UIHelper.PersonObjects.Person = null;
            UIHelper.EditTemplate = true;
            UIHelper.MainWindow.SwitchControl(new ProductLibrary());
        }

        private void Themes_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.MainWindow.SwitchControl(new ThemeSelection());
        }
	}
}
