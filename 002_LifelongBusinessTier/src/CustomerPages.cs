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
        /// The customer id passed in is not added to the request; the procedure is called with no
        /// parameters.
        /// </summary>
        public void ReadByCustomerId(Guid Cystiner)
        {
            Fetch("[CustomerPages_ReadByCustomerId]", new List<ObjectParameter>());
        }
    }
}
