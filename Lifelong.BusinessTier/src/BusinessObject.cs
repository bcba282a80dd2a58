/*
 * Base class for persisted business objects: it tracks changed and new state, records which
 * properties changed, collects per-property validation errors, and loads its state from XML or
 * numeric results that come back from fetches. Property setters route through SetPropertyChanged,
 * which updates the backing field, may record the value in ChangedItems, marks the object changed
 * and raises PropertyChanged. The fetch methods set the loading flag. A Load overload then applies
 * the result, clears the flag and raises Loaded. CheckSave sees only errors that the
 * IDataErrorInfo indexer has already placed in ErrorList, so properties must be queried before
 * that check reflects them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.ComponentModel;

namespace Lifelong.BusinessTier
{
    public abstract class BusinessObject : INotifyPropertyChanged, ISaveable, ILoadable, IDataErrorInfo
    {
        public abstract Guid Id { get; set; }

        /// <summary>
        /// Starts true so a newly constructed object counts as changed and DoSave returns true for
        /// it; Read clears it.
        /// </summary>
        private bool _isChanged = true;

        private bool _isNew = true;
        public List<ILoadHandler> LoadObservers = new List<ILoadHandler>();

        /// <summary>
        /// Maps a property name to its current error message; the indexer adds and removes entries,
        /// and CheckSave and GetErrors read them.
        /// </summary>
        public Dictionary<string, string> ErrorList = new Dictionary<string, string>();

        /// <summary>
        /// Property name to the last assigned value, written only by the four-argument
        /// SetPropertyChanged when its Save flag is true; no shown code removes entries.
        /// </summary>
        public Dictionary<string, object> ChangedItems = new Dictionary<string, object>();

        private DateTime? _createdDate;

        private DateTime? _modifiedDate;

        private string _lastError = "";

        private bool _isLoading = false;
        private string _type;

        private bool _isSelected = false;
        public string ObjectName = "";

        #region Observable stuff
        
        private bool _isFullyRead = false;

        public BusinessObject()
        {
        }

        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set
            {
                SetPropertyChanged("CreatedDate", ref _createdDate, ref value);
            }
        }

        public DateTime? ModifiedDate
        {
            get { return _modifiedDate; }
            set
            {
                SetPropertyChanged("ModifiedDate", ref _modifiedDate, ref value);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Passes false so selection toggles stay out of ChangedItems, though they still
                // mark the object changed and raise PropertyChanged.
                SetPropertyChanged("IsSelected", ref _isSelected, ref value, false);
            }
        }

        public bool IsChanged
        {
            get { return _isChanged; }
            // Plain setter: assigning here raises no notification and records nothing in
            // ChangedItems.
            set { _isChanged = value; }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        public bool IsFullyRead { get { return _isFullyRead; } }

        public string ObjectType
        {
            get
            {
                if (this._type == null)
                {
                    // Cached on first access; holds the namespace-qualified name of the most
                    // derived runtime type, not BusinessObject.
                    this._type = this.GetType().ToString();
                }

                return this._type;
            }
        }

        public virtual bool DoSave()
        {
            if (IsChanged)
            {
                return true;
            }

            return false;
        }

        public enum SaveState
        {
            NotChanged = 1,
            BusinessLogicErrors = 2,
            Saved = 3,
        }

        /// <summary>
        /// Errors take precedence over change state, so an unchanged object with any ErrorList
        /// entry still reports BusinessLogicErrors. This only classifies; nothing is saved.
        /// </summary>
        public SaveState CheckSave()
        {
            if (this.ErrorList.Count > 0)
            {
                return SaveState.BusinessLogicErrors;
            }

            if (!IsChanged)
            {
                return SaveState.NotChanged;
            }

            return SaveState.Saved;
        }

        /// <summary>
        /// Ignores the parent key and saves just this object unless a derived class overrides it.
        /// </summary>
        public virtual void SaveAll(Guid ParentKey)
        {
            SaveAll();
        }

        public virtual void SaveAll()
        {
            Save();
        }

        /// <summary>
        /// Empty here, so SaveAll does nothing unless a derived class overrides Save.
        /// </summary>
        public virtual void Save()
        {
        }


        public event EventHandler Loaded;

        /// <summary>
        /// True between a Fetch or credit call and the Load overload that handles its result.
        /// </summary>
        public bool CheckLoading()
        {
            return _isLoading;
        }

        /// <summary>
        /// Each GetValue overload treats the literal text {null} as a missing field and returns the
        /// default. Any other text goes to the type's parser, so GetValue("abc", 0) throws a
        /// FormatException rather than returning 0.
        /// </summary>
        public Guid GetValue(string fieldValue, Guid defaultValue)
        {
            if (fieldValue != "{null}")
            {
                return new Guid(fieldValue.ToString());
            }
            else
            {
                return defaultValue;
            }
        }

        public string GetValue(string fieldValue, string defaultValue)
        {
            if (fieldValue != "{null}")
            {
                return fieldValue.ToString();
            }
            else
            {
                return defaultValue;
            }
        }

        public int GetValue(string fieldValue, int defaultValue)
        {
            if (fieldValue != "{null}")
            {
                return int.Parse(fieldValue.ToString());
            }
            else
            {
                return defaultValue;
            }
        }

        public bool GetValue(string fieldValue, bool defaultValue)
        {
            if (fieldValue != "{null}")
            {
                return bool.Parse(fieldValue.ToString());
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// {null} yields null; any other text goes through DateTime.Parse, which uses the current
        /// culture.
        /// </summary>
        public DateTime? GetNullableDateValue(string fieldValue)
        {
            if (fieldValue == "{null}")
            {
                return null;
            }
            else
            {
                return DateTime.Parse(fieldValue.ToString());
            }
        }

        /// <summary>
        /// Both CreatedDate and ModifiedDate attributes must exist; otherwise Attribute returns
        /// null and reading Value throws. It writes backing fields directly, so loading raises no
        /// PropertyChanged and adds nothing to ChangedItems, and then marks the object clean,
        /// existing and fully read.
        /// </summary>
        public virtual void Read(XElement record)
        {
            _createdDate = GetNullableDateValue(record.Attribute("CreatedDate").Value);
            _modifiedDate = GetNullableDateValue(record.Attribute("ModifiedDate").Value);
            IsChanged = false;
            IsNew = false;
            _isFullyRead = true;
        }

        public void NotifyObservers()
        {
            if (this.Loaded != null)
            {
                // Raised with null event arguments, so handlers must not read them.
                this.Loaded(this, null);
            }
        }

        public void Fetch(string spName, List<ObjectParameter> parms, bool Wait)
        {
            _isLoading = true;
            // Hands the query to BusinessHelper with this object as the target; the loading flag
            // stays set until a Load overload runs.
            BusinessHelper.Fetch(spName, parms, this, Wait);
        }

        public void Fetch(string spName, List<ObjectParameter> parms)
        {
            _isLoading = true;
            // Defaults to the asynchronous path.
            this.Fetch(spName, parms, false);
        }

        /// <summary>
        /// With Wait false, the service call runs asynchronously and the completion handler retries
        /// on error up to three times, so there are at most four attempts. It then passes the
        /// result to Load through the user state, which is this object. With Wait true, the result
        /// is loaded on the calling thread.
        /// </summary>
        public void FetchCredits(Guid customerId, bool Wait)
        {
            _isLoading = true;
            int retryCount = 0;

            com.eltador.www.DataService client = new com.eltador.www.DataService();

            if (!Wait)
            {
                // Registered before the call starts so the first completion is not missed; the
                // captured retryCount is shared by every completion on this client.
                client.GetCreditsAvailableCompleted += new com.eltador.www.GetCreditsAvailableCompletedEventHandler(delegate(object sender, com.eltador.www.GetCreditsAvailableCompletedEventArgs e)
                {
                    if (e.Error != null && retryCount < 3)
                    {
                        retryCount++;
                        client.GetCreditsAvailableAsync(customerId, this);
                    }
                    else
                    {
                        (e.UserState as ILoadable).Load(e.Result);
                    }
                });

                client.GetCreditsAvailableAsync(customerId, this);
            }
            else
            {
                this.Load(client.GetCreditsAvailable(customerId));
            }
        }

        /// <summary>
        /// Follows the FetchCredits pattern; each retry resends the same customer and amount.
        /// </summary>
        public void FetchReduceCredits(Guid customerId, double amount, bool Wait)
        {
            _isLoading = true;
            int retryCount = 0;

            com.eltador.www.DataService client = new com.eltador.www.DataService();

            if (!Wait)
            {
                client.ReduceCreditsCompleted += new com.eltador.www.ReduceCreditsCompletedEventHandler(delegate(object sender, com.eltador.www.ReduceCreditsCompletedEventArgs e)
                {
                    if (e.Error != null && retryCount < 3)
                    {
                        retryCount++;
                        client.ReduceCreditsAsync(customerId, amount, this);
                    }
                    else
                    {
                        (e.UserState as ILoadable).Load(e.Result);
                    }
                });

                client.ReduceCreditsAsync(customerId, amount, this);
            }
            else
            {
                this.Load(client.ReduceCredits(customerId, amount));
            }
        }   

        /// <summary>
        /// Calls Read for each object element in document order, so when there are several
        /// elements, the last one wins for the fields they share. A null document still clears the
        /// loading flag and notifies observers.
        /// </summary>
        public void Load(XDocument document)
        {
            if (document != null)
            {
                foreach (var record in document.Descendants("object"))
                {
                    Read(record);
                }
            }

            this._isLoading = false;
            this.NotifyObservers();
        }

        public void Load(int value)
        {
            this._isLoading = false;

            // Only a Customer receives the value, as Credits; for other types it is dropped, but
            // observers are still notified.
            if (this is Customer) { ((Customer)this).Credits = (double)value; };

            this.NotifyObservers();
        }

        public void Load(double value)
        {
            this._isLoading = false;

            if (this is Customer) { ((Customer)this).Credits = value; };
            this.NotifyObservers();
        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Messages come out in the dictionary's enumeration order, without their property names.
        /// </summary>
        public List<String> GetErrors()
        {
            var ret = new List<String>();
            foreach (var key in this.ErrorList.Keys)
            {
                ret.Add(ErrorList[key]);
            }

            return ret;
        }

        protected void SetPropertyChanged<T>(string PropertyName, ref T OldValue, ref T NewValue)
        {
            SetPropertyChanged<T>(PropertyName, ref OldValue, ref NewValue, true);
        }

        /// <summary>
        /// A null old value with a non-null new value counts as a change, and so does a change from
        /// 5 to null, because 5.Equals(null) is false; 5 to 5 does not. On change, the value may be
        /// recorded in ChangedItems, and the field is assigned through the ref. PropertyChanged is
        /// then raised with an empty name, which by convention means all properties changed.
        /// </summary>
        protected void SetPropertyChanged<T>(string PropertyName, ref T OldValue, ref T NewValue, bool Save)
        {
            bool valuesAreSame = true;
            if (!(OldValue == null && NewValue == null))
            {
                if (OldValue == null && NewValue != null)
                { valuesAreSame = false; }
                else if (!OldValue.Equals(NewValue))
                { valuesAreSame = false; }
            }

            if (!valuesAreSame)
            {
                if (Save)
                {
                    this.ChangedItems[PropertyName] = NewValue;
                }

                OldValue = NewValue;
                _isChanged = true;
                FirePropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Uses the same comparison but raises PropertyChanged for the given name only and never
        /// writes ChangedItems.
        /// </summary>
        protected void SetPropertyChanged<T>(ref T oldValue, ref T newValue, string propertyName)
        {
            bool valuesAreSame = true;
            if (!(oldValue == null && newValue == null))
            {
                if (oldValue == null && newValue != null)
                { valuesAreSame = false; }
                else if (!oldValue.Equals(newValue))
                { valuesAreSame = false; }
            }

            if (!valuesAreSame)
            {
                oldValue = newValue;
                _isChanged = true;
                FirePropertyChanged(propertyName);
            }
        }

        public void FirePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Validation hook: return a message for an invalid property or an empty string when it is
        /// valid; the base reports no errors.
        /// </summary>
        public virtual string GetPropertyError(string propertyName)
        {
            return string.Empty;
        }

        public string Error
        {
            get { return _lastError; }
        }

        /// <summary>
        /// Each query syncs ErrorList with GetPropertyError, adding or replacing the entry when the
        /// message is non-empty and removing it when empty, so ErrorList covers only properties
        /// that have been queried.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string err;
                err = GetPropertyError(columnName);

                if (!string.IsNullOrEmpty(err))
                {
                    this.ErrorList[columnName] = err;
                }
                else if (this.ErrorList.ContainsKey(columnName))
                {
                    this.ErrorList.Remove(columnName);
                }

                return err;
            }
        }

        #endregion

    }
}
