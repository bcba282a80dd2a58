/*
 * Fills a list of customer pages from a stored procedure's result, building one CustomerPage for
 * each returned object element after ReadByCustomerId starts the fetch.
 */
namespace Lifelong.BusinessTier
{
    using System.Collections.Generic;
    using System;

    public class CustomerPages : CollectionBase<CustomerPage>
    {
        public override CustomerPage LoadObject(System.Xml.Linq.XElement record)
        {
            return new CustomerPage(record);
        }

        /// <summary>
        /// Sends only the customer id to the read procedure.
        /// </summary>
        public void ReadByCustomerId(Guid customerId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", customerId));
            // Results arrive through the inherited Load, which replaces any pages read earlier.
            Fetch("[CustomerPages_ReadByCustomerId]", parmList);
        }
    }
}
