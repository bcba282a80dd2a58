/*
 * Represents a login account tied to a customer, with an email, password, role, active flag and
 * session fields, each set through the base change-tracking setter. Each operation builds a list
 * of named parameters and hands it to a stored procedure call. Save, forgotten password and
 * session save call BusinessHelper.Fetch directly, while read by id, delete, login and status
 * update use the inherited Fetch. Read copies the attributes of a record into the properties,
 * treats the two LLT attributes as optional, and raises Logout when the LoginKey it reads equals a
 * fixed Guid.
 */
namespace Lifelong.BusinessTier
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Xml.Linq;

    public class CustomerUser : BusinessObject
    {
        /// <summary>
        /// Roles travel as ints: Save casts Role to int and Read casts the stored int back, so
        /// these numbers must stay the same.
        /// </summary>
        public enum Roles { Unknown = 0, Admin = 1, User = 2, Family = 3 }
        private Guid _customerUserId;
        private Guid _customerId;
        private string _emailAddress;
        private string _password;
        private Roles _role;
        private bool _active;
        /// <summary>
        /// SessionDate is filled from the record's ModifiedDate attribute, not from an attribute
        /// with its own name.
        /// </summary>
        private DateTime? _sessionDate;
        private Guid _loginKey;
        private string _version;
        private string _lltlogin;
        private string _lltpassword;

        #region constructors
        public CustomerUser()
        { }

        public CustomerUser(XElement record)
        {
            Read(record);
        }

        /// <summary>
        /// Raised only from Read, and only when the LoginKey just read equals the fixed Guid
        /// checked there. A handler therefore has to be attached before that record is read.
        /// </summary>
        public event EventHandler Logout;
	  
        #endregion

        #region properties
        /// <summary>
        /// Id and CustomerUserId share one field.
        /// </summary>
        public override Guid Id
        {
            get { return CustomerUserId; }
            set { CustomerUserId = value; }
        }
        public Guid CustomerUserId
        {
            get { return _customerUserId; }
            set
            {
                this.SetPropertyChanged("CustomerUserId", ref _customerUserId, ref value);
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

        public Guid LoginKey
        {
            get { return _loginKey; }
            set
            {
                this.SetPropertyChanged("LoginKey", ref _loginKey, ref value);
            }
        }

        public DateTime? SessionDate
        {
            get { return _sessionDate; }
            set
            {
                this.SetPropertyChanged("SessionDate", ref _sessionDate, ref value);
            }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                this.SetPropertyChanged("EmailAddress", ref _emailAddress, ref value);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                this.SetPropertyChanged("Password", ref _password, ref value);
            }
        }

        public string Version
        {
            get { return _version; }
            set
            {
                this.SetPropertyChanged("Version", ref _version, ref value);
            }
        }

        public Roles Role
        {
            get { return _role; }
            set
            {
                this.SetPropertyChanged("Role", ref _role, ref value);
            }
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                this.SetPropertyChanged("Active", ref _active, ref value);
            }
        }

        public string LLTLogin
        {
            get { return _lltlogin; }
            set
            {
                this.SetPropertyChanged("LLTLogin", ref _lltlogin, ref value);
            }
        }

        public string LLTPassword
        {
            get { return _lltpassword; }
            set
            {
                this.SetPropertyChanged("LLTPassword", ref _lltpassword, ref value);
            }
        }
        #endregion

        /// <summary>
        /// Only EmailAddress is sent, so it must be set before this call.
        /// </summary>
        public void ForgotPassword()
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@EmailAddress", EmailAddress));
            BusinessHelper.Fetch("[CustomerUsers_ForgotPassword]", parms, this);
        }

        #region methods
        public override void Save()
        {
            // Nothing is sent while IsChanged is false.
            if (IsChanged)
            {

                List<ObjectParameter> parms = new List<ObjectParameter>();
                parms.Add(ObjectParameter.GetObjectParameter("@CustomerUserId", CustomerUserId));
                parms.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
                parms.Add(ObjectParameter.GetObjectParameter("@EmailAddress", EmailAddress));
                parms.Add(ObjectParameter.GetObjectParameter("@Password", Password));
                // Role goes out as its int value, which matches the cast back in Read.
                parms.Add(ObjectParameter.GetObjectParameter("@Role", (int)Role));
                parms.Add(ObjectParameter.GetObjectParameter("@Active", Active));
                // Unlike the Save of the other entities, this one calls Fetch with this object as
                // the target. IsChanged is cleared right after that call.
                BusinessHelper.Fetch("[CustomerUsers_Save]", parms, this);
                IsChanged = false;
            }
        }

        /// <summary>
        /// Sends the user id, the LoginKey and the Force flag. No other field is sent, and
        /// IsChanged is not touched.
        /// </summary>
        public void SaveSession(Boolean Force)
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerUserId", CustomerUserId));
            parms.Add(ObjectParameter.GetObjectParameter("@LoginKey", LoginKey));
            parms.Add(ObjectParameter.GetObjectParameter("@Force", Force));
            BusinessHelper.Fetch("[CustomerUsers_SaveSession]", parms, this);
        }
        #endregion
        public override void Read(XElement record)
        {
            CustomerUserId = GetValue(record.Attribute("CustomerUserId").Value, Guid.Empty);
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            EmailAddress = GetValue(record.Attribute("EmailAddress").Value, string.Empty);
            Password = GetValue(record.Attribute("Password").Value, string.Empty);
            // GetValue gets 0 as its default here, and 0 cast to Roles is Roles.Unknown.
            Role = (Roles)GetValue(record.Attribute("Role").Value, 0);
            // Active defaults to true, not false.
            Active = GetValue(record.Attribute("Active").Value, true);

            LoginKey = GetValue(record.Attribute("LoginKey").Value, Guid.Empty);
            SessionDate = GetNullableDateValue(record.Attribute("ModifiedDate").Value);
            Version = GetValue(record.Attribute("Version").Value, string.Empty);

            // The LLT attributes are optional and each is read only when present. When one is
            // absent, its property keeps the value it had before this Read.
            if (record.Attribute("LLTUserName")!=null)
                LLTLogin = GetValue(record.Attribute("LLTUserName").Value, string.Empty);

            if (record.Attribute("LLTPassword") != null)
                LLTPassword = GetValue(record.Attribute("LLTPassword").Value, string.Empty);

            // base.Read runs before the logout check, so the base part of the object is already
            // filled when Logout handlers run.
            base.Read(record);

            // When LoginKey equals this fixed Guid, Logout is raised with this object as sender
            // and null event args. Any other key raises nothing.
            if (LoginKey == new Guid("11111111-1111-1111-1111-111111111111"))
                if (Logout != null)
                    Logout(this, null);
        }

        /// <summary>
        /// Calls the inherited Fetch with a third argument of true, as Login and UpdateStatus also
        /// do. Delete leaves that argument out.
        /// </summary>
        public void ReadById()
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerUserId", CustomerUserId));
            Fetch("[CustomerUsers_ReadById]", parms, true);
        }
        /// <summary>
        /// Only CustomerUserId is sent, so it must be set before Delete is called.
        /// </summary>
        public void Delete()
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerUserId", CustomerUserId));
            Fetch("[CustomerUsers_Delete]", parms);
        }
        /// <summary>
        /// The email, password and version come from the arguments, not from this object's
        /// properties, so those properties need not be set first.
        /// </summary>
        public void Login(string emailAddress, string password, string version)
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@EmailAddress", emailAddress));
            parms.Add(ObjectParameter.GetObjectParameter("@Password", password));
            parms.Add(ObjectParameter.GetObjectParameter("@Version", version));

            Fetch("[CustomerUsers_Login]", parms, true);
        }
        /// <summary>
        /// The parameter CustomerUserId hides the property of the same name, so the argument is
        /// sent and not this object's own id.
        /// </summary>
        public void UpdateStatus(Guid CustomerUserId, Guid MachineKey)
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@MachineKey", MachineKey));
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerUserId", CustomerUserId));
            Fetch("[CustomerUsers_UpdateStatus]", parms,true);
        }
    }
}
