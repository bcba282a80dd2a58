/*
 * Holds a collection of Message objects filled through the inherited Fetch. Each public method
 * builds a list of named parameters and hands it to Fetch with a bracketed procedure name.
 * LoadObject is the hook that turns one XElement record into a Message.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    public class Messages : CollectionBase<Message>
    {
        #region Public Methods

        public override Message LoadObject(XElement record)
        {
            return new Message(record);
        }

        public void ReadAll(Guid CustomerId)
        {
            List<ObjectParameter> parameters = new List<ObjectParameter>();
            parameters.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            Fetch("[Messages_ReadAll]", parameters);
        }


        public void ReadByCustomer(Guid CustomerId)
        {
            List<ObjectParameter> parameters = new List<ObjectParameter>();
            parameters.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            Fetch("[Messages_ReadByCustomer]", parameters);
        }


        /// <summary>
        /// Unlike the two read methods, this sends two parameters, customer id first and then
        /// message id, through the same Fetch call.
        /// </summary>
        public void MarkRead(Guid CustomerId, Guid MessageId)
        {
            List<ObjectParameter> parameters = new List<ObjectParameter>();
            parameters.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            parameters.Add(ObjectParameter.GetObjectParameter("@MessageId", MessageId));
            Fetch("[Messages_MarkRead]", parameters);
        }
        #endregion
    }
}
