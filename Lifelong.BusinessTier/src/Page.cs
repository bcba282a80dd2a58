/*
 * Represents a page read from an XElement record, with each property kept in a private field and
 * written through SetPropertyChanged. The XElement constructor runs Read, which fills the fields
 * from attributes and then calls base.Read, so a Page built that way is populated before use.
 * SaveCustomerData sends the title, id, index and printed flag, with a customer id from the
 * caller, to BusinessHelper.DoWork and then clears IsChanged. Id reads and writes PageId in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    public class Page : BusinessObject
    {
        #region Private Fields

        private Guid _pageId;
        private int _designerWidth;
        private int _designerHeight;
        private int _credits;
        private Guid _productId;
        private PageTypes _pageType;
        private bool _isPrinted;
        private string _pageTitle;
        private string _gridPrefix;
        /// <summary>
        /// Height, Width and PageIndex start at int.MinValue rather than 0 until Read or a setter
        /// assigns them, while the other numeric fields start at 0.
        /// </summary>
        private int _height = int.MinValue;
        private int _width = int.MinValue;
        private int _pageIndex = int.MinValue;
        #endregion

        #region Public Properties

        /// <summary>
        /// The values are numbered explicitly and the underlying type is int, so
        /// ObjectParameter.GetObjectParameter can pass a value as its integer.
        /// </summary>
        public enum PageTypes
        {
            Normal = 0,
            Book = 1,
            BackAdjacentPortrait = 2,
            FrontPage = 3,
            BackPage = 4
        }

        public Page()
        {
        }

        public Page(XElement record)
        {
            Read(record);
        }

        /// <summary>
        /// Reads and writes go through PageId, so setting Id also passes through
        /// SetPropertyChanged.
        /// </summary>
        public override Guid Id
        {
            get { return PageId; }
            set { PageId = value; }
        }

        /// <summary>
        /// Gets or sets PageId.
        /// </summary>
        public Guid PageId
        {
            get { return _pageId; }
            set { SetPropertyChanged<Guid>("PageId", ref _pageId, ref value); }
        }

        public Guid ProductId
        {
            get { return _productId; }
            set { SetPropertyChanged<Guid>("ProductId", ref _productId, ref value); }
        }

        /// <summary>
        /// Gets or sets PageType.
        /// </summary>
        public PageTypes PageType
        {
            get { return _pageType; }
            set { SetPropertyChanged<PageTypes>("PageType", ref _pageType, ref value); }
        }

        /// <summary>
        /// Gets or sets GridPrefix.
        /// </summary>
        public string GridPrefix
        {
            get { return _gridPrefix; }
            set { SetPropertyChanged<string>("GridPrefix", ref _gridPrefix, ref value); }
        }

        /// <summary>
        /// Gets or sets PageIndex.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set { SetPropertyChanged<int>("PageIndex", ref _pageIndex, ref value); }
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
        /// Gets or sets PageTitle.
        /// </summary>
        public string PageTitle
        {
            get { return _pageTitle; }
            set { SetPropertyChanged<string>("PageTitle", ref _pageTitle, ref value); }
        }

        /// <summary>
        /// Gets or sets DesignerHeight.
        /// </summary>
        public int DesignerHeight
        {
            get { return _designerHeight; }
            set { SetPropertyChanged<int>("DesignerHeight", ref _designerHeight, ref value); }
        }

        /// <summary>
        /// Gets or sets DesignerWidth.
        /// </summary>
        public int DesignerWidth
        {
            get { return _designerWidth; }
            set { SetPropertyChanged<int>("DesignerWidth", ref _designerWidth, ref value); }
        }

        /// <summary>
        /// Gets or sets Credits.
        /// </summary>
        public int Credits
        {
            get { return _credits; }
            set { SetPropertyChanged<int>("Credits", ref _credits, ref value); }
        }

        /// <summary>
        /// Gets or sets IsPrinted.
        /// </summary>
        public bool IsPrinted
        {
            get { return _isPrinted; }
            set { SetPropertyChanged<bool>("IsPrinted", ref _isPrinted, ref value); }
        }

        /// <summary>
        /// Returns true only when Id equals one of four fixed GUID literals; any other id,
        /// including Guid.Empty, gives false. Each call builds the literals afresh from strings.
        /// </summary>
        public bool ShowLableChooser()
        {
            if (Id == new Guid("24000000-1000-0000-0000-000000000000"))
                return true;
            if (Id == new Guid("27000000-0000-0000-0000-000000000000"))
                return true;
            if (Id == new Guid("b0000000-0000-0000-0000-000000000000"))
                return true;
            if (Id == new Guid("f0000000-0000-0000-0000-000000000000"))
                return true;

            return false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// CustomerId comes from the caller, not from the page. Credits, sizes, product and page
        /// type are not sent.
        /// </summary>
        public void SaveCustomerData(Guid CustomerId)
        {
            List<ObjectParameter> parameters = new List<ObjectParameter>();
            parameters.Add(ObjectParameter.GetObjectParameter("@PageTitle", PageTitle));
            parameters.Add(ObjectParameter.GetObjectParameter("@PageId", PageId));
            parameters.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            parameters.Add(ObjectParameter.GetObjectParameter("@PageIndex", PageIndex));
            parameters.Add(ObjectParameter.GetObjectParameter("@IsPrinted", IsPrinted));
            // IsChanged is cleared only after DoWork returns, so if DoWork throws, the page stays
            // marked as changed.
            BusinessHelper.DoWork("[CustomerPages_Save]", parameters, this);
            IsChanged = false;
        }

        /// <summary>
        /// Reads data from an XML element
        /// </summary>
        /// <param name="record">The record.</param>
        public override void Read(XElement record)
        {
            // PageId is written to the field directly, skipping the SetPropertyChanged call its
            // setter makes, while every other value here goes through its property. Attribute
            // returns null when the attribute is absent, so reading .Value on a missing attribute
            // throws a NullReferenceException.
            _pageId = GetValue(record.Attribute("PageId").Value, Guid.Empty);
            PageIndex = GetValue(record.Attribute("PageIndex").Value, 0);

            Height = GetValue(record.Attribute("Height").Value, 0);
            Width = GetValue(record.Attribute("Width").Value, 0);
            // The second arguments are the Height and Width just assigned, so these two lines must
            // stay after them. If they were moved earlier, a new Page would pass int.MinValue, the
            // fields' initial value.
            DesignerHeight = GetValue(record.Attribute("DesignerHeight").Value, Height);
            DesignerWidth = GetValue(record.Attribute("DesignerWidth").Value, Width);
            ProductId = GetValue(record.Attribute("ProductId").Value, Guid.Empty);
            // The integer is cast without a range check, so a value other than 0 to 4 yields a
            // PageTypes value with no name.
            PageType = (PageTypes)GetValue(record.Attribute("PageType").Value, 0);

            PageTitle = GetValue(record.Attribute("PageTitle").Value, string.Empty);
            GridPrefix = GetValue(record.Attribute("GridPrefix").Value, string.Empty);

            Credits = GetValue(record.Attribute("Credits").Value, 0);
            // base.Read runs last, after all page-specific properties are set.
            base.Read(record);
        }
        #endregion


    }
}
