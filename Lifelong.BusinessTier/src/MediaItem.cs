/*
 * Represents media records of the kinds listed in MediaTypes, and splits a loaded set of them into
 * groups of four. MediaItem reads its fields from XElement attributes and saves them through
 * MediaItems_Save, and it implements IImageSave so FileSender can take its id as the upload token
 * and store the file hash through SetHash. MediaItemGroup exposes up to four items as numbered id
 * and visibility properties, while MediaItems builds those groups lazily from its loaded items and
 * runs the list queries. A non-empty Hash serves as the file key, with MediaItemId as the
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// As FileSender.ImageMetaInfo, GetId supplies the token, SetHash receives the full-file hash
    /// and Save stores it after a successful finish.
    /// </summary>
    public class MediaItem : BusinessObject, IImageSave
    {
        private Guid _mediaItemId;
        private string _keywords = string.Empty;
        private Guid _categoryId;
        private string _mediaName = string.Empty;
        private MediaTypes _mediaType = MediaTypes.Unknown;
        private string _effect = string.Empty;
        private string _hash = string.Empty;
        private int _fileSize;
        private int _height;
        private int _width;
        private bool _isAdded;
        private bool _isAdmin;

        /// <summary>
        /// Stored as its integer value; Read casts the stored number back and uses -1, Unknown,
        /// when GetValue falls back to its default.
        /// </summary>
        public enum MediaTypes
        {
            Unknown = -1,
            Clipart = 0,
            Background = 1,
            Frames = 2,
            ProjectThemes = 3,
            Text = 4,
            Photo = 5,
            ColorStyle = 6,
            ReflectionClipart = 7,
            StationaryThemeSelectionImages = 8,
            CandleThemeSelectionImages = 9,
            PortraitPanelSelectionImages = 10,
            CasketPanelThemeSelectionImages = 11,
            Shape = 12,
            AIStory = 13,
            StickyNotes = 14,
            CMap = 15
        }

        public MediaItem() { }

        public MediaItem(XElement record)
        {
            Read(record);
        }

        public override Guid Id
        {
            get
            {
                return MediaItemId;
            }
            set
            {
                MediaItemId = value;
            }
        }

        /// <summary>
        /// Every attribute read here must exist on the record, since Value is read on each before
        /// GetValue runs. Height and Width are not read, and the MediaType cast accepts any
        /// integer, so a number outside the enum stays an unnamed MediaTypes value.
        /// </summary>
        public override void Read(XElement record)
        {
            MediaItemId = GetValue(record.Attribute("MediaItemId").Value, Guid.Empty);
            Keywords = GetValue(record.Attribute("Keywords").Value, string.Empty);
            CategoryId = GetValue(record.Attribute("CategoryId").Value, Guid.Empty);
            MediaName = GetValue(record.Attribute("MediaName").Value, string.Empty);
            MediaType = (MediaTypes)GetValue(record.Attribute("MediaType").Value, -1);
            FileSize = GetValue(record.Attribute("FileSize").Value, 0);
            Effect = GetValue(record.Attribute("Effect").Value, string.Empty);
            IsAdded = GetValue(record.Attribute("IsAdded").Value, false);
            Hash = GetValue(record.Attribute("Hash").Value, string.Empty);
            IsAdmin = GetValue(record.Attribute("IsAdmin").Value, false);

            base.Read(record);
        }

        /// <summary>
        /// Sends eight fields; FileSize, IsAdded, Height and Width are not passed to
        /// MediaItems_Save. Nothing is sent unless IsChanged is true.
        /// </summary>
        public override void Save()
        {
            if (IsChanged)
            {
                List<ObjectParameter> parmList = new List<ObjectParameter>();
                parmList.Add(ObjectParameter.GetObjectParameter("@MediaItemId", MediaItemId));
                parmList.Add(ObjectParameter.GetObjectParameter("@Keywords", Keywords));
                parmList.Add(ObjectParameter.GetObjectParameter("@CategoryId", CategoryId));
                parmList.Add(ObjectParameter.GetObjectParameter("@MediaName", MediaName));
                parmList.Add(ObjectParameter.GetObjectParameter("@MediaType", MediaType));
                parmList.Add(ObjectParameter.GetObjectParameter("@Effect", Effect));
                parmList.Add(ObjectParameter.GetObjectParameter("@Hash", Hash));
                parmList.Add(ObjectParameter.GetObjectParameter("@IsAdmin", IsAdmin));

                BusinessHelper.DoWork("[MediaItems_Save]", parmList, this);
                IsChanged = false;
            }
        }

        /// <summary>
        /// Wait goes straight to Fetch; ReadById() and ReadByIdAsync() make this same call with
        /// true and false.
        /// </summary>
        public void ReadById(bool Wait)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MediaItemId", MediaItemId));

            this.Fetch("[MediaItems_ReadById]", parmList, Wait);
        }

        public void ReadById()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MediaItemId", MediaItemId));

            this.Fetch("[MediaItems_ReadById]", parmList, true);
        }

        public void ReadByIdAsync()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MediaItemId", MediaItemId));

            this.Fetch("[MediaItems_ReadById]", parmList, false);
        }

        public Guid GetId()
        {
            return this.MediaItemId;
        }

        /// <summary>
        /// Returns FileKey: the hash when one is set, otherwise the id as a string.
        /// </summary>
        public string GetKey()
        {
            return FileKey;
        }

        /// <summary>
        /// Called by FileSender.FinishUpload with the full-file hash; it goes through the Hash
        /// setter, so the same character replacement applies.
        /// </summary>
        public void SetHash(string Hash)
        {
            this.Hash = Hash;
        }

        /// <summary>
        /// CustomerId defaults to null, and a null is then passed as the parameter value; the
        /// item's fields are left unchanged.
        /// </summary>
        public void Delete(Guid? CustomerId = null)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@MediaItemId", this.MediaItemId));
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));

            BusinessHelper.DoWork("[MediaItems_Delete]", parmList, this);
        }

        public string Hash
        {
            get
            {
                return _hash;
            }
            set 
            {
                // Replaces / : ? < > | with an underscore, so a:b/c? becomes a_b_c_ and FileKey
                // never contains these characters. A null value throws, since Replace is called on
                // it.
                value = value.Replace("/", "_").Replace(":", "_").Replace("?", "_")
                    .Replace("<", "_").Replace(">", "_").Replace("|", "_");

                SetPropertyChanged("Hash", ref _hash, ref value);
            }
        }

        public Guid MediaItemId
        {
            get
            {
                return _mediaItemId;
            }
            set
            {
                SetPropertyChanged("MediaItemId", ref _mediaItemId, ref value);
            }
        }

        public MediaTypes MediaType
        {
            get
            {
                return _mediaType;
            }
            set
            {
                SetPropertyChanged("MediaType", ref _mediaType, ref value);
            }
        }

        public Guid CategoryId
        {
            get
            {
                return _categoryId;
            }
            set
            {
                SetPropertyChanged("CategoryId", ref _categoryId, ref value);
            }
        }

        public string Keywords
        {
            get
            {
                return _keywords;
            }
            set
            {
                SetPropertyChanged("Keywords", ref _keywords, ref value);
            }
        }

        public string Effect
        {
            get
            {
                return _effect;
            }
            set
            {
                SetPropertyChanged("Effect", ref _effect, ref value);
            }
        }


        public string MediaName
        {
            get
            {
                return _mediaName;
            }
            set
            {
                SetPropertyChanged("MediaName", ref _mediaName, ref value);
            }
        }

        public int FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                SetPropertyChanged("FileSize", ref _fileSize, ref value);
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                SetPropertyChanged("Height", ref _height, ref  value);
            }
        }

        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                SetPropertyChanged("Width", ref _width, ref value);
            }
        }

        public bool IsAdded
        {
            get
            {
                return _isAdded;
            }
            set
            {
                SetPropertyChanged("IsAdded", ref _isAdded, ref value);
            }
        }

        public bool IsAdmin
        {
            get
            {
                return _isAdmin;
            }
            set
            {
                SetPropertyChanged("IsAdmin", ref _isAdmin, ref value);
            }
        }

        /// <summary>
        /// A non-empty Hash is the key; otherwise MediaItemId.ToString() is used.
        /// </summary>
        public string FileKey
        {
            get
            {
                if (!string.IsNullOrEmpty(Hash))
                {
                    return Hash;
                }
                return MediaItemId.ToString();
            }
        }
    }

    /// <summary>
    /// MediaItems fills each group with one to four items; the numbered properties read slots 0 to
    /// 3 and return Guid.Empty for a slot that holds nothing.
    /// </summary>
    public class MediaItemGroup : List<MediaItem>
    {
        public Guid MediaItemId1
        {
            get
            {
                if (this.Count > 0)
                {
                    return this[0].MediaItemId;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        public Guid MediaItemId2
        {
            get
            {
                if (this.Count > 1)
                {
                    return this[1].MediaItemId;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        public Guid MediaItemId3
        {
            get
            {
                if (this.Count > 2)
                {
                    return this[2].MediaItemId;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        public Guid MediaItemId4
        {
            get
            {
                if (this.Count > 3)
                {
                    return this[3].MediaItemId;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// 0 when the slot holds an item and 1 when it is empty; a group of three gives 0, 0, 0 and
        /// 1 for slots 1 to 4.
        /// </summary>
        public int MediaItemVisibility1
        {
            get
            {
                if (this.Count > 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        public int MediaItemVisibility2
        {
            get
            {
                if (this.Count > 1)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
        public int MediaItemVisibility3
        {
            get
            {
                if (this.Count > 2)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
        public int MediaItemVisibility4
        {
            get
            {
                if (this.Count > 3)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
    }

    /// <summary>
    /// Caches the groups in _mediaItemGroups; LoadObject clears that cache for each record loaded,
    /// so the next read rebuilds it from the whole list.
    /// </summary>
    public class MediaItems : CollectionBase<MediaItem>
    {
        private List<MediaItemGroup> _mediaItemGroups;

        public override MediaItem LoadObject(XElement record)
        {
            MediaItem mediaItem = new MediaItem(record);
            // Clearing here discards groups built before a fetch as new records arrive.
            this.MediaItemGroups = null;
            return mediaItem;
        }

        public void ReadByProjectId(Guid ProjectId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@ProjectId", ProjectId));

            this.Fetch("[MediaItems_ReadByProjectId]", parmList);
        }

        /// <summary>
        /// Built on first read by walking the list in steps of four: 10 items give groups of 4, 4
        /// and 2, and an empty collection gives an empty list. Changes that do not pass through
        /// LoadObject leave the cached groups as they were until the setter is given null.
        /// </summary>
        public List<MediaItemGroup> MediaItemGroups
        {
            get
            {
                if (_mediaItemGroups == null)
                {
                    _mediaItemGroups = new List<MediaItemGroup>();

                    for (int i = 0; i < this.Count(); i += 4)
                    {
                        MediaItemGroup mg = new MediaItemGroup();
                        mg.Add(this[i]);
                        if (i + 1 < this.Count())
                        {
                            mg.Add(this[i + 1]);
                        }
                        if (i + 2 < this.Count())
                        {
                            mg.Add(this[i + 2]);
                        }
                        if (i + 3 < this.Count())
                        {
                            mg.Add(this[i + 3]);
                        }
                        _mediaItemGroups.Add(mg);
                    }
                }
                return _mediaItemGroups;
            }
            set
            {
                _mediaItemGroups = value;
            }
        }

        /// <summary>
        /// Returns the loaded item with this id, or a new MediaItem holding only the id when none
        /// matches; that new item is not added to the collection.
        /// </summary>
        public MediaItem GetById(Guid MediaItemId)
        {
            MediaItem mediaItem = this.Where(m => m.MediaItemId == MediaItemId).FirstOrDefault();
            if (mediaItem == null)
            {
                mediaItem = new MediaItem();
                mediaItem.MediaItemId = MediaItemId;
            }
            return mediaItem;
        }

        /// <summary>
        /// CategoryId and CustomerId are sent only when not Guid.Empty, so an empty id leaves that
        /// parameter out of the call; MediaType is sent as its integer value, e.g. Photo as 5.
        /// </summary>
        public void ReadBySearch(string Keyword, Guid CategoryId, MediaItem.MediaTypes MediaType, Guid CustomerId, bool IsMyMode)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@Keywords", Keyword));
            parmList.Add(ObjectParameter.GetObjectParameter("@MediaType", (int)MediaType));
            if (CategoryId != Guid.Empty)
            {
                parmList.Add(ObjectParameter.GetObjectParameter("@CategoryId", CategoryId));
            }
            if (CustomerId != Guid.Empty)
            {
                parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            }
            parmList.Add(ObjectParameter.GetObjectParameter("@IsMyMode", IsMyMode));

            this.Fetch("[MediaItems_ReadBySearch]", parmList);
        }

        /// <summary>
        /// Fetches with the keyword as the only parameter, replacing what the collection loads.
        /// </summary>
        public void ReadByKeyword(string Keyword)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@Keywords", Keyword));

            this.Fetch("[MediaItems_ReadByKeywords]", parmList);
        }
    }
}
