/*
 * Represents one person of a customer, and the list of a customer's persons, both filled from XML
 * records and saved through BusinessHelper. When IsChanged is set, Person.Save sends all seven
 * stored fields to [Persons_Save]. The attached PersonFieldValues list is left to its own Save.
 * Persons.ReadByCustomer asks for one customer's persons, and LoadObject turns each record into a
 * Person through the XElement constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// A deceased person of a customer, whose details fill the text of that person's projects.
    /// A new person gets a new PersonId and starts active and not archived.
    /// </summary>
    public class Person : BusinessObject
    {
        /// <summary>
        /// Each new object gets a fresh id, so a Person built with the parameterless constructor
        /// can be saved without assigning one; Read replaces it with the record's id.
        /// </summary>
        private Guid _personId = Guid.NewGuid();
        private Guid _customerId;
        private string _personName = string.Empty;
        private string _birthDate = string.Empty;
        private string _deathDate = string.Empty;
        /// <summary>
        /// These defaults match the ones handed to GetValue for Active and Archived in Read.
        /// </summary>
        private bool _active = true;
        private bool _archived;
        /// <summary>
        /// Null until a caller assigns it; neither Read nor Save touches it.
        /// </summary>
        private PersonFieldValues _personFieldValues;

        public Person() { }

        public Person(XElement record)
        {
            Read(record);
        }

        public override Guid Id
        {
            get { return PersonId; }
            set { PersonId = value; }
        }

        public override void Read(XElement record)
        {
            // Each attribute must exist on the record, because reading Value from the null that
            // Attribute returns for a missing one throws.
            PersonId = GetValue(record.Attribute("PersonId").Value, Guid.Empty);
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            PersonName = GetValue(record.Attribute("PersonName").Value, string.Empty);
            BirthDate = GetValue(record.Attribute("BirthDate").Value, string.Empty);
            DeathDate = GetValue(record.Attribute("DeathDate").Value, string.Empty);
            Active = GetValue(record.Attribute("Active").Value, true);
            Archived = GetValue(record.Attribute("Archived").Value, false);
            // Runs only after the person's own fields are set.
            base.Read(record);
        }

        public override void Save()
        {
            // A person that was read and not edited sends nothing.
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonId", PersonId));
                parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
                parmList.Add(ObjectParameter.GetObjectParameter("@PersonName", PersonName));
                parmList.Add(ObjectParameter.GetObjectParameter("@BirthDate", BirthDate));
                parmList.Add(ObjectParameter.GetObjectParameter("@DeathDate", DeathDate));
                parmList.Add(ObjectParameter.GetObjectParameter("@Active", Active));
                // Both flags are sent on every save, so a change to Active or Archived is stored
                // along with the name and dates.
                parmList.Add(ObjectParameter.GetObjectParameter("@Archived", Archived));

                BusinessHelper.DoWork("[Persons_Save]", parmList, this);
                // Reset only after DoWork returns, so a call that throws leaves the person marked
                // changed.
                IsChanged = false;
            }
        }

        public Guid PersonId
        {
            get { return _personId; }
            set { SetPropertyChanged("PersonId", ref _personId, ref value); }
        }

        public Guid CustomerId
        {
            get { return _customerId; }
            set { SetPropertyChanged("CustomerId", ref _customerId, ref value); }
        }

        public string PersonName
        {
            get { return _personName; }
            set { SetPropertyChanged("PersonName", ref _personName, ref value); }
        }

        /// <summary>
        /// Free text, printed as typed.
        /// </summary>
        public string BirthDate
        {
            get { return _birthDate; }
            set { SetPropertyChanged("BirthDate", ref _birthDate, ref value); }
        }

        /// <summary>
        /// Free text, printed as typed.
        /// </summary>
        public string DeathDate
        {
            get { return _deathDate; }
            set { SetPropertyChanged("DeathDate", ref _deathDate, ref value); }
        }

        /// <summary>
        /// False once the person has been deleted.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { SetPropertyChanged("Active", ref _active, ref value); }
        }

        public bool Archived
        {
            get { return _archived; }
            set { SetPropertyChanged("Archived", ref _archived, ref value); }
        }

        /// <summary>
        /// The person's field values; they are read and saved by PersonFieldValues itself.
        /// </summary>
        public PersonFieldValues PersonFieldValues
        {
            get { return _personFieldValues; }
            set
            {
                // Not a stored field of the person, so it leaves IsChanged alone.
                _personFieldValues = value;
                FirePropertyChanged("PersonFieldValues");
            }
        }
    }

    /// <summary>
    /// The persons of a customer.
    /// </summary>
    public class Persons : CollectionBase<Person>
    {
        public override Person LoadObject(XElement record)
        {
            // Builds each list item from one record, through the constructor that runs Read.
            return new Person(record);
        }

        public void ReadByCustomer(Guid customerId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", customerId));

            // Sends only the customer id. Which persons come back, for example inactive or
            // archived ones, is decided by the stored procedure.
            Fetch("[Persons_ReadByCustomer]", parmList);
        }
    }
}
