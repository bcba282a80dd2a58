/*
 * A collection of Customer objects. ReadAll fetches with an empty parameter list, and LoadObject
 * builds one Customer from each XML record.
 */
namespace Lifelong.BusinessTier
{
    using System.Collections.Generic;


    public class Customers : CollectionBase<Customer>
    {
        public override Customer LoadObject(System.Xml.Linq.XElement record)
        {
            return new Customer(record);
        }

        public void ReadAll()
        {
            Fetch("[Customers_ReadAll]", new List<ObjectParameter>());
        }
    }
}
