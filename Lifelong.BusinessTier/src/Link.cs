/*
 * Maps one link record between the database and an object. Read fills LinkId, LinkCode and LinkUrl
 * from the attributes of an XElement row, Save writes them through the Links_Save procedure, and
 * ReadByCode or ReadById loads a record by one key. Setters go through SetPropertyChanged from
 * BusinessObject, and Save runs only when IsChanged is set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    public class Link : BusinessObject
    {
        private Guid _linkId;
        private string _linkCode;
        private string _linkUrl;

        /// <summary>
        /// Id is the BusinessObject key and simply aliases LinkId, so setting either changes the
        /// same field.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return LinkId;
            }
            set
            {
                LinkId = value;
            }
        }

        public Link(XElement record)
        { 
            Read(record);
        }

        public Link()
        {
        }

        public Guid LinkId
        {
            get
            {
                return _linkId;
            }
            set
            {
                SetPropertyChanged("LinkId", ref _linkId, ref value);
            }
        }

        public string LinkUrl
        {
            get
            {
                return _linkUrl;
            }
            set
            {
                SetPropertyChanged("LinkUrl", ref _linkUrl, ref value);
            }
        }

        public string LinkCode
        {
            get
            {
                return _linkCode;
            }
            set
            {
                SetPropertyChanged("LinkCode", ref _linkCode, ref value);
            }
        }

        /// <summary>
        /// Sends all three fields whether or not each changed. Nothing is written when IsChanged is
        /// false, and IsChanged is cleared only after DoWork returns.
        /// </summary>
        public override void Save()
        {
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@LinkCode", LinkCode));
                parmList.Add(ObjectParameter.GetObjectParameter("@LinkUrl", LinkUrl));
                parmList.Add(ObjectParameter.GetObjectParameter("@LinkId", LinkId));

                BusinessHelper.DoWork("[Links_Save]", parmList, this);
                IsChanged = false;
            }
        }

        /// <summary>
        /// Each attribute must be present: XElement.Attribute returns null for a missing name, and
        /// reading Value on it throws before GetValue can apply its default. base.Read runs after
        /// the fields are set.
        /// </summary>
        public override void Read(XElement record)
        {
            LinkId = GetValue(record.Attribute("LinkId").Value, Guid.Empty);
            LinkCode = GetValue(record.Attribute("LinkCode").Value, string.Empty);
            LinkUrl = GetValue(record.Attribute("LinkUrl").Value, string.Empty);
            base.Read(record);
        }

        /// <summary>
        /// LinkCode must be set before the call, since it is the only parameter; true is passed as
        /// the third Fetch argument, the same flag MediaItem.ReadById names Wait.
        /// </summary>
        public void ReadByCode()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@LinkCode", LinkCode));

            this.Fetch("[Links_ReadByCode]", parmList, true);
        }

        /// <summary>
        /// Works like ReadByCode but is keyed by LinkId, which must be set first.
        /// </summary>
        public void ReadById()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@LinkId", LinkId));

            this.Fetch("[Links_ReadById]", parmList, true);
        }

    }
}
