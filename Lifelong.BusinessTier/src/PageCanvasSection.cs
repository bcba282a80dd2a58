/*
 * PageCanvasSection holds one section row, built empty or from an XML record whose attributes Read
 * copies into the properties; each setter goes through SetPropertyChanged, so reading a record
 * raises the same change notices as an edit. PageCanvasSections fills a list of sections for one
 * margin and product from a stored procedure, with LoadObject building a section from each
 * returned record. Print is never read from a record or sent anywhere here, so a freshly read
 * section always starts with Print true.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// Where a page canvas sits on a page for one print margin, and whether the designer shows it.
    /// Print is set on screen only, to choose the sections a print job takes.
    /// </summary>
    public class PageCanvasSection : BusinessObject
    {
        private Guid _pageCanvasSectionId;
        private Guid _pageId;
        private Guid _canvasId;
        private Guid _marginId;
        private double _canvasSectionLeft;
        private double _canvasSectionTop;
        private bool _showInDesigner;
        private bool _print = true;

        public PageCanvasSection() { }

        public PageCanvasSection(XElement record)
        {
            Read(record);
        }

        /// <summary>
        /// The base Id is backed by the section's own key, and its change is reported under the
        /// record's attribute name PageCanvasSectionId.
        /// </summary>
        public override Guid Id
        {
            get { return _pageCanvasSectionId; }
            set { SetPropertyChanged("PageCanvasSectionId", ref _pageCanvasSectionId, ref value); }
        }

        public override void Read(XElement record)
        {
            // Each attribute must be present on the record, since Value is taken on the result of
            // Attribute directly; a missing one throws instead of falling back.
            Id = GetValue(record.Attribute("PageCanvasSectionId").Value, Guid.Empty);
            PageId = GetValue(record.Attribute("PageId").Value, Guid.Empty);
            CanvasId = GetValue(record.Attribute("CanvasId").Value, Guid.Empty);
            MarginId = GetValue(record.Attribute("MarginId").Value, Guid.Empty);
            CanvasSectionLeft = GetValue(record.Attribute("CanvasSectionLeft").Value, 0);
            CanvasSectionTop = GetValue(record.Attribute("CanvasSectionTop").Value, 0);
            // The fallback handed to GetValue here is true, while a section made with the
            // parameterless constructor starts with ShowInDesigner false.
            ShowInDesigner = GetValue(record.Attribute("ShowInDesigner").Value, true);
            base.Read(record);
        }

        public Guid PageId
        {
            get { return _pageId; }
            set { SetPropertyChanged("PageId", ref _pageId, ref value); }
        }

        /// <summary>
        /// The PageCanvasId of the canvas placed here.
        /// </summary>
        public Guid CanvasId
        {
            get { return _canvasId; }
            set { SetPropertyChanged("CanvasId", ref _canvasId, ref value); }
        }

        public Guid MarginId
        {
            get { return _marginId; }
            set { SetPropertyChanged("MarginId", ref _marginId, ref value); }
        }

        public double CanvasSectionLeft
        {
            get { return _canvasSectionLeft; }
            set { SetPropertyChanged("CanvasSectionLeft", ref _canvasSectionLeft, ref value); }
        }

        public double CanvasSectionTop
        {
            get { return _canvasSectionTop; }
            set { SetPropertyChanged("CanvasSectionTop", ref _canvasSectionTop, ref value); }
        }

        public bool ShowInDesigner
        {
            get { return _showInDesigner; }
            set { SetPropertyChanged("ShowInDesigner", ref _showInDesigner, ref value); }
        }

        /// <summary>
        /// Whether the next print takes this section; true until a print choice clears it.
        /// </summary>
        public bool Print
        {
            get { return _print; }
            // Unlike the other setters, this call passes an extra false to SetPropertyChanged.
            set { SetPropertyChanged("Print", ref _print, ref value, false); }
        }
    }

    /// <summary>
    /// The canvas sections of a product's pages for one margin.
    /// </summary>
    public class PageCanvasSections : CollectionBase<PageCanvasSection>
    {
        public override PageCanvasSection LoadObject(XElement record)
        {
            return new PageCanvasSection(record);
        }

        /// <summary>
        /// Both ids go to the query as parameters; the stored procedure picks the rows, so an empty
        /// margin or product id is passed through unchanged.
        /// </summary>
        public void ReadByMarginIdAndProductId(Guid marginId, Guid productId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MarginId", marginId));
            parmList.Add(ObjectParameter.GetObjectParameter("@ProductId", productId));

            Fetch("[PageCanvasSections_ReadByMarginIdAndProductId]", parmList);
        }
    }
}
