/*
 * Edits the one person held in the shared UIHelper.PersonObjects state. Outside the designer, the
 * constructor binds that person as the DataContext and puts the person's name in the main window
 * title. Extra details are stored as PersonFieldValue rows, found by field name through
 * PersonFields; SetValue updates or creates such a row and then tells bindings to refresh.
 * ImportFile reads a text file line by line, in a fixed order, into the person and those fields.
 * Button_Click saves only when the name is non-empty and then shows the product list, and
 * Home_Click runs it before going to the start selection.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lifelong.Silverlight.UserControls;
using Lifelong.Silverlight.UI;
using Lifelong.BusinessTier;
using System.Linq;
using Microsoft.Win32;
using System.IO;


namespace Lifelong.Silverlight.UserControls
{
    public partial class PersonEdit : UserControl
    {
        public PersonEdit()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The binding is set only at run time, so the designer never reads the shared
                // person object.
                DataContext = UIHelper.PersonObjects.Person;
            }

            // This check sits outside the design-mode test, so the title is set whenever a person
            // is loaded, and skipped when none is.
            if (UIHelper.PersonObjects.Person != null)
            {
                UIHelper.MainWindow.Title = "Lifelong Publisher - Edit " + UIHelper.PersonObjects.Person.PersonName;
            }
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        private void user_Loaded(object sender, System.EventArgs e)
        {


        }

        /// <summary>
        /// FieldName must match a PersonField name exactly, with case, and the first match wins. An
        /// unknown name stores nothing, but the change notification below is still raised.
        /// </summary>
        public void SetValue(string FieldName, string FieldValue)
        {

            // A null value becomes an empty string. When ImportFile runs past the end of the file,
            // ReadLine returns null, so the field is cleared to "" rather than left unchanged.
            FieldValue = FieldValue ?? "";
            PersonField personField = UIHelper.PersonObjects.PersonFields.Where(pf => pf.FieldName == FieldName.ToString()).FirstOrDefault();

            if (!object.ReferenceEquals(personField, null))
            {
                // The match is on PersonFieldId alone, and new rows get the current PersonId. The
                // collection is therefore treated as the current person's values, and the first
                // match is overwritten.
                PersonFieldValue personFieldValue = UIHelper.PersonObjects.PersonFieldValues.Where(pfv => pfv.PersonFieldId == personField.PersonFieldId).FirstOrDefault();
                if (!object.ReferenceEquals(personFieldValue, null))
                {
                    personFieldValue.Value = FieldValue;
                }
                else
                {
                    // A new row gets a fresh Guid and joins the shared collection, so the later
                    // PersonFieldValues.Save in Button_Click includes it.
                    personFieldValue = new PersonFieldValue();
                    personFieldValue.PersonFieldId = personField.PersonFieldId;
                    personFieldValue.PersonId = UIHelper.PersonObjects.Person.PersonId;
                    personFieldValue.PersonFieldValueId = Guid.NewGuid();
                    personFieldValue.Value = FieldValue;
                    UIHelper.PersonObjects.PersonFieldValues.Add(personFieldValue);
                }
            }


            // This is raised on the person under the property name "PersonFieldValues", so
            // bindings on that property read the values again. It happens even when no field
            // matched.
            UIHelper.PersonObjects.Person.FirePropertyChanged("PersonFieldValues");
        }
        

        public void ImportFile()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = "Select a file to import a project";
            dialog.Filter = "Text Document|*.txt;";


            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool here. Only an explicit true reads the file;
            // cancelling, or a null result, does nothing.
            if (result == true)
            {
                var fs = System.IO.File.OpenText(dialog.FileName);
                try 
                {

                    // The first line is read and discarded so that the name comes from the second
                    // line.
                    fs.ReadLine();
                    // The name and the two dates are assigned directly, not through SetValue. At
                    // the end of the file they receive null instead of "".
                    UIHelper.PersonObjects.Person.PersonName = fs.ReadLine();
                    SetValue("AgeYears", fs.ReadLine());
                    SetValue("AgeMonths", fs.ReadLine());
                    SetValue("AgeDays", fs.ReadLine());
                    // BirthDate and DeathDate are plain string properties on the person, not
                    // PersonFieldValue rows.
                    UIHelper.PersonObjects.Person.BirthDate = fs.ReadLine();
                    SetValue("BirthPlace", fs.ReadLine());
                    UIHelper.PersonObjects.Person.DeathDate = fs.ReadLine();                    
                    SetValue("DeathPlace", fs.ReadLine()); 
                    SetValue("ServicesPlace", fs.ReadLine());
                    SetValue("ServicesPlaceLocation", fs.ReadLine());
                    SetValue("ServicesDate", fs.ReadLine());
                    SetValue("ServicesTime", fs.ReadLine());
                    SetValue("Officiating1", fs.ReadLine());
                    SetValue("Officiating2", fs.ReadLine());
                    SetValue("Officiating3", fs.ReadLine());
                    SetValue("FinalRestingPlace", fs.ReadLine());
                    SetValue("FinalRestingPlaceLocation", fs.ReadLine());
                    SetValue("FinalRestingPlaceSection", fs.ReadLine());
                    SetValue("FinalRestingPlaceGrave", fs.ReadLine());
                    SetValue("FinalRestingPlaceBlock", fs.ReadLine());
                    SetValue("FinalRestingPlacePlaceLot", fs.ReadLine());
                    SetValue("FinalRestingPlaceCity", fs.ReadLine());
                    SetValue("FinalRestingPlaceCounty", fs.ReadLine());
                    SetValue("FinalRestingPlaceState", fs.ReadLine());
                    SetValue("Pallbearer1", fs.ReadLine());
                    SetValue("Pallbearer2", fs.ReadLine());
                    SetValue("Pallbearer3", fs.ReadLine());
                    SetValue("Pallbearer4", fs.ReadLine());
                    SetValue("Pallbearer5", fs.ReadLine());
                    SetValue("Pallbearer6", fs.ReadLine());
                    SetValue("Pallbearer7", fs.ReadLine());
                    SetValue("Pallbearer8", fs.ReadLine());
                    SetValue("HonoraryBearer1", fs.ReadLine());
                    SetValue("HonoraryBearer2", fs.ReadLine());
                    SetValue("HonoraryBearer3", fs.ReadLine());
                    SetValue("HonoraryBearer4", fs.ReadLine());
                    SetValue("HonoraryBearer5", fs.ReadLine());
                    SetValue("HonoraryBearer6", fs.ReadLine());
                    SetValue("Soloist", fs.ReadLine());
                    SetValue("Pianist", fs.ReadLine());
                    SetValue("MusicSelection1", fs.ReadLine());
                    SetValue("MusicSelection2", fs.ReadLine());
                    SetValue("MusicSelection3", fs.ReadLine());
                    SetValue("MusicSelection4", fs.ReadLine());
                    SetValue("MusicSelection5", fs.ReadLine());
                    SetValue("MusicSelection6", fs.ReadLine());
                    SetValue("Father", fs.ReadLine());
                    SetValue("FatherBirthPlace", fs.ReadLine());
                    SetValue("FatherBirthDate", fs.ReadLine());
                    SetValue("FatherDeathDate", fs.ReadLine());
                    SetValue("Mother", fs.ReadLine());
                    SetValue("MotherBirthPlace", fs.ReadLine());
                    SetValue("MotherBirthDate", fs.ReadLine());
                    SetValue("MotherDeathDate", fs.ReadLine());
                    SetValue("SpouseName", fs.ReadLine());
                    SetValue("OtherFamilyMembers", fs.ReadLine());
                    SetValue("Custom1", fs.ReadLine());
                    SetValue("Custom2", fs.ReadLine());
                    SetValue("Custom3", fs.ReadLine());
                    SetValue("Custom4", fs.ReadLine());
                    SetValue("Custom5", fs.ReadLine());
                    SetValue("Custom6", fs.ReadLine());
                    SetValue("Custom7", fs.ReadLine());
                    SetValue("Custom8", fs.ReadLine());
                    SetValue("Custom9", fs.ReadLine());
                    SetValue("Custom10", fs.ReadLine());
                    SetValue("Custom11", fs.ReadLine());
                    SetValue("Custom12", fs.ReadLine());
                    SetValue("Custom13", fs.ReadLine());
                    SetValue("Custom14", fs.ReadLine());
                    SetValue("Custom15", fs.ReadLine());
                    // If the file is shorter than this list, each remaining ReadLine returns null.
                    // Those fields are then set to "", which overwrites what they held before.
                    SetValue("Custom16", fs.ReadLine());                    
                }
                catch
                {
                }
                finally
                {
                    // The reader is disposed whether the read finished or an exception was
                    // swallowed by the catch. Values assigned before such an exception stay in
                    // place.
                    if (fs != null)
                    {
                        fs.Dispose();
                        fs = null;
                    }
                }
            }
        }

        /// <summary>
        /// The name is the only required value. The person is saved first, then the field values,
        /// and only then does the window switch to the product list.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(UIHelper.PersonObjects.Person.PersonName))
            {
                UIHelper.PersonObjects.Person.Save();
                UIHelper.PersonObjects.PersonFieldValues.Save();
                UIHelper.MainWindow.SwitchControl(new PersonProductList());
            }
            else
            {
                MessageBox.Show("Person Name is required.");
            }
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            // Saving runs first. If the name is empty, the message shows, nothing is saved and
            // this screen stays with its edits. If the save succeeds, the product list is shown
            // briefly and then replaced.
            Button_Click(null, null);
            // This repeats the test Button_Click used, so the start selection appears only when
            // the save above went through.
            if (!string.IsNullOrEmpty(UIHelper.PersonObjects.Person.PersonName))
            {
                UIHelper.MainWindow.SwitchControl(new ProjectStartSelection()); 
            }
            return;
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // "PersonEdit" is the key passed to the shared help lookup for this screen.
            UIHelper.ShowHelpPage("PersonEdit");
        }

        private void ImportFile_Click(object sender, RoutedEventArgs e)
        {
            ImportFile();
        }
    }
}
