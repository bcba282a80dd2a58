/*
 * Links one customer to one media item by Guid, with every id set through the base class's
 * change-tracking setter. Read copies the three ids from attributes of an XML record, passing
 * Guid.Empty to GetValue as the default, and then hands the record to the base Read. Save sends
 * the three ids and the current user name to a save procedure, and only does so while IsChanged is
 * set. Delete picks the row by the media item and customer pair, not by the item's own id.
 */
namespace Lifelong.BusinessTier
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Xml.Linq;

    public class CustomerMediaItem : BusinessObject
    {
        private Guid _customerMediaItemId;
        private Guid _customerId;
        private Guid _mediaItemId;

        #region constructors
        public CustomerMediaItem()
        { }

        public CustomerMediaItem(XElement record)
        {
            Read(record);
        }
        #endregion

        #region properties
        public Guid CustomerMediaItemId
        {
            get { return _customerMediaItemId; }
            set
            {
                this.SetPropertyChanged("CustomerMediaItemId", ref _customerMediaItemId, ref value);
            }
        }

        public Guid CustomerId
        {
            get { return _customerId; }
            set
            {
                this.SetPropertyChanged("CustomerId", ref _customerId, ref value);
            }
        }

        public Guid MediaItemId
        {
            get { return _mediaItemId; }
            set
            {
                this.SetPropertyChanged("MediaItemId", ref _mediaItemId, ref value);
            }
        }


        /// <summary>
        /// Id is CustomerMediaItemId under another name, so setting either one changes the same
        /// field.
        /// </summary>
        public override Guid Id
        {
            get { return CustomerMediaItemId; }
            set { CustomerMediaItemId = value; }
        }


        #endregion

        #region methods

        public override void Save()
        {
            // An unchanged object makes no call at all.
            if (IsChanged == false)
                return;
            
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerMediaItemId", CustomerMediaItemId));
            parms.Add(ObjectParameter.GetObjectParameter("@MediaItemId",MediaItemId));
parms.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            parms.Add(ObjectParameter.GetObjectParameter("@ModifiedBy", BusinessHelper.CurrentUserName));
            BusinessHelper.DoWork("[CustomerMediaItems_Save]", parms, this);
            // IsChanged is cleared once DoWork returns, so a second Save without further edits
            // sends nothing.
            IsChanged = false;
        }
        /// <summary>
        /// Delete sends only MediaItemId and CustomerId, both of which must be set first, and it
        /// leaves IsChanged as it is.
        /// </summary>
        public void Delete()
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@MediaItemId", MediaItemId));
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            BusinessHelper.DoWork("[CustomerMediaItems_Delete]", parms, this);
        }
        #endregion


        public override void Read(XElement record)
        {
            // Attribute returns null for a missing attribute and reading Value from it then
            // throws, so the record must carry all three attributes.
            CustomerMediaItemId = GetValue(record.Attribute("CustomerMediaItemId").Value, Guid.Empty);
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            MediaItemId = GetValue(record.Attribute("MediaItemId").Value, Guid.Empty);
            base.Read(record);
        }
    }
}
