/*
 * Represents a named category tied to a media type, read from XML records and saved or looked up
 * by name through blocking fetches. Save and ReadByName both call BusinessHelper.Fetch with
 * WaitForCompletion set, so each waits for the reply and passes the parsed document to this
 * object's Load.
 */
using System.Windows;
using System.Collections.Generic;
using System;
namespace Lifelong.BusinessTier
{
    using System;

    using System.ComponentModel;
    using System.Windows;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;

public 	class Category: BusinessObject
	{

		public Category()
		{
		}

		public Category(XElement record)
		{
			Read(record);
		}

		public override Guid Id
		{
			get
			{
				return this.CategoryId;
			}
			set
			{
				this.CategoryId = value;
			}
		}

		/// <summary>
		/// Starts as Unknown until Read or the setter assigns a type.
		/// </summary>
		private MediaItem.MediaTypes _mediaType = MediaItem.MediaTypes.Unknown;

		public override void Read(XElement record)
		{
			// The identity field is set directly, bypassing SetPropertyChanged, while the other
			// fields go through their setters. VendorType text is parsed with int.Parse, so a
			// non-numeric attribute throws a FormatException.
			_categoryId = GetValue(record.Attribute("CategoryId").Value, Guid.Empty);
			CategoryName = GetValue(record.Attribute("CategoryName").Value, string.Empty);
			VendorType = int.Parse(GetValue(record.Attribute("VendorType").Value, "0"));
			// The cast keeps any integer, including the -1 default, without checking that
			// MediaTypes defines it.
			MediaType = (MediaItem.MediaTypes)GetValue(record.Attribute("MediaType").Value, -1);
			base.Read(record);
		}

		public override void Save()
		{
			// IsChanged is not checked here, so every call sends the current fields and waits for
			// the reply.
			List<ObjectParameter> paramList = new List<ObjectParameter>();
			paramList.Add(ObjectParameter.GetObjectParameter("@CategoryId", CategoryId));
			paramList.Add(ObjectParameter.GetObjectParameter("@CategoryName", CategoryName));
			paramList.Add(ObjectParameter.GetObjectParameter("@MediaType", (int)MediaType));
			BusinessHelper.Fetch("[Categories_Save]", paramList, this, true);
		}

		public void ReadByName(string CategoryName, MediaItem.MediaTypes MediaType)
		{
			List<ObjectParameter> paramList = new List<ObjectParameter>();
			paramList.Add(ObjectParameter.GetObjectParameter("@CategoryName", CategoryName));
			paramList.Add(ObjectParameter.GetObjectParameter("@MediaType", (int)MediaType));
			// The requested name is stored before the call, so it is already set when Load runs on
			// the reply.
			this.CategoryName = CategoryName;
			BusinessHelper.Fetch("[Categories_ReadByCategoryNameAndMediaType]", paramList, this, true);
		}

		private Guid _categoryId;
		public Guid CategoryId
		{
			get
			{
				return _categoryId;
			}
			set
			{
				SetPropertyChanged("CategoryId", ref this._categoryId, ref value);
			}
		}
		private int _vendorType;
		public int VendorType
		{
			get
			{
				return _vendorType;
			}
			set
			{
				SetPropertyChanged("VendorType", ref this._vendorType, ref value);
			}
		}
		private string _categoryName;
		public string CategoryName
		{
			get
			{
				return _categoryName;
			}
			set
			{
				SetPropertyChanged("CategoryName", ref this._categoryName, ref value);
			}
		}

		public MediaItem.MediaTypes MediaType
		{
			get
			{
				return this._mediaType;
			}
			set
			{
				SetPropertyChanged("MediaType", ref this._mediaType, ref value);
			}
		}
	}
}
