/*
 * Loads and stores margin records, each tied to a customer by CustomerId, and lists the margins of
 * one customer. Margin takes its fields from XElement attributes in Read, writes them through
 * Margins_Save when IsChanged is set, and calls procedures keyed by MarginId to read or delete a
 * record. Margins turns each returned record into a Margin through LoadObject when ReadByCustomer
 * fetches.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    public class Margin : BusinessObject
    {
        private Guid _marginId;
        /// <summary>
        /// Starts as an empty string, so MarginName is not null on a new object before Read or a
        /// setter runs.
        /// </summary>
        private string _marginName = string.Empty;
        private Guid _customerId;

        public Margin() { }

        public Margin(XElement record)
        { 
            Read(record);
        }

        /// <summary>
        /// Aliases MarginId, so both names read and write the same field.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return MarginId;
            }
            set
            {
                MarginId = value;
            }
        }

        /// <summary>
        /// All three attributes are required; a missing one makes Attribute return null, and
        /// reading Value on it throws.
        /// </summary>
        public override void Read(XElement record)
        {
            MarginId = GetValue(record.Attribute("MarginId").Value, Guid.Empty);
            MarginName = GetValue(record.Attribute("MarginName").Value, string.Empty);
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            base.Read(record);
        }

        /// <summary>
        /// Makes no call when nothing changed; IsChanged is reset only after DoWork returns without
        /// throwing.
        /// </summary>
        public override void Save()
        {
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@MarginId", MarginId));
                parmList.Add(ObjectParameter.GetObjectParameter("@MarginName", MarginName));
                parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));

                BusinessHelper.DoWork("[Margins_Save]", parmList, this);
                IsChanged = false;
            }
        }

        /// <summary>
        /// Deletes by MarginId alone and leaves the object's fields and IsChanged as they were.
        /// </summary>
        public void DeleteById()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MarginId", MarginId));

            BusinessHelper.DoWork("[Margins_DeleteById]", parmList, this);
        }

        public void ReadById()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MarginId", MarginId));

            this.Fetch("[Margins_ReadById]", parmList, true);
        }

        /// <summary>
        /// Returns the same value as Id and MarginId.
        /// </summary>
        public Guid GetId()
        {
            return MarginId;
        }

        public Guid MarginId
        {
            get
            {
                return _marginId;
            }
            set
            {
                SetPropertyChanged("MarginId", ref _marginId, ref value);
            }
        }

        public string MarginName
        {
            get
            {
                return _marginName;
            }
            set
            {
                SetPropertyChanged("MarginName", ref _marginName, ref value);
            }
        }

        public Guid CustomerId
        {
            get
            {
                return _customerId;
            }
            set
            {
                SetPropertyChanged("CustomerId", ref _customerId, ref value);
            }
        }
    }

    /// <summary>
    /// Collection of margins; LoadObject gives the base class one Margin built from each record.
    /// </summary>
    public class Margins : CollectionBase<Margin>
    {
        public override Margin LoadObject(XElement record)
        {
            return new Margin(record);
        }

        /// <summary>
        /// Fetches every margin for the given customer; this Fetch call passes no third argument,
        /// unlike the single-object reads.
        /// </summary>
        public void ReadByCustomer(Guid CustomerId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));

            this.Fetch("[Margins_ReadByCustomer]", parmList);
        }
    }
}
