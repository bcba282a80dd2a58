using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// The pages of every product, each with the customer's own title, order and print status.
    /// </summary>
    public class Pages : CollectionBase<Page>
    {
        public override Page LoadObject(XElement record)
        {
            return new Page(record);
        }

        public void ReadByCustomerId(Guid customerId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", customerId));

            Fetch("[Pages_ReadByCustomerId]", parmList);
        }
    }
}
