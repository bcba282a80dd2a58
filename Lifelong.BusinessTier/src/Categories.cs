/*
 * Loads lists of Category objects, either all of them or those for one media type, through the
 * inherited Fetch; LoadObject builds each Category from its record element.
 */
namespace Lifelong.BusinessTier
{
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    public class Categories :CollectionBase<Category>
    {
        #region Load Method
        public override Category LoadObject(XElement record)
        {
            return new Category(record);
        }

        /// <summary>
        /// Returns all the categories.
        /// </summary>
        public void ReadAll()
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            Fetch("[Categories_ReadAll]", paramList);
        }

        public void ReadAllByType(MediaItem.MediaTypes MediaType)
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            // The media type goes over as its underlying integer, the same form Category.Save
            // sends.
            paramList.Add(ObjectParameter.GetObjectParameter("@MediaType", (int)MediaType));
            Fetch("[Categories_ReadByMediaType]", paramList);
        }
        #endregion
    }
}
