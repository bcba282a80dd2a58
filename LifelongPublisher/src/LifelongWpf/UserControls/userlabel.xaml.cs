/*
 * Shows and edits the caption of one person field. FieldName picks the PersonField from
 * UIHelper.PersonObjects, and the caption comes from the shared Default.PersonFieldCaptions list;
 * if none exists, one is created there. On Loaded the caption text goes into both textBlock and
 * textBox. Edit shows the text box, and Save writes its text back into the caption, persists it
 * and returns to the read-only view. FieldName must be set before either property is first read,
 * because a found field and caption are cached and never looked up again.
 */
using Lifelong.BusinessTier;
using static Lifelong.Silverlight.BaseObjects;
using Lifelong.Silverlight.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace LifelongWpf.UserControls
{
    /// <summary>
    /// User Control shows under pages.  Caption for person field page
    /// </summary>
    public partial class UserLabel : UserControl
    {
        /// <summary>
        /// Cached only once found; while no field matches, every read of PersonField searches the
        /// list again.
        /// </summary>
        private PersonField _personField;
        private PersonFieldCaption _personFieldCaption;
        
        /// <summary>
        /// Default constructor for custom control
        /// </summary>
        public UserLabel()
        {
            this.InitializeComponent();

            // Text is filled in on Loaded because properties such as FieldName are assigned only
            // after the constructor returns when the control is created from XAML or an
            // initializer.
            this.Loaded += new RoutedEventHandler(UserLabel_Loaded);
        }

        private void UserLabel_Loaded(object sender, RoutedEventArgs e)
        {
            // Reading this property can create and register a new caption; it is null only when no
            // PersonField matches FieldName.
            if (this.PersonFieldCaption != null)
            {
                this.textBlock.Text = this.PersonFieldCaption.PersonFieldCaptionValue;
                this.textBox.Text = this.PersonFieldCaption.PersonFieldCaptionValue; 
            }
        }

        /// <summary>
        /// Name of label
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Person Field
        /// </summary>
        public PersonField PersonField
        {
            get
            {
                if (_personField == null)
                {
                    // Exact, case-sensitive name match; if several fields share the name, the
                    // first one wins.
                    _personField = UIHelper.PersonObjects.PersonFields.FirstOrDefault(pfc => pfc.FieldName == FieldName);
                }

                return _personField;
            }
        }

        public PersonFieldCaption PersonFieldCaption
        {
            get
            {
                if (_personFieldCaption == null && PersonField != null)
                {
                    _personFieldCaption =
                        Default.PersonFieldCaptions.FirstOrDefault(pfc => pfc.PersonFieldId == PersonField.PersonFieldId);

                    // A new caption gets a fresh id, the current customer and the field name as
                    // its text. It is added to the shared list so other lookups for this field
                    // find it, but it is not persisted until Save runs.
                    if (_personFieldCaption == null)
                    {
                        _personFieldCaption = new PersonFieldCaption();
                        _personFieldCaption.PersonFieldId = PersonField.PersonFieldId;
                        _personFieldCaption.CustomerId = UIHelper.CurrentCustomer.CustomerId;
                        _personFieldCaption.PersonFieldCaptionId = Guid.NewGuid();
                        _personFieldCaption.PersonFieldCaptionValue = PersonField.FieldName;
                        Default.PersonFieldCaptions.Add(_personFieldCaption);
                    }
                }

                return _personFieldCaption;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
         
        }

        /// <summary>
        /// Set the edit link to visible
        /// </summary>
        private void SetEditActive()
        {
            this.EditLink.Visibility = Visibility.Visible;
            this.SaveLink.Visibility = Visibility.Collapsed;
            // Tying each display to one link's visibility keeps exactly one of textBlock and
            // textBox shown.
            this.textBlock.Visibility = this.EditLink.Visibility;
            this.textBox.Visibility = this.SaveLink.Visibility;
        }

        /// <summary>
        /// Set the save link visible
        /// </summary>
        private void SetSaveActive()
        {
            this.EditLink.Visibility = Visibility.Collapsed;
            this.SaveLink.Visibility = Visibility.Visible;
            this.textBlock.Visibility = this.EditLink.Visibility;
            this.textBox.Visibility = this.SaveLink.Visibility;
            this.textBox.Focus();
        }

        /// <summary>
        /// Save new caption value
        /// </summary>
        private void Save()
        {
            // With no matching PersonField there is no caption to store the text in.
            if (this.PersonFieldCaption == null)
                return;
            this.PersonFieldCaption.PersonFieldCaptionValue = this.textBox.Text;
            this.PersonFieldCaption.Save();
            this.textBlock.Text = this.textBox.Text;
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            this.SetSaveActive();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving first means textBlock already holds the new text when it becomes visible
            // again.
            this.Save();
            this.SetEditActive();
        }
    }
}
