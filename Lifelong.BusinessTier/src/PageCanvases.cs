/*
 * Collection of PageCanvas objects. ReadAll calls the inherited Fetch with an empty parameter
 * list, and LoadObject builds one PageCanvas from each XElement record.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    public class PageCanvases : CollectionBase<PageCanvas>
    {
        #region Public Methods

        public override PageCanvas LoadObject(XElement record)
        {
            return new PageCanvas(record);
        }

        /// <summary>
        /// Reads all records
        /// </summary>
        public void ReadAll()
        {
            List<ObjectParameter> parameters = new List<ObjectParameter>();
            Fetch("[PageCanvases_ReadAll]", parameters);
        }
        #endregion
    }
}
