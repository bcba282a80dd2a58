using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// A product of the catalogue as one customer sees it: its type and designer settings, and
    /// whether this customer may use it. Each record is one customer's row for one product.
    /// </summary>
    public class Product : BusinessObject
    {
        /// <summary>
        /// Stored as ints; the product library's category buttons carry these numbers in their
        /// Tag.
        /// </summary>
        public enum ProductType
        {
            Memorials = 0,
            CardsAndStationary = 1,
            Book = 2,
            IPhone = 3,
            UnionCouponBrochure = 4,
            PDFDocument = 5,
            Template = 6
        }

        private Guid _productId;
        private string _productName = string.Empty;
        private string _shortName = string.Empty;
        private ProductType _prodType;
        private Page.PageTypes _defaultPageType;
        private string _edgeAbbreviation = string.Empty;
        private bool _isColorStyle;
        private bool _isReflectionProduct;
        private bool _isAvailable;
        /// <summary>
        /// Key of this customer's row for the product, which SaveAvailable writes.
        /// </summary>
        private Guid _customerProductId;
        private Guid _customerId;

        public Product() { }

        public Product(XElement record)
        {
            Read(record);
        }

        public override Guid Id
        {
            get { return ProductId; }
            set { ProductId = value; }
        }

        public override void Read(XElement record)
        {
            _customerProductId = GetValue(record.Attribute("CustomerProductId").Value, Guid.Empty);
            _customerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            ProductId = GetValue(record.Attribute("ProductId").Value, Guid.Empty);
            ProductName = GetValue(record.Attribute("ProductName").Value, string.Empty);
            ShortName = GetValue(record.Attribute("ShortName").Value, string.Empty);
            ProdType = (ProductType)GetValue(record.Attribute("ProdType").Value, 0);
            DefaultPageType = (Page.PageTypes)GetValue(record.Attribute("DefaultPageType").Value, 0);
            EdgeAbbreviation = GetValue(record.Attribute("EdgeAbbreviation").Value, string.Empty);
            IsColorStyle = GetValue(record.Attribute("IsColorStyle").Value, false);
            IsReflectionProduct = GetValue(record.Attribute("IsReflectionProduct").Value, false);
            IsAvailable = GetValue(record.Attribute("IsAvailable").Value, false);
            base.Read(record);
        }

        /// <summary>
        /// Stores IsAvailable for this product and the given customer. A row read for another
        /// customer, or none at all, gets a new key.
        /// </summary>
        public void SaveAvailable(Guid customerId)
        {
            if (_customerProductId == Guid.Empty || _customerId != customerId)
            {
                _customerProductId = Guid.NewGuid();
                _customerId = customerId;
            }

            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerProductId", _customerProductId));
            parmList.Add(ObjectParameter.GetObjectParameter("@ProductId", ProductId));
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", customerId));
            parmList.Add(ObjectParameter.GetObjectParameter("@IsAvailable", IsAvailable));

            BusinessHelper.DoWork("[CustomerProducts_Save]", parmList, this);
            IsChanged = false;
        }

        public Guid ProductId
        {
            get { return _productId; }
            set { SetPropertyChanged("ProductId", ref _productId, ref value); }
        }

        public string ProductName
        {
            get { return _productName; }
            set { SetPropertyChanged("ProductName", ref _productName, ref value); }
        }

        /// <summary>
        /// Names the product's picture, Assets/Images/&lt;ShortName&gt;.png.
        /// </summary>
        public string ShortName
        {
            get { return _shortName; }
            set { SetPropertyChanged("ShortName", ref _shortName, ref value); }
        }

        public ProductType ProdType
        {
            get { return _prodType; }
            set { SetPropertyChanged("ProdType", ref _prodType, ref value); }
        }

        public Page.PageTypes DefaultPageType
        {
            get { return _defaultPageType; }
            set { SetPropertyChanged("DefaultPageType", ref _defaultPageType, ref value); }
        }

        /// <summary>
        /// Suffix of the product's border images, Images/Edges/&lt;Border&gt;&lt;EdgeAbbreviation&gt;.png.
        /// </summary>
        public string EdgeAbbreviation
        {
            get { return _edgeAbbreviation; }
            set { SetPropertyChanged("EdgeAbbreviation", ref _edgeAbbreviation, ref value); }
        }

        public bool IsColorStyle
        {
            get { return _isColorStyle; }
            set { SetPropertyChanged("IsColorStyle", ref _isColorStyle, ref value); }
        }

        public bool IsReflectionProduct
        {
            get { return _isReflectionProduct; }
            set { SetPropertyChanged("IsReflectionProduct", ref _isReflectionProduct, ref value); }
        }

        public bool IsAvailable
        {
            get { return _isAvailable; }
            set { SetPropertyChanged("IsAvailable", ref _isAvailable, ref value); }
        }
    }

    /// <summary>
    /// The products one customer sees, each with its availability for that customer.
    /// </summary>
    public class Products : CollectionBase<Product>
    {
        public override Product LoadObject(XElement record)
        {
            return new Product(record);
        }

        public void ReadByCustomerId(Guid customerId, bool isAdmin)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", customerId));
            parmList.Add(ObjectParameter.GetObjectParameter("@IsAdmin", isAdmin));

            Fetch("[CustomerProducts_ReadByCustomerId]", parmList);
        }
    }
}
