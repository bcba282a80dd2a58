/*
 * Stores what one person has for one person field, and loads a person's values as a list.
 * PersonFieldValues.ReadByPerson fetches the values, and GetValue finds the text for a given
 * field. The list's Save calls each item's Save, which writes to [PersonFieldValues_Save] only the
 * items whose IsChanged is set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// One person's value of one person field.
    /// </summary>
    public class PersonFieldValue : BusinessObject
    {
        private Guid _personFieldValueId;
        private Guid _personFieldId;
        private Guid _personId;
        private string _value = string.Empty;

        public PersonFieldValue() { }

        public PersonFieldValue(XElement record)
        {
            Read(record);
        }

        public override Guid Id
        {
            get { return PersonFieldValueId; }
            set { PersonFieldValueId = value; }
        }

        public override void Read(XElement record)
        {
            PersonFieldValueId = GetValue(record.Attribute("PersonFieldValueId").Value, Guid.Empty);
            PersonFieldId = GetValue(record.Attribute("PersonFieldId").Value, Guid.Empty);
            // PersonId and PersonFieldId together say whose value of which field this is.
            PersonId = GetValue(record.Attribute("PersonId").Value, Guid.Empty);
            Value = GetValue(record.Attribute("Value").Value, string.Empty);
            // Every attribute must be present, because reading Value from the null that Attribute
            // returns for a missing one throws.
            base.Read(record);
        }

        public override void Save()
        {
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonFieldValueId", PersonFieldValueId));
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonFieldId", PersonFieldId));
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonId", PersonId));
                parmList.Add(ObjectParameter.GetObjectParameter("@Value", Value));

                BusinessHelper.DoWork("[PersonFieldValues_Save]", parmList, this);
                // Reset only after DoWork returns, so a failed call leaves the value marked
                // changed.
                IsChanged = false;
            }
        }

        public Guid PersonFieldValueId
        {
            get { return _personFieldValueId; }
            set { SetPropertyChanged("PersonFieldValueId", ref _personFieldValueId, ref value); }
        }

        public Guid PersonFieldId
        {
            get { return _personFieldId; }
            set { SetPropertyChanged("PersonFieldId", ref _personFieldId, ref value); }
        }

        public Guid PersonId
        {
            get { return _personId; }
            set { SetPropertyChanged("PersonId", ref _personId, ref value); }
        }

        public string Value
        {
            get { return _value; }
            set { SetPropertyChanged("Value", ref _value, ref value); }
        }
    }

    /// <summary>
    /// The field values of one person.
    /// </summary>
    public class PersonFieldValues : CollectionBase<PersonFieldValue>
    {
        public override PersonFieldValue LoadObject(XElement record)
        {
            return new PersonFieldValue(record);
        }

        public void ReadByPerson(Guid personId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@PersonId", personId));

            Fetch("[PersonFieldValues_ReadByPerson]", parmList);
        }

        /// <summary>
        /// Saves every value that changed or is new.
        /// </summary>
        public void Save()
        {
            // Items are saved one at a time in list order. Each item skips itself when unchanged,
            // so an unedited list sends nothing.
            foreach (PersonFieldValue personFieldValue in this)
            {
                personFieldValue.Save();
            }
        }

        /// <summary>
        /// The person's value of the field, or an empty string when there is none.
        /// </summary>
        public string GetValue(PersonField field)
        {
            // A linear scan in which the first value whose PersonFieldId matches wins, so a
            // duplicate later in the list is never returned. With values for fields A and B,
            // asking for A returns A's text, and asking for C falls through to the empty-string
            // return.
            foreach (PersonFieldValue personFieldValue in this)
            {
                // A null field throws here, unless the list is empty and the loop never runs.
                if (personFieldValue.PersonFieldId == field.PersonFieldId)
                {
                    return personFieldValue.Value;
                }
            }

            return string.Empty;
        }
    }
}
