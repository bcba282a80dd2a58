/*
 * Loads the canvas items, media items and page canvas sections for the current project and raises
 * Loaded when all three finish. Assigning a different Project saves the open designer first, then
 * fetches the new project's data. Fetch also uses UIHelper.MarginId and the current product, which
 * must be set.
 */
using System;
using System.Collections.Generic;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.Designer;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight
{
    public class ProjectObjects
    {
        Project _project;

        public Project Project
        {
            get { return _project; }
            set
            {
                // Assigning the same project does nothing, and saving before the switch keeps the
                // designer's edits on the old project. Setting null saves and clears the project
                // without fetching, leaving the old collections in place.
                if (_project != value)
                {
                    if (UIHelper.Designer != null)
                        UIHelper.Designer.Save();

                    _project = value;

                    if (_project != null)
                        Fetch();
                }
            }
        }

        public CanvasItems CanvasItems;
        public MediaItems MediaItems;
        public PageCanvasSections PageCanvasSections;

        public bool IsLoaded;

        public event EventHandler Loaded;

        public void Fetch()
        {
            IsLoaded = false;

            // Clearing drops collections from a previous Fetch, so only the three created here are
            // waited on.
            LoadableObjects.Clear();
            PageCanvasSections = new PageCanvasSections();
            CanvasItems = new CanvasItems();
            MediaItems = new MediaItems();

            CanvasItems.Loaded += new EventHandler(Item_Loaded);
            MediaItems.Loaded += new EventHandler(Item_Loaded);
            PageCanvasSections.Loaded += new EventHandler(Item_Loaded);

            LoadableObjects.Add(CanvasItems);
            LoadableObjects.Add(MediaItems);
            LoadableObjects.Add(this.PageCanvasSections);

            CanvasItems.ReadByProjectId(this.Project.ProjectId);
            MediaItems.ReadByProjectId(this.Project.ProjectId);

            this.PageCanvasSections.ReadByMarginIdAndProductId(UIHelper.MarginId, UIHelper.CurrentProduct.ProductId);
        }

        /// <summary>
        /// Returns while any tracked collection still reports loading; otherwise it marks the data
        /// loaded and raises Loaded.
        /// </summary>
        void Item_Loaded(object sender, EventArgs e)
        {
            foreach (var item in LoadableObjects)
            {
                if (item.CheckLoading())
                    return;
            }

            IsLoaded = true;

            if (Loaded != null)
                Loaded(this, null);
        }
        public List<ILoadable> LoadableObjects = new List<ILoadable>();
    }
}
