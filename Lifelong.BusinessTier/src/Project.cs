using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lifelong.BusinessTier
{
    /// <summary>
    /// A design of one product: a master theme (no customer), a theme in a customer's library (no
    /// person) or a person's project. Its canvas items are kept by CanvasItem; the project keeps
    /// the border chosen for each page canvas.
    /// </summary>
    public class Project : BusinessObject
    {
        private Guid _projectId;
        private Guid _categoryId;
        private Guid _productId;
        private Guid _customerId;
        private Guid _personId;
        private string _projectName = string.Empty;
        private bool _isAdded;
        /// <summary>
        /// "pageCanvasId=border;pageCanvasId=border", one pair per canvas that has a border.
        /// </summary>
        private string _borders = string.Empty;

        public Project() { }

        public Project(XElement record)
        {
            Read(record);
        }

        public override Guid Id
        {
            get { return ProjectId; }
            set { ProjectId = value; }
        }

        public override void Read(XElement record)
        {
            ProjectId = GetValue(record.Attribute("ProjectId").Value, Guid.Empty);
            CategoryId = GetValue(record.Attribute("CategoryId").Value, Guid.Empty);
            ProductId = GetValue(record.Attribute("ProductId").Value, Guid.Empty);
            CustomerId = GetValue(record.Attribute("CustomerId").Value, Guid.Empty);
            PersonId = GetValue(record.Attribute("PersonId").Value, Guid.Empty);
            ProjectName = GetValue(record.Attribute("ProjectName").Value, string.Empty);
            IsAdded = GetValue(record.Attribute("IsAdded").Value, false);
            _borders = GetValue(record.Attribute("Borders").Value, string.Empty);
            base.Read(record);
        }

        public override void Save()
        {
            if (IsChanged)
            {
                BusinessHelper.DoWork("[Projects_Save]", GetSaveParameters(), this);
                IsChanged = false;
            }
        }

        /// <summary>
        /// Saves this project and waits for it, then has the service copy the content (canvas
        /// items, borders) of the source project into it. Loaded is raised when the copy has been
        /// read back. The save's answer goes to a scratch object, so only the copy raises Loaded.
        /// </summary>
        public void SaveCopy(Guid sourceProjectId)
        {
            BusinessHelper.Fetch("[Projects_Save]", GetSaveParameters(), new Project(), true);
            IsChanged = false;

            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@ProjectId", ProjectId));
            parmList.Add(ObjectParameter.GetObjectParameter("@SourceProjectId", sourceProjectId));

            this.Fetch("[Projects_SaveCopy]", parmList);
        }

        /// <summary>
        /// Has the service copy the text of the source project (a text layout) into this project.
        /// </summary>
        public void SaveText(Guid sourceProjectId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@ProjectId", ProjectId));
            parmList.Add(ObjectParameter.GetObjectParameter("@SourceProjectId", sourceProjectId));

            BusinessHelper.DoWork("[Projects_SaveText]", parmList, this);
        }

        /// <summary>
        /// Reads the project asynchronously; Loaded is raised when it is in.
        /// </summary>
        public void ReadByProjectId(Guid projectId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@ProjectId", projectId));

            this.Fetch("[Projects_ReadByProjectId]", parmList);
        }

        public void Delete()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@ProjectId", ProjectId));

            BusinessHelper.DoWork("[Projects_Delete]", parmList, this);
        }

        /// <summary>
        /// The border chosen for the page canvas, or an empty string when none was chosen.
        /// </summary>
        public string GetBorder(Guid pageCanvasId)
        {
            string key = pageCanvasId.ToString();
            foreach (string pair in _borders.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int split = pair.IndexOf('=');
                if (split > 0 && pair.Substring(0, split) == key)
                {
                    return pair.Substring(split + 1);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps the border for the page canvas and saves the project at once.
        /// </summary>
        public void SetBorder(Guid pageCanvasId, string border)
        {
            string key = pageCanvasId.ToString();
            List<string> pairs = new List<string>();
            foreach (string pair in _borders.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!pair.StartsWith(key + "="))
                {
                    pairs.Add(pair);
                }
            }

            pairs.Add(key + "=" + border);
            string borders = string.Join(";", pairs.ToArray());
            SetPropertyChanged("Borders", ref _borders, ref borders);
            Save();
        }

        private List<ObjectParameter> GetSaveParameters()
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@ProjectId", ProjectId));
            parmList.Add(ObjectParameter.GetObjectParameter("@CategoryId", CategoryId));
            parmList.Add(ObjectParameter.GetObjectParameter("@ProductId", ProductId));
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", CustomerId));
            parmList.Add(ObjectParameter.GetObjectParameter("@PersonId", PersonId));
            parmList.Add(ObjectParameter.GetObjectParameter("@ProjectName", ProjectName));
            parmList.Add(ObjectParameter.GetObjectParameter("@Borders", _borders));
            return parmList;
        }

        public Guid ProjectId
        {
            get { return _projectId; }
            set { SetPropertyChanged("ProjectId", ref _projectId, ref value); }
        }

        public Guid CategoryId
        {
            get { return _categoryId; }
            set { SetPropertyChanged("CategoryId", ref _categoryId, ref value); }
        }

        public Guid ProductId
        {
            get { return _productId; }
            set { SetPropertyChanged("ProductId", ref _productId, ref value); }
        }

        /// <summary>
        /// Empty for a master theme.
        /// </summary>
        public Guid CustomerId
        {
            get { return _customerId; }
            set { SetPropertyChanged("CustomerId", ref _customerId, ref value); }
        }

        /// <summary>
        /// Empty for a theme of a customer's library.
        /// </summary>
        public Guid PersonId
        {
            get { return _personId; }
            set { SetPropertyChanged("PersonId", ref _personId, ref value); }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set { SetPropertyChanged("ProjectName", ref _projectName, ref value); }
        }

        /// <summary>
        /// For a master theme: whether the customer has already added it to the library.
        /// </summary>
        public bool IsAdded
        {
            get { return _isAdded; }
            set { SetPropertyChanged("IsAdded", ref _isAdded, ref value); }
        }
    }

    /// <summary>
    /// A list of projects: a person's projects, or the themes of a product in one category.
    /// </summary>
    public class Projects : CollectionBase<Project>
    {
        public override Project LoadObject(XElement record)
        {
            return new Project(record);
        }

        public void ReadByPerson(Guid personId)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@PersonId", personId));

            Fetch("[Projects_ReadByPerson]", parmList);
        }

        /// <summary>
        /// In my-theme mode the customer's own themes, otherwise the master themes, which belong
        /// to no customer.
        /// </summary>
        public void ReadByProductIdAndCategoryId(Guid productId, Guid categoryId, Guid customerId, bool myThemeMode)
        {
            List<ObjectParameter> parmList = new List<ObjectParameter>();
            parmList.Add(ObjectParameter.GetObjectParameter("@ProductId", productId));
            parmList.Add(ObjectParameter.GetObjectParameter("@CategoryId", categoryId));
            parmList.Add(ObjectParameter.GetObjectParameter("@CustomerId", myThemeMode ? customerId : Guid.Empty));

            Fetch("[Projects_ReadByProductIdAndCategoryId]", parmList);
        }
    }
}
