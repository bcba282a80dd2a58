/*
 * Keeps one customer's label for one person field, and loads a customer's labels as a list. Each
 * caption ties PersonFieldId to CustomerId. When IsChanged is set, Save writes all four values to
 * [PersonFieldCaptions_Save]. PersonFieldCaptions.ReadByCustomerId fetches the captions of one
 * customer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// A customer's own label for a person field.
    /// </summary>
    public class PersonFieldCaption : BusinessObject
    {
        /// <summary>
        /// Starts as Guid.Empty, unlike Person's key, and Save sends whatever value is here as the
        /// caption's key.
        /// </summary>
        private Guid _personFieldCaptionId;
        private Guid _personFieldId;
        private Guid _customerId;
        private string _personFieldCaptionValue = string.Empty;

        public PersonFieldCaption() { }

        public PersonFieldCaption(XElement record)
        {
            Read(record);
        }

        public override Guid Id
        {
            get { return PersonFieldCaptionId; }
            set { PersonFieldCaptionId = value; }
        }

        public override void Read(XElement record)
        {
            PersonFieldCaptionId = GetValue(record.Attribute("PersonFieldCaptionId").Value, Guid.Empty);
            PersonFieldId = GetValue(record.Attribute("PersonFieldId").Value, Guid.Empty);
            // A missing attribute throws here, because Value is read from the null that Attribute
            // returns.
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            PersonFieldCaptionValue = GetValue(record.Attribute("PersonFieldCaptionValue").Value, string.Empty);
            base.Read(record);
        }

        public override void Save()
        {
            // Nothing is sent for an unchanged caption.
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonFieldCaptionId", PersonFieldCaptionId));
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonFieldId", PersonFieldId));
                parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonFieldCaptionValue", PersonFieldCaptionValue));

                BusinessHelper.DoWork("[PersonFieldCaptions_Save]", parmList, this);
                // Cleared only once DoWork returns; if the call throws, the caption stays marked
                // changed.
                IsChanged = false;
            }
        }

        public Guid PersonFieldCaptionId
        {
            get { return _personFieldCaptionId; }
            set { SetPropertyChanged("PersonFieldCaptionId", ref _personFieldCaptionId, ref value); }
        }

        public Guid PersonFieldId
        {
            get { return _personFieldId; }
            set { SetPropertyChanged("PersonFieldId", ref _personFieldId, ref value); }
        }

        public Guid CustomerId
        {
            get { return _customerId; }
            set { SetPropertyChanged("CustomerId", ref _customerId, ref value); }
        }

        public string PersonFieldCaptionValue
        {
            get { return _personFieldCaptionValue; }
            set { SetPropertyChanged("PersonFieldCaptionValue", ref _personFieldCaptionValue, ref value); }
        }
    }

    /// <summary>
    /// A customer's captions of the person fields.
    /// </summary>
    public class PersonFieldCaptions : CollectionBase<PersonFieldCaption>
    {
        public override PersonFieldCaption LoadObject(XElement record)
        {
            return new PersonFieldCaption(record);
        }

        public void ReadByCustomerId(Guid customerId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", customerId));

            // Filters by customer only, not by field. To find one field's caption, match
            // PersonFieldId in the loaded list.
            Fetch("[PersonFieldCaptions_ReadByCustomerId]", parmList);
        }
    }
}
