/*
 * Loads a list of Address objects: the inherited Fetch runs the read-all procedure with no
 * parameters, and LoadObject builds each Address from a returned record element through its XML
 * constructor.
 */
namespace Lifelong.BusinessTier
{
    using System.Collections;
    using System.Windows;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    public class Addresses : CollectionBase<Address>
    {
        #region Load Method
        public override Address LoadObject(XElement record)
        {
            return new Address(record);
        }
        /// <summary>
        /// Returns all the addresses.
        /// </summary>
        public void ReadAll()
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            Fetch("[Addresses_ReadAll]", paramList);
        }
        #endregion
    }
}
