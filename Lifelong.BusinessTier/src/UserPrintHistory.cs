/*
 * Keeps a log of printed pages per customer. UserPrintHistoryRecord holds one print, fills itself
 * from the attributes of one XML element and writes itself through the UserPrintHistory_Save
 * stored procedure. UserPrintHistory is the list of one customer's records. Its LoadObject turns
 * each returned element into a record, and ReadByCustomerId hands the customer id and the read
 * procedure to the base class's Fetch. Save acts on the shared IsChanged flag and clears it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// One printed page: who printed which page of which project, how many copies, and whether
    /// it was a final (credit-taking) print. CreatedDate is the time of printing.
    /// </summary>
    public class UserPrintHistoryRecord : BusinessObject
    {
        /// <summary>
        /// Starts as a fresh Guid, so a record made with the parameterless constructor already has
        /// its own id, and that id is sent to the save procedure; Read replaces it with the stored
        /// one.
        /// </summary>
        private Guid _userPrintHistoryRecordId = Guid.NewGuid();
        private Guid _customerId;
        private Guid _customerUserId;
        private Guid _pageId;
        /// <summary>
        /// The text fields start empty rather than null.
        /// </summary>
        private string _productName = string.Empty;
        private string _projectName = string.Empty;
        private string _pageTitle = string.Empty;
        private int _copies;
        private bool _nonDraftPrint;

        public UserPrintHistoryRecord() { }

        public UserPrintHistoryRecord(XElement record)
        {
            Read(record);
        }

        /// <summary>
        /// Maps the base class's Id onto UserPrintHistoryRecordId, so reading or setting either one
        /// works on the same field.
        /// </summary>
        public override Guid Id
        {
            get { return UserPrintHistoryRecordId; }
            set { UserPrintHistoryRecordId = value; }
        }

        /// <summary>
        /// Every attribute read here must be present: XElement.Attribute returns null for a missing
        /// one, and reading its Value then throws. Each value goes through the property setter, and
        /// base.Read runs only after all nine fields are set.
        /// </summary>
        public override void Read(XElement record)
        {
            UserPrintHistoryRecordId = GetValue(record.Attribute("UserPrintHistoryRecordId").Value, Guid.Empty);
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            CustomerUserId = GetValue(record.Attribute("CustomerUserId").Value, Guid.Empty);
            PageId = GetValue(record.Attribute("PageId").Value, Guid.Empty);
            ProductName = GetValue(record.Attribute("ProductName").Value, string.Empty);
            ProjectName = GetValue(record.Attribute("ProjectName").Value, string.Empty);
            PageTitle = GetValue(record.Attribute("PageTitle").Value, string.Empty);
            Copies = GetValue(record.Attribute("Copies").Value, 0);
            NonDraftPrint = GetValue(record.Attribute("NonDraftPrint").Value, false);
            base.Read(record);
        }

        public override void Save()
        {
            // An unchanged record makes no database call.
            if (IsChanged)
            {
                // The nine parameters cover every field, including the record id, and their names
                // match the procedure's parameters.
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@UserPrintHistoryRecordId", UserPrintHistoryRecordId));
                parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
                parmList.Add(ObjectParameter.GetObjectParameter("@CustomerUserId", CustomerUserId));
                parmList.Add(ObjectParameter.GetObjectParameter("@PageId", PageId));
                parmList.Add(ObjectParameter.GetObjectParameter("@ProductName", ProductName));
                parmList.Add(ObjectParameter.GetObjectParameter("@ProjectName", ProjectName));
                parmList.Add(ObjectParameter.GetObjectParameter("@PageTitle", PageTitle));
                parmList.Add(ObjectParameter.GetObjectParameter("@Copies", Copies));
                parmList.Add(ObjectParameter.GetObjectParameter("@NonDraftPrint", NonDraftPrint));

                BusinessHelper.DoWork("[UserPrintHistory_Save]", parmList, this);
                // Cleared only after DoWork returns, so if the call throws the record stays
                // changed and a later Save sends it again.
                IsChanged = false;
            }
        }

        public Guid UserPrintHistoryRecordId
        {
            get { return _userPrintHistoryRecordId; }
            // Each setter goes through SetPropertyChanged with the property's name; the same
            // pattern holds for all nine properties.
            set { SetPropertyChanged("UserPrintHistoryRecordId", ref _userPrintHistoryRecordId, ref value); }
        }

        public Guid CustomerId
        {
            get { return _customerId; }
            set { SetPropertyChanged("CustomerId", ref _customerId, ref value); }
        }

        public Guid CustomerUserId
        {
            get { return _customerUserId; }
            set { SetPropertyChanged("CustomerUserId", ref _customerUserId, ref value); }
        }

        public Guid PageId
        {
            get { return _pageId; }
            set { SetPropertyChanged("PageId", ref _pageId, ref value); }
        }

        public string ProductName
        {
            get { return _productName; }
            set { SetPropertyChanged("ProductName", ref _productName, ref value); }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set { SetPropertyChanged("ProjectName", ref _projectName, ref value); }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set { SetPropertyChanged("PageTitle", ref _pageTitle, ref value); }
        }

        /// <summary>
        /// No range check is made here, so any int, including zero or a negative one, is stored and
        /// saved.
        /// </summary>
        public int Copies
        {
            get { return _copies; }
            set { SetPropertyChanged("Copies", ref _copies, ref value); }
        }

        /// <summary>
        /// True for a final print, which takes credits; false for a draft.
        /// </summary>
        public bool NonDraftPrint
        {
            get { return _nonDraftPrint; }
            set { SetPropertyChanged("NonDraftPrint", ref _nonDraftPrint, ref value); }
        }
    }

    /// <summary>
    /// The print records of a customer.
    /// </summary>
    public class UserPrintHistory : CollectionBase<UserPrintHistoryRecord>
    {
        /// <summary>
        /// Builds each record straight from its XML element, so the element must carry every
        /// attribute that Read expects.
        /// </summary>
        public override UserPrintHistoryRecord LoadObject(XElement record)
        {
            return new UserPrintHistoryRecord(record);
        }

        public void ReadByCustomerId(Guid customerId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", customerId));

            Fetch("[UserPrintHistory_ReadByCustomerId]", parmList);
        }
    }
}
