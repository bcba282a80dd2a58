/*
 * A collection of CustomerUser objects filled through the CollectionBase Fetch, with LoadObject
 * building a new CustomerUser from each XML record. ReadAll sends an empty parameter list, while
 * ReadByCustomerId sends a single customer id.
 */
namespace Lifelong.BusinessTier
{
    using System.Collections.Generic;
    using System;

    public class CustomerUsers : CollectionBase<CustomerUser>
    {
        public override CustomerUser LoadObject(System.Xml.Linq.XElement record)
        {
            return new CustomerUser(record);
        }
        public void ReadAll()
        {
            Fetch("[CustomerUsers_ReadAll]", new List<ObjectParameter>());
        }

        public void ReadByCustomerId(Guid CustomerId)
        {
            List<ObjectParameter> parms = new List<ObjectParameter>();
            parms.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));

            Fetch("[CustomerUsers_ReadByCustomerId]", parms);
        }
    }
}
