namespace Lifelong.BusinessTier
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Xml.Linq;

    /// <summary>
    /// Base for lists filled from a stored-procedure result. Subclasses turn each "object" element
    /// into an item; observers added through AddLoadHandler run once loading ends.
    /// </summary>
    public abstract class CollectionBase<T> : ObservableCollection<T>, ILoadable
    {
        private bool _isLoading = true;
        public List<ILoadHandler> LoadObservers = new List<ILoadHandler>();
        public abstract T LoadObject(XElement record);

        public event EventHandler Loaded;

        #region properties
        /// <summary>
        /// True when any item reports a change. Every item must be a BusinessObject, because a null
        /// result from the cast would throw here.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                foreach (T child in this)
                {
                    BusinessObject businessObject = child as BusinessObject;
                    if (businessObject.IsChanged)
                        return true;
                }
                return false;
            }
        }
        #endregion

        public virtual void ReadById(int Id)
        {
        }

        public bool CheckLoading()
        {
            return _isLoading;
        }

        public bool DoSave()
        {
            return IsChanged;
        }

        /// <summary>
        /// Collects errors only from changed items, so untouched items with invalid data add
        /// nothing.
        /// </summary>
        public List<string> GetErrors()
        {
            List<String> result = new List<String>();
            foreach (T child in this)
            {
                BusinessObject businessObject = (BusinessObject)(object)child;
                if (businessObject.IsChanged)
                {
                    foreach (string err in businessObject.GetErrors())
                    {
                        result.Add(err);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the loading flag again before the request, so handlers added while the fetch runs
        /// wait for NotifyObservers instead of running at once.
        /// </summary>
        public void Fetch(string spName, List<ObjectParameter> parms)
        {
            _isLoading = true;
            BusinessHelper.Fetch(spName, parms, this);
        }

        #region ILoadable Members

        public void Load(XDocument document)
        {
            try
            {
                if (document != null)
                {
                    // Replaces the earlier contents; a null document leaves the items as they were
                    // but still ends loading.
                    Clear();

                    foreach (XElement node in document.Descendants("object"))
                    {
                        Add(LoadObject(node));
                    }
                }

                // The flag is cleared and observers told even when the document is null, so
                // waiting handlers always run once a load completes.
                _isLoading = false;
                NotifyObservers();
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                // A record that fails to read ends the load with the items read before it.
                if (_isLoading)
                {
                    _isLoading = false;
                    NotifyObservers();
                }
            }
        }

        public void Load(int value)
        {
        }

        public void Load(double value)
        {
        }


        /// <summary>
        /// A handler added after loading runs at once and also stays in the list, so a later Fetch
        /// and Load runs it again. Loaded is raised here only when the data is already in.
        /// </summary>
        public void AddLoadHandler(ILoadHandler observer)
        {
            //add observer
            LoadObservers.Add(observer);
            //if possible run method now
            if (_isLoading == false)
            {
                observer.Execute(this);
            }
            if (_isLoading == false && Loaded != null)
            {
                Loaded(this, null);
            }
        }

        public void NotifyObservers()
        {
            // Each completed load lowers the shared operation count by one, so each fetch must end
            // in exactly one NotifyObservers call.
            System.Threading.Interlocked.Decrement(ref BusinessHelper.CurrentOperations);
            foreach (ILoadHandler observer in LoadObservers)
            {
                observer.Execute(this);
            }
            if (Loaded != null)
            {
                Loaded(this, null);
            }
        }

        #endregion
    }
}
