/*
 * Binding converter that maps a field name, passed as the converter parameter, to the current
 * person's stored value. Convert looks up the field definition by name, then the first value with
 * that field's id. ConvertBack writes the bound value's text into that value, or adds a new one
 * for the current person. Both directions need a non-null parameter.
 */
using System;
using System.Windows.Data;
using System.Linq;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight.ValueConverters
{
    public class PersonFieldValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var field = UIHelper.PersonObjects.PersonFields.Where(pf => pf.FieldName == parameter.ToString()).FirstOrDefault();
            if (field != null)
            {
                // The match is on PersonFieldId only, so the first value with that id is used
                // whatever PersonId it carries.
                var fieldValue = UIHelper.PersonObjects.PersonFieldValues.Where(pfv => pfv.PersonFieldId == field.PersonFieldId).FirstOrDefault();
                if (fieldValue != null)
                {
                    return fieldValue.Value;
                }
            }
            // Null is returned when the name matches no field or the field has no stored value.
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var field = UIHelper.PersonObjects.PersonFields.Where(pf => pf.FieldName == parameter.ToString()).FirstOrDefault();
            if (field != null)
            {
                var fieldValue = UIHelper.PersonObjects.PersonFieldValues.Where(pfv => pfv.PersonFieldId == field.PersonFieldId).FirstOrDefault();
                if (fieldValue != null)
                {
                    (UIHelper.PersonObjects.PersonFieldValues.Where(pfv => pfv.PersonFieldId == field.PersonFieldId).FirstOrDefault()).Value = value.ToString();
                }
                else
                {
                    // A new value is tied to UIHelper.PersonObjects.Person, which must be set at
                    // this point.
                    fieldValue = new BusinessTier.PersonFieldValue();
                    fieldValue.PersonFieldId = field.PersonFieldId;
                    fieldValue.PersonId = UIHelper.PersonObjects.Person.PersonId;
                    fieldValue.PersonFieldValueId = Guid.NewGuid();
                    fieldValue.Value = value.ToString();
                    UIHelper.PersonObjects.PersonFieldValues.Add(fieldValue);
                }
            }
            // The whole values collection is returned, unchanged when the name matched no field.
            return UIHelper.PersonObjects.PersonFieldValues;

        }
    }
}
