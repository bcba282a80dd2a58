/*
 * Represents a page canvas read from an XElement record, holding a size, a Guid OpacityMask and a
 * border flag. Each value is kept in a private field and written through SetPropertyChanged. The
 * XElement constructor runs Read, which sets all five properties through their setters and then
 * calls base.Read. Id reads and writes PageCanvasId.
 */
using System;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    public class PageCanvas : BusinessObject
    {
        #region Private Fields

        private Guid _pageCanvasId;
        private Guid _opacityMask;
        /// <summary>
        /// Height and Width start at int.MinValue until Read or a setter assigns them.
        /// </summary>
        private int _height = int.MinValue;
        private int _width = int.MinValue;
        private bool _allowBorder;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets PageCanvasId.
        /// </summary>
        public Guid PageCanvasId
        {
            get { return _pageCanvasId; }
            set { SetPropertyChanged<Guid>("PageCanvasId", ref _pageCanvasId, ref value); }
        }

        /// <summary>
        /// Gets or sets OpacityMask.
        /// </summary>
        public Guid OpacityMask
        {
            get { return _opacityMask; }
            set { SetPropertyChanged<Guid>("OpacityMask", ref _opacityMask, ref value); }
        }

        /// <summary>
        /// Gets or sets Height.
        /// </summary>
        public int Height
        {
            get { return _height; }
            set { SetPropertyChanged<int>("Height", ref _height, ref value); }
        }

        /// <summary>
        /// Gets or sets Width.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { SetPropertyChanged<int>("Width", ref _width, ref value); }
        }

        /// <summary>
        /// Gets or sets if Border is Allowed.
        /// </summary>
        public bool AllowBorder
        {
            get { return _allowBorder; }
            set { SetPropertyChanged<bool>("AllowBorder", ref _allowBorder, ref value); }
        }
        #endregion

        #region Constructors

        public PageCanvas()
        {
        }

        public PageCanvas(XElement record)
        {
            Read(record);
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Reads data from an XML element
        /// </summary>
        /// <param name="record">The record.</param>
        public override void Read(XElement record)
        {
            // Unlike Page.Read, this sets the id through its property, so it passes through
            // SetPropertyChanged like the other values. A missing attribute makes Attribute return
            // null, and the .Value access then throws.
            PageCanvasId = GetValue(record.Attribute("PageCanvasId").Value, Guid.Empty);
            Height = GetValue(record.Attribute("Height").Value, 0);
            Width = GetValue(record.Attribute("Width").Value, 0);
            OpacityMask = GetValue(record.Attribute("OpacityMask").Value, Guid.Empty);
            // The second argument for the flag is false, in the same way that Guid.Empty and 0 are
            // passed for the other types.
            AllowBorder = GetValue(record.Attribute("AllowBorder").Value, false);
            base.Read(record);
        }
        #endregion

        override public Guid Id
        {
            get { return PageCanvasId; }
            set { PageCanvasId = value; }
        }
    }
}
