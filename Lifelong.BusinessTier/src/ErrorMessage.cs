/*
 * Sends an error text together with a customer user id to a save procedure through DoWork.
 */
namespace Lifelong.BusinessTier
{
    using System;
    using System.Collections.Generic;

    public class ErrorMessage : BusinessObject
    {
        /// <summary>
        /// Id has no storage: each get returns a new Guid and set discards its value, so two reads
        /// of Id never match.
        /// </summary>
        public override Guid Id
        {
            get { return Guid.NewGuid(); }
            set { }
        }

        public void SendError(string Error,Guid CustomerUserId)
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@ErrorMessage", Error));
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerUserId", CustomerUserId));
            BusinessHelper.DoWork("[ErrorMessages_Save]", parms, this);
        }
    }
}
