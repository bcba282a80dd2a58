/*
 * Holds one customer account read from an XML record and writes it back through stored procedures
 * run by BusinessHelper. Read fills every property from attributes of the same names. Save sends
 * only the editable profile fields, and only when IsChanged is set. Delete, ReadById and the two
 * credit calls each send CustomerId as their only key, so it must be set before any of them. The
 * credit calls go through FetchCredits and FetchReduceCredits, which put the server's balance into
 * Credits.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// A customer account: its name and contact, its text-shadow preset, its subscription period
    /// and its print credits. CurrentDate is the server's date, read with the customer, so the
    /// local clock has no say in the subscription check.
    /// </summary>
    public class Customer : BusinessObject
    {
        /// <summary>
        /// Also what Id returns and sets, so the base class and these procedures share one key.
        /// </summary>
        private Guid _customerId;
        private bool _isAdmin;
        private double _credits;
        private DateTime? _endDate;
        private DateTime? _currentDate;
        /// <summary>
        /// The string.Empty defaults keep the string getters from returning null before Read runs.
        /// </summary>
        private string _funeralHomeName = string.Empty;
        private string _contactEmail = string.Empty;
        private string _shadowSetting = string.Empty;

        public Customer() { }

        public Customer(XElement record)
        {
            // Read is virtual and runs here after the field initializers, so the record's values
            // replace the defaults.
            Read(record);
        }

        public override Guid Id
        {
            get { return CustomerId; }
            set { CustomerId = value; }
        }

        public override void Read(XElement record)
        {
            // Every attribute must be present: Attribute returns null for a missing one, and
            // reading Value from that null throws, so a partial record fails here instead of
            // keeping defaults.
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            IsAdmin = GetValue(record.Attribute("IsAdmin").Value, false);
            EndDate = GetNullableDateValue(record.Attribute("EndDate").Value);
            CurrentDate = GetNullableDateValue(record.Attribute("CurrentDate").Value);
            FuneralHomeName = GetValue(record.Attribute("FuneralHomeName").Value, string.Empty);
            ContactEmail = GetValue(record.Attribute("ContactEmail").Value, string.Empty);
            ShadowSetting = GetValue(record.Attribute("ShadowSetting").Value, string.Empty);
            // Runs only after this class's fields are set.
            base.Read(record);
        }

        /// <summary>
        /// Saves the customer's own details; the subscription and the credits are not sent.
        /// </summary>
        public override void Save()
        {
            // An unchanged customer sends nothing. IsAdmin and EndDate are not among the
            // parameters, so editing them changes only this object.
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
                parmList.Add(ObjectParameter.GetObjectParameter("@FuneralHomeName", FuneralHomeName));
                parmList.Add(ObjectParameter.GetObjectParameter("@ContactEmail", ContactEmail));
                parmList.Add(ObjectParameter.GetObjectParameter("@ShadowSetting", ShadowSetting));

                BusinessHelper.DoWork("[Customers_Save]", parmList, this);
                // Cleared only after DoWork returns, so an exception from it leaves the object
                // still marked changed.
                IsChanged = false;
            }
        }

        public void Delete()
        {
            // Runs whether or not IsChanged is set, and CustomerId is the only parameter.
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));

            BusinessHelper.DoWork("[Customers_Delete]", parmList, this);
        }

        public void ReadById()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));

            // Fills this same object, passing true as GetCreditsAvailable does for its synchronous
            // read. CustomerId must already hold the wanted key.
            this.Fetch("[Customers_ReadById]", parmList, true);
        }

        /// <summary>
        /// Reads the balance synchronously, so Credits holds it when this returns.
        /// </summary>
        public void GetCreditsAvailable()
        {
            FetchCredits(CustomerId, true);
        }

        /// <summary>
        /// Takes the amount off on the server and keeps the balance it answers.
        /// </summary>
        public void ReduceCredits(double amount)
        {
            FetchReduceCredits(CustomerId, amount, true);
        }

        public Guid CustomerId
        {
            get { return _customerId; }
            set { SetPropertyChanged("CustomerId", ref _customerId, ref value); }
        }

        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { SetPropertyChanged("IsAdmin", ref _isAdmin, ref value); }
        }

        public double Credits
        {
            get { return _credits; }
            // Passes false as a fourth argument, as CurrentDate does; both values come from the
            // server and are never sent by Save.
            set { SetPropertyChanged("Credits", ref _credits, ref value, false); }
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set { SetPropertyChanged("EndDate", ref _endDate, ref value); }
        }

        public DateTime? CurrentDate
        {
            get { return _currentDate; }
            set { SetPropertyChanged("CurrentDate", ref _currentDate, ref value, false); }
        }

        public string FuneralHomeName
        {
            get { return _funeralHomeName; }
            set { SetPropertyChanged("FuneralHomeName", ref _funeralHomeName, ref value); }
        }

        public string ContactEmail
        {
            get { return _contactEmail; }
            set { SetPropertyChanged("ContactEmail", ref _contactEmail, ref value); }
        }

        /// <summary>
        /// "A|R|G|B|Softness|Opacity|ShadowDepth|Direction" of the customer's text shadow.
        /// </summary>
        public string ShadowSetting
        {
            get { return _shadowSetting; }
            set { SetPropertyChanged("ShadowSetting", ref _shadowSetting, ref value); }
        }
    }
}
