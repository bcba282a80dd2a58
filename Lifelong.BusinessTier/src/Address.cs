/*
 * Holds one postal address as a bindable business object. It is filled either from an XML record
 * element or by a server fetch keyed on AddressId, and written back through a save procedure.
 * Every property setter goes through SetPropertyChanged, so loading a record and editing a field
 * take the same change path. Save sends the six fields only while IsChanged is set and clears the
 * flag at once; the asynchronous call behind BusinessHelper.DoWork sets it again if that call
 * fails. Validation treats the four required fields as one unit.
 */
namespace Lifelong.BusinessTier
{
    using System;

    using System.Windows;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    public class Address : BusinessObject
    {
        /// <summary>
        /// Maps the base identity onto AddressId, so code that works through Id reads and writes
        /// the same field and raises the same change notification.
        /// </summary>
        public override System.Guid Id
        {
            get
            {
                return AddressId;
            }
            set
            {
                AddressId = value;
            }
        }

        /// <summary>
        ///Constructor to automatically load based on a record.
        /// </summary>
        /// <param name="record">XELement containing the record data.</param>
        public Address(XElement record)
        {
            this.Read(record);
        }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public Address()
        {
            
        }
        #region Properties
        private System.Guid _addressId;
        public System.Guid AddressId
        {
            get
            {
                return _addressId;
            }
            set
            {
                SetPropertyChanged("AddressId", ref this._addressId, ref value);
            }
        }
        private string _address1;
        public string Address1
        {
            get
            {
                return _address1;
            }
            set
            {
                SetPropertyChanged("Address1", ref this._address1, ref value);
            }
        }
        private string _address2;
        public string Address2
        {
            get
            {
                return _address2;
            }
            set
            {
                SetPropertyChanged("Address2", ref this._address2, ref value);
            }
        }
        private string _city;
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                SetPropertyChanged("City", ref this._city, ref value);
            }
        }
        private string _state;
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                SetPropertyChanged("State", ref this._state, ref value);
            }
        }
        private string _zipCode;
        public string ZipCode
        {
            get
            {
                return _zipCode;
            }
            set
            {
                SetPropertyChanged("ZipCode", ref this._zipCode, ref value);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Saves the object using [Addresses_Save]
        /// </summary>
        public override void Save()
        {
            // IsChanged is cleared right after DoWork queues the call, not when the call finishes.
            // If the asynchronous call then reports an error, DoWork's completion handler sets
            // IsChanged back to true, so the edits go out again on a later Save.
            if (IsChanged)
            {
                List<ObjectParameter> paramList = new List<ObjectParameter>();
                paramList.Add(ObjectParameter.GetObjectParameter("@AddressId", AddressId));
                paramList.Add(ObjectParameter.GetObjectParameter("@Address1", Address1));
                paramList.Add(ObjectParameter.GetObjectParameter("@Address2", Address2));
                paramList.Add(ObjectParameter.GetObjectParameter("@City", City));
                paramList.Add(ObjectParameter.GetObjectParameter("@State", State));
                paramList.Add(ObjectParameter.GetObjectParameter("@ZipCode", ZipCode));
                BusinessHelper.DoWork("[Addresses_Save]", paramList, this);
                IsChanged = false;
            }
        }


        /// <summary>
        /// Read In from XML.
        /// </summary>
        /// <param name="record">XML Schema.</param>
        public override void Read(XElement record)
        {
            // Each attribute must be present on the element. Attribute returns null for a missing
            // name, and reading Value on null throws, so a record lacking, say, ZipCode fails the
            // whole read.
            this.AddressId = GetValue(record.Attribute("AddressId").Value, System.Guid.Empty);
            this.Address1 = GetValue(record.Attribute("Address1").Value, String.Empty);
            this.Address2 = GetValue(record.Attribute("Address2").Value, String.Empty);
            this.City = GetValue(record.Attribute("City").Value, String.Empty);
            this.State = GetValue(record.Attribute("State").Value, String.Empty);
            this.ZipCode = GetValue(record.Attribute("ZipCode").Value, String.Empty);
            base.Read(record);
        }

        /// <summary>
        /// Reads based upon the AddressId.
        /// </summary>
        public void ReadById()
        {
            // AddressId must already be set before this call, because it is the only parameter
            // sent.
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            paramList.Add(ObjectParameter.GetObjectParameter("@AddressId", AddressId));
            Fetch("[Addresses_ReadById]", paramList, true);
        }
        #endregion
        #region Overrides
        public override String GetPropertyError(String propertyName)
        {
            // All four required fields report the same message when any one of them is empty. With
            // City blank, asking about ZipCode also returns "Full Address is required." Address2
            // is not checked and, like every other property, falls through to the base result.
            if (propertyName == "Address1" || propertyName == "City" || propertyName == "State" ||
                propertyName == "ZipCode")
            {
                if (string.IsNullOrEmpty(this.Address1) || string.IsNullOrEmpty(this.City) ||
                    string.IsNullOrEmpty(this.State) ||
                    string.IsNullOrEmpty(this.ZipCode))
                {
                    return "Full Address is required.";
                }
            }
            return base.GetPropertyError(propertyName);
        }

        #endregion
    }
}
