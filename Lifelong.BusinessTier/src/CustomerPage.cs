/*
 * Holds one page entry for a customer: its page id, its own id, the customer id, a title and a
 * sort order, each set through the base change-tracking setter. Read copies these values from
 * attributes of an XML record, passing Guid.Empty, an empty string or 0 to GetValue as the
 * defaults, and then passes the record to the base Read. Save sends all five values to a save
 * procedure only while IsChanged is set, and clears the flag after the call.
 */
namespace Lifelong.BusinessTier
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Xml.Linq;

    public class CustomerPage : BusinessObject
    {
        private Guid _customerPageId;
        private Guid _pageId;
        private int _sortOrder;
        private string _pageTitle;
        private Guid _customerId;

        #region constructors

        public CustomerPage()
        { }

        public CustomerPage(XElement record)
        {
            Read(record);
        }
        #endregion

        #region properties
        /// <summary>
        /// Id and CustomerPageId share one field.
        /// </summary>
        public override Guid Id
        {
            get { return CustomerPageId; }
            set { CustomerPageId = value; }
        }

        #endregion
        public override void Read(XElement record)
        {
            // The record must carry all five attributes, because Attribute returns null for a
            // missing one and reading its Value then throws.
            PageId = GetValue(record.Attribute("PageId").Value, Guid.Empty);
            CustomerPageId = GetValue(record.Attribute("CustomerPageId").Value, Guid.Empty);
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            PageTitle = GetValue(record.Attribute("PageTitle").Value, string.Empty);
            SortOrder = GetValue(record.Attribute("SortOrder").Value, 0);
            base.Read(record);
        }
        public override void Save()
        {
            // When no change is pending, Save makes no call and leaves the flag as it is.
            if (IsChanged)
            {
                List<ObjectParameter> parms = new List<ObjectParameter>();
                parms.Add(ObjectParameter.GetObjectParameter("@PageId", PageId));
                parms.Add(ObjectParameter.GetObjectParameter("@CustomerPageId", CustomerPageId));
                parms.Add(ObjectParameter.GetObjectParameter("@SortOrder", SortOrder));
                parms.Add(ObjectParameter.GetObjectParameter("@PageTitle", PageTitle));

                parms.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));

                // IsChanged is cleared only after DoWork returns, so edits made before this point
                // are treated as saved.
                BusinessHelper.DoWork("[CustomerPages_Save]", parms, this);
                IsChanged = false;
            }
        }

        #region properties
        public Guid PageId
        {
            get { return _pageId; }
            set
            {
                this.SetPropertyChanged("PageId", ref _pageId, ref value);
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

        public Guid CustomerPageId
        {
            get { return _customerPageId; }
            set
            {
                this.SetPropertyChanged("CustomerPageId", ref _customerPageId, ref value);
            }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set
            {
                this.SetPropertyChanged("SortOrder", ref _sortOrder, ref value);
            }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                this.SetPropertyChanged("PageTitle", ref _pageTitle, ref value);
            }
        }

        #endregion
    }
}
