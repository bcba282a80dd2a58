/*
 * Loads the customer-wide lookup data the publisher UI needs (pages, canvases, products,
 * categories, margins, shape items, field captions) and reports when it is ready. Fetch builds
 * fresh collections, registers five of them as tracked loadables and starts every read. Each
 * tracked collection's Loaded event runs Item_Loaded, which raises this object's Loaded once none
 * of them still reports loading. A single shared instance is reached through Default.
 */
using System;
using System.Collections.Generic;
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;

namespace Lifelong.Silverlight
{
    public class BaseObjects
    {
        public Pages Pages;
        public Products Products;
        public PageCanvases PageCanvases;
        public Categories Categories;
        public CanvasItems ShapeCanvasItems;
        public PersonFieldCaptions PersonFieldCaptions;
        public Margins Margins;

        public bool IsLoaded;

        public event EventHandler Loaded;


        /// <summary>
        /// Every read takes its ids from UIHelper.CurrentCustomer, so a current customer must be
        /// set before calling.
        /// </summary>
        public void Fetch(Guid CustomerId)
        {
            Pages = new Pages();
            PageCanvases = new PageCanvases();
            Products = new Products();
            Categories = new Categories();
            ShapeCanvasItems = new CanvasItems();
            PersonFieldCaptions = new PersonFieldCaptions();
            Margins = new Margins();

            // Only these five collections signal completion; ShapeCanvasItems and
            // PersonFieldCaptions are read too, but Loaded does not wait for them.
            Pages.Loaded += new EventHandler(Item_Loaded);
            PageCanvases.Loaded += new EventHandler(Item_Loaded);
            Products.Loaded += new EventHandler(Item_Loaded);
            Categories.Loaded += new EventHandler(Item_Loaded);
            Margins.Loaded += new EventHandler(Item_Loaded);

            LoadableObjects.Add(Pages);
            LoadableObjects.Add(PageCanvases);
            LoadableObjects.Add(Products);
            LoadableObjects.Add(Margins);
            LoadableObjects.Add(Categories);

            Categories.ReadAll();
            Pages.ReadByCustomerId(UIHelper.CurrentCustomer.CustomerId);
            PersonFieldCaptions.ReadByCustomerId(UIHelper.CurrentCustomer.CustomerId);
            ShapeCanvasItems.ReadAllShapes();
            Products.ReadByCustomerId(UIHelper.CurrentCustomer.CustomerId, UIHelper.CurrentCustomer.IsAdmin);
            PageCanvases.ReadAll();
            Margins.ReadByCustomer(UIHelper.CurrentCustomer.CustomerId);
        }

        /// <summary>
        /// Runs each time a tracked collection completes and returns as soon as one still reports
        /// loading. With five tracked, the earlier completions find another still loading and
        /// return, and only a call that finds all five done sets IsLoaded and raises Loaded with
        /// null event args.
        /// </summary>
        void Item_Loaded(object sender, EventArgs e)
        {
            foreach (var item in LoadableObjects)
            {
                if (item.CheckLoading())
                    return;
            }

            this.IsLoaded = true;

            if (Loaded != null)
                Loaded(this, null);
        }


        private static BaseObjects _default;
        /// <summary>
        /// Created on first access and reused afterwards, so all callers share one set of loaded
        /// collections.
        /// </summary>
        public static BaseObjects Default
        {
            get
            {
                if (_default == null) _default = new BaseObjects();
                return _default;
            }
        }

        public List<ILoadable> LoadableObjects = new List<ILoadable>();
    }
}
