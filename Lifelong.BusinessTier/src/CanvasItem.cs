/*
 * Describes one element placed on a design canvas as a bindable business object: its position,
 * size, layer order, rotation, opacity and type, plus links to a canvas, a media item and a
 * project. Records arrive as XML elements and pass through Read, which sets the identity field
 * directly and then lets ReadCopy assign every field through the property setters. Save and Delete
 * queue fire-and-forget calls through BusinessHelper.DoWork. ReadLastShapeForMediaItem instead
 * blocks on a synchronous fetch that loads the reply into this same object. The Height and Width
 * setters store only magnitudes.
 */
namespace Lifelong.BusinessTier
{
    using System;

    using System.Windows;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    public class CanvasItem : BusinessObject
    {
        /// <summary>
        /// These numbers are stored as integers: Save sends the cast value and ReadCopy casts the
        /// stored integer back. Changing an existing number would therefore change what already
        /// saved items mean.
        /// </summary>
        public enum DesignType
        {
            Unknown = 0,
            Background = 1,
            Image = 2,
            Text = 3,
            Frame = 4,
            Shape = 5,
            ColorStyle = 6,
            DrawShape = 7,
            ShapeStyle = 8
        }

        /// <summary>
        /// Uses implicit numbering, Normal as 0 and Stretched as 1, which ReadCopy casts from the
        /// record's integer.
        /// </summary>
        public enum StretchTypes
        {
            Normal,
            Stretched
        }
        #region Constructors
        public CanvasItem()
        {

        }

        public CanvasItem(XElement record)
        {
            Read(record);
        }
        #endregion

        #region Methods
        public override void Read(XElement record)
        {
            // The field is set directly, bypassing SetPropertyChanged, so when ReadCopy assigns
            // CanvasItemId again the property already holds the same value.
            _canvasItemId = GetValue(record.Attribute("CanvasItemId").Value, Guid.Empty);
            ReadCopy(record);
        }

        /// <summary>
        /// Assigns every field through its property setter, so each assignment goes through
        /// SetPropertyChanged; unlike Read, it does not preset the identity field. Every listed
        /// attribute must exist on the element, since reading Value on a missing attribute throws.
        /// </summary>
        public void ReadCopy(XElement record)
        {
            this.CanvasItemId = GetValue(record.Attribute("CanvasItemId").Value, Guid.Empty);
            this.CanvasItemLeft = GetValue(record.Attribute("CanvasItemLeft").Value, -1);
            this.CanvasItemTop = GetValue(record.Attribute("CanvasItemTop").Value, -1);
            // Height and Width pass through setters that take the absolute value, so a -1 read
            // here is stored as 1.
            this.Height = GetValue(record.Attribute("Height").Value, -1);
            this.Width = GetValue(record.Attribute("Width").Value, -1);
            // Casting an integer to an enum does not check it, so a stored 9 becomes an undefined
            // DesignType rather than failing.
            this.CanvasItemType = (DesignType)GetValue(record.Attribute("CanvasItemType").Value, 0);
            this.ZIndex = GetValue(record.Attribute("ZIndex").Value, -1);
            this.Rotate = GetValue(record.Attribute("Rotate").Value, 0);
            // Opacity passes 100 as its default, matching the field's initial value, while Rotate
            // passes 0.
            this.Opacity = GetValue(record.Attribute("Opacity").Value, 100);
            this.CanvasId = GetValue(record.Attribute("CanvasId").Value, Guid.Empty);
            this.MediaItemId = GetValue(record.Attribute("MediaItemId").Value, Guid.Empty);
            this.ProjectId = GetValue(record.Attribute("ProjectId").Value, Guid.Empty);
            this.ActionText = GetValue(record.Attribute("ActionText").Value, string.Empty);
            this.CanvasItemName = GetValue(record.Attribute("CanvasItemName").Value, string.Empty);
            this.Html = GetValue(record.Attribute("Html").Value, string.Empty);
            this.Stretch = (StretchTypes)GetValue(record.Attribute("Stretch").Value, 0);
            base.Read(record);
        }

        /// <summary>
        /// Saves the object using [CanvasItems_Save]
        /// </summary>
        public override void Save()
        {
            if (IsChanged)
            {
                List<ObjectParameter> paramList = new List<ObjectParameter>();
                paramList.Add(ObjectParameter.GetObjectParameter("@CanvasItemId", CanvasItemId));
                paramList.Add(ObjectParameter.GetObjectParameter("@CanvasItemLeft", CanvasItemLeft));
                paramList.Add(ObjectParameter.GetObjectParameter("@CanvasItemTop", CanvasItemTop));
                paramList.Add(ObjectParameter.GetObjectParameter("@Height", Height));
                paramList.Add(ObjectParameter.GetObjectParameter("@Width", Width));
                // The type is sent as its integer value, so it matches the numbering ReadCopy
                // casts from.
                paramList.Add(ObjectParameter.GetObjectParameter("@CanvasItemType", (int)CanvasItemType));
                paramList.Add(ObjectParameter.GetObjectParameter("@ZIndex", ZIndex));
                paramList.Add(ObjectParameter.GetObjectParameter("@Rotate", Rotate));
                paramList.Add(ObjectParameter.GetObjectParameter("@Opacity", Opacity));
                paramList.Add(ObjectParameter.GetObjectParameter("@CanvasId", CanvasId));
                paramList.Add(ObjectParameter.GetObjectParameter("@MediaItemId", MediaItemId));
                paramList.Add(ObjectParameter.GetObjectParameter("@ProjectId", ProjectId));
                paramList.Add(ObjectParameter.GetObjectParameter("@ActionText", ActionText));
                paramList.Add(ObjectParameter.GetObjectParameter("@CanvasItemName", CanvasItemName));
                paramList.Add(ObjectParameter.GetObjectParameter("@Html", Html));
                paramList.Add(ObjectParameter.GetObjectParameter("@Stretch", Stretch));
                BusinessHelper.DoWork("[CanvasItems_Save]", paramList, this);
                // Both flags are cleared as soon as the call is queued. If the call fails,
                // DoWork's completion handler sets IsChanged back to true but leaves IsNew false.
                IsChanged = false;
                IsNew = false;
            }
        }

        /// <summary>
        /// Reads based upon the last inserted shape for a MediaItemId.
        /// </summary>
        public void ReadLastShapeForMediaItem(Guid MediaItemId)
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            // The parameter shadows the MediaItemId property, so the argument is sent, not the
            // object's current value.
            paramList.Add(ObjectParameter.GetObjectParameter("@MediaItemId", MediaItemId));
            // Passing true makes BusinessHelper.Fetch call the service synchronously: this method
            // blocks until the reply arrives, then the reply is parsed and handed to this object's
            // Load.
            BusinessHelper.Fetch("[CanvasItems_ReadShape]", paramList, this, true);
        }
        /// <summary>
        /// Queues the delete for CanvasItemId and returns without waiting. A failed call only marks
        /// the object changed again, and its fields stay as they were.
        /// </summary>
        public void Delete()
        {
            List<ObjectParameter> paramList = new List<ObjectParameter>();
            paramList.Add(ObjectParameter.GetObjectParameter("@CanvasItemId", CanvasItemId));
            BusinessHelper.DoWork("[CanvasItems_Delete]", paramList, this);
        }
        #endregion


        #region Properties
        private Guid _canvasItemId;
        public Guid CanvasItemId
        {
            get
            {
                return _canvasItemId;
            }
            set
            {
                SetPropertyChanged("CanvasItemId", ref this._canvasItemId, ref value);
            }
        }
        public override System.Guid Id
        {
            get
            {
                return this.CanvasItemId;
            }
            set
            {
                CanvasItemId = value;
            }
        }
        private string _canvasItemName;
        public string CanvasItemName
        {
            get
            {
                return _canvasItemName;
            }
            set
            {
                SetPropertyChanged("CanvasItemName", ref this._canvasItemName, ref value);
            }
        }
        private Guid _canvasId;
        public Guid CanvasId
        {
            get
            {
                return _canvasId;
            }
            set
            {
                SetPropertyChanged("CanvasId", ref this._canvasId, ref value);
            }
        }
        private Guid _mediaItemId;
        public Guid MediaItemId
        {
            get
            {
                return _mediaItemId;
            }
            set
            {
                SetPropertyChanged("MediaItemId", ref this._mediaItemId, ref value);
            }
        }
        private StretchTypes _stretch;
        public StretchTypes Stretch
        {
            get
            {
                return _stretch;
            }
            set
            {
                SetPropertyChanged("Stretch", ref this._stretch, ref value);
            }
        }
        /// <summary>
        /// Unset positions, layer order, rotation and sizes start at int.MinValue, which differs
        /// from the -1 that ReadCopy passes as a default, so an object that was never read keeps
        /// this marker.
        /// </summary>
        private int _canvasItemLeft = int.MinValue;
        public int CanvasItemLeft
        {
            get
            {
                return _canvasItemLeft;
            }
            set
            {
                SetPropertyChanged("CanvasItemLeft", ref this._canvasItemLeft, ref value);
            }
        }
        private int _canvasItemTop = int.MinValue;
        public int CanvasItemTop
        {
            get
            {
                return _canvasItemTop;
            }
            set
            {
                SetPropertyChanged("CanvasItemTop", ref this._canvasItemTop, ref value);
            }
        }
        /// <summary>
        /// The initializer writes the field directly, so this negative start value is not turned
        /// positive by the setter's Math.Abs.
        /// </summary>
        private double _height = int.MinValue;
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                // A negative input is stored as its magnitude before SetPropertyChanged sees it,
                // e.g. -40.5 becomes 40.5.
                value = Math.Abs(value);
                SetPropertyChanged("Height", ref this._height, ref value);
            }
        }
        private double _width = int.MinValue;
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Same rule as Height: -12 is stored as 12.
                value = Math.Abs(value);
                SetPropertyChanged("Width", ref this._width, ref value);
            }
        }
        private DesignType _canvasItemType;
        public DesignType CanvasItemType
        {
            get
            {
                return _canvasItemType;
            }
            set
            {
                SetPropertyChanged("CanvasItemType", ref this._canvasItemType, ref value);
            }
        }
        private int _zIndex = int.MinValue;
        public int ZIndex
        {
            get
            {
                return _zIndex;
            }
            set
            {
                SetPropertyChanged("ZIndex", ref this._zIndex, ref value);
            }
        }
        private int _rotate = int.MinValue;
        public int Rotate
        {
            get
            {
                return _rotate;
            }
            set
            {
                SetPropertyChanged("Rotate", ref this._rotate, ref value);
            }
        }
        private int _opacity = 100;
        public int Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                SetPropertyChanged("Opacity", ref this._opacity, ref value);
            }
        }
        private String _actionText;
        public String ActionText
        {
            get
            {
                return _actionText;
            }
            set
            {
                SetPropertyChanged("ActionText", ref this._actionText, ref value);
            }
        }
        private String _html;
        public String Html
        {
            get
            {
                return _html;
            }
            set
            {
                SetPropertyChanged("Html", ref _html, ref value);
            }
        }
        private System.Guid _projectId; 
        public System.Guid ProjectId
        {
            get
            {
                return _projectId;
            }
            set
            {
                SetPropertyChanged("ProjectId", ref this._projectId, ref value);
            }
        }
        #endregion
    }
}
