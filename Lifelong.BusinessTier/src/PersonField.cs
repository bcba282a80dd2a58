/*
 * Describes the person fields and reads all of them through [PersonFields_ReadAll]. The class has
 * no Save, so this code only reads them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// A kind of detail kept for every person, such as BirthPlace. FieldCode is the placeholder
    /// "[FieldCode]" in a project's text; FieldName is what the screens look it up by.
    /// </summary>
    public class PersonField : BusinessObject
    {
        private Guid _personFieldId;
        private string _fieldName = string.Empty;
        private string _fieldCode = string.Empty;

        public PersonField() { }

        public PersonField(XElement record)
        {
            Read(record);
        }

        public override Guid Id
        {
            get { return PersonFieldId; }
            set { PersonFieldId = value; }
        }

        public override void Read(XElement record)
        {
            // All three attributes must be on the record; a missing one throws when Value is read.
            PersonFieldId = GetValue(record.Attribute("PersonFieldId").Value, Guid.Empty);
            FieldName = GetValue(record.Attribute("FieldName").Value, string.Empty);
            FieldCode = GetValue(record.Attribute("FieldCode").Value, string.Empty);
            base.Read(record);
        }

        public Guid PersonFieldId
        {
            get { return _personFieldId; }
            set { SetPropertyChanged("PersonFieldId", ref _personFieldId, ref value); }
        }

        public string FieldName
        {
            get { return _fieldName; }
            set { SetPropertyChanged("FieldName", ref _fieldName, ref value); }
        }

        public string FieldCode
        {
            get { return _fieldCode; }
            set { SetPropertyChanged("FieldCode", ref _fieldCode, ref value); }
        }
    }

    /// <summary>
    /// Every person field.
    /// </summary>
    public class PersonFields : CollectionBase<PersonField>
    {
        public override PersonField LoadObject(XElement record)
        {
            // Each record becomes a PersonField through the constructor that calls Read.
            return new PersonField(record);
        }

        public void ReadAll()
        {
            // Takes no parameters, so the list is the same whoever asks for it.
            Fetch("[PersonFields_ReadAll]", new List<ObjectParameter>());
        }
    }
}
