/*
 * Loads lists of CanvasItem objects by parent, by project, or as all shapes. Each read method
 * builds its parameter list and hands it to the inherited Fetch, and LoadObject builds each
 * CanvasItem from a returned record element through its XML constructor.
 */
namespace Lifelong.BusinessTier
{
    using System;

    using System.Collections;
    using System.Windows;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    public class CanvasItems : CollectionBase<CanvasItem>
    {
        public override CanvasItem LoadObject(XElement record)
        {
            return new CanvasItem(record);
        }

        /// <summary>
        /// Returns all the CanvasItems based upon a parameterized ParentCanvasItemId.
        /// </summary>
        public void ReadByParentCanvasItemId(Guid ParentCanvasItemId)
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            // The given Guid is the only filter sent.
            paramList.Add(ObjectParameter.GetObjectParameter("@ParentCanvasItemId", ParentCanvasItemId));
            Fetch("[CanvasItems_ReadByParentCanvasId]", paramList);
        }

        /// <summary>
        /// Returns all the shapes.
        /// </summary>
        public void ReadAllShapes()
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            // No parameters are sent; the procedure alone decides which items count as shapes.
            Fetch("[CanvasItems_ReadAllShapes]", paramList);
        }

        public void ReadByProjectId(System.Guid ProjectId)
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            // The project Guid is the only filter sent.
            paramList.Add(ObjectParameter.GetObjectParameter("@ProjectId", ProjectId));
            Fetch("[CanvasItems_ReadByProjectId]", paramList);
        }
    }
}
