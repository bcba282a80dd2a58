/*
 * Loads, saves and deletes a single message record made of an id and its text. Read fills the
 * fields from XElement attributes, Save calls Messages_Save only when IsChanged is set, and
 * ReadById and DeleteById call procedures keyed by MessageId. Setters go through
 * SetPropertyChanged, and Id aliases MessageId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    public class Message : BusinessObject
    {
        private Guid _messageId;
        /// <summary>
        /// Starts empty, so MessageText is not null on a new object before Read or a setter runs.
        /// </summary>
        private string _messageText = string.Empty;

        public Message() { }

        public Message(XElement record)
        { 
            Read(record);
        }

        public override Guid Id
        {
            get
            {
                return MessageId;
            }
            set
            {
                MessageId = value;
            }
        }

        /// <summary>
        /// Both attributes must be present; a missing one makes Attribute return null, and reading
        /// Value on it throws. base.Read runs after the fields are set.
        /// </summary>
        public override void Read(XElement record)
        {
            MessageId = GetValue(record.Attribute("MessageId").Value, Guid.Empty);
            MessageText = GetValue(record.Attribute("MessageText").Value, string.Empty);
            base.Read(record);
        }

        /// <summary>
        /// An unchanged object makes no call; IsChanged is cleared only after DoWork returns.
        /// </summary>
        public override void Save()
        {
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@MessageId", MessageId));
                parmList.Add(ObjectParameter.GetObjectParameter("@MessageText", MessageText));

                BusinessHelper.DoWork("[Messages_Save]", parmList, this);
                IsChanged = false;
            }
        }

        /// <summary>
        /// Deletes by MessageId alone; the object keeps its fields and IsChanged afterward.
        /// </summary>
        public void DeleteById()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MessageId", MessageId));

            BusinessHelper.DoWork("[Messages_DeleteById]", parmList, this);
        }

        /// <summary>
        /// MessageId must be set first, since it is the only parameter sent.
        /// </summary>
        public void ReadById()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MessageId", MessageId));

            this.Fetch("[Messages_ReadById]", parmList, true);
        }

        /// <summary>
        /// Returns the same value as Id and MessageId.
        /// </summary>
        public Guid GetId()
        {
            return MessageId;
        }

        public Guid MessageId
        {
            get
            {
                return _messageId;
            }
            set
            {
                SetPropertyChanged("MessageId", ref _messageId, ref value);
            }
        }

        public string MessageText
        {
            get
            {
                return _messageText;
            }
            set
            {
                SetPropertyChanged("MessageText", ref _messageText, ref value);
            }
        }
    }
}
