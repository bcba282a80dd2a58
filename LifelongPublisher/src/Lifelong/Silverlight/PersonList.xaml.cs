/*
 * Shows the current customer's people in a grid and lets the user act on one of them in the mode
 * set by CurrentEditType. When the control loads, it creates a Persons collection and starts a
 * read by the customer's id, and the grid is bound when that collection raises Loaded. BindData
 * shows only the action column for the mode and filters the people to match. Delete, archive and
 * unarchive change a flag on the row's Person, save it and rebind; Edit hands the person to the
 * shared UIHelper.PersonObjects and switches screens once its fetch has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight
{
    /// <summary>
    /// Summary description for PersonList.
    /// </summary>
    public partial class PersonList : UserControl
    {
        /// <summary>
        /// Every BindData call reads this, so it must be set before the people finish loading; a
        /// later change shows only at the next rebind.
        /// </summary>
        public EditType CurrentEditType {get;set;}

        private Persons _persons;

        public PersonList()
		{
			// Required to initialize variables
			InitializeComponent();
            UIHelper.MainWindow.Title = "Lifelong Publisher - Select a Project";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            _persons = new Persons();
            _persons.ReadByCustomer(UIHelper.CurrentCustomer.CustomerId);
            _persons.Loaded += new EventHandler(persons_Loaded);
            
        }

        private void persons_Loaded(object sender, EventArgs e)
        {
            BindData();
        }

        private void BindData()
        {
            
            // Columns 0 to 3 follow the EditType order, and each test compares with a different
            // member, so exactly one action column is visible.
            this.PersonsGrid.Columns[0].IsVisible = CurrentEditType == EditType.Edit;
            this.PersonsGrid.Columns[1].IsVisible = CurrentEditType == EditType.Delete;
            this.PersonsGrid.Columns[2].IsVisible = CurrentEditType == EditType.Archive;
            this.PersonsGrid.Columns[3].IsVisible = CurrentEditType == EditType.Unarchive;
            IEnumerable<Person> persons = null;
            // Example: in Archive mode a person with Active true and Archived false is listed; in
            // Unarchive mode only people with both flags true are. Inactive people are never
            // listed.
            if (CurrentEditType == EditType.Archive || CurrentEditType == EditType.Delete || CurrentEditType == EditType.Edit)
		    {
                persons = _persons.Where(p => p.Active && !p.Archived);

            }
            else
            {
                persons = _persons.Where(p => p.Active && p.Archived);
            }
		   
            // ToList takes the filtered rows as they are now; the grid sees later flag changes
            // only when BindData runs again.
            this.PersonsGrid.ItemsSource = persons.ToList();

        }

        private void PersonsGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The button sits in a grid row, so its DataContext is that row's Person.
            Person currentPerson = (sender as Button).DataContext as Person;
            UIHelper.PersonObjects.Person = currentPerson;
            // Switching screens waits for the fetch to raise Loaded; see PersonObjects_Loaded.
            UIHelper.PersonObjects.Fetch();
            UIHelper.PersonObjects.Loaded +=new EventHandler(PersonObjects_Loaded);;
 
      
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show("Are you sure you want to delete this item?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Person currentPerson = (sender as Button).DataContext as Person;

                // Deletion only clears Active, and the row's object is the same one held in
                // _persons, so the rebind drops it from every mode's list.
                currentPerson.Active = false;
                currentPerson.Save();
                BindData();
            }
        }

        private void Archive_Click(object sender, RoutedEventArgs e)
        {
            Person currentPerson = (sender as Button).DataContext as Person;
            // Setting Archived drops the person from the Edit, Delete and Archive lists at the
            // rebind.
            currentPerson.Archived = true;
            currentPerson.Save();

            BindData();
        }

        private void Unarchive_Click(object sender, RoutedEventArgs e)
        {
            Person currentPerson = (sender as Button).DataContext as Person;
            currentPerson.Archived = false;
            currentPerson.Save();

            BindData();
        }

        private void PersonObjects_Loaded(object sender, EventArgs e)
        {
            // Unsubscribing keeps later fetches from switching screens again; a new delegate for
            // the same method and target compares equal, so the earlier one is removed.
            UIHelper.PersonObjects.Loaded -= new EventHandler(PersonObjects_Loaded);
            UIHelper.MainWindow.SwitchControl(new Silverlight.UserControls.PersonProductList());
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.MainWindow.SwitchControl(new UserControls.ProjectStartSelection());
        }




        public enum EditType
        {
            Edit,
            Delete,
            Archive,
            Unarchive
        }
        public class PersonsController:Persons
        {
            public string CurrentOperation { get; set; }

            public PersonsController()
            {
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ShowHelpPage("PersonList");
        }
    
    }


    

}
