namespace RalveZa.UI.Models
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;

    /// <summary>
    /// This class extends all functionality of the Dictionary class,
    /// but adds INotifyPropertyChanged and INotifyCollectionChanged
    /// events.
    /// </summary>
    /// <typeparam name="TKey">generic type</typeparam>
    /// <typeparam name="TValue">generic type</typeparam>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// This extended in the OnCollectionChanged event based on NotifyCollectionChangedEventArgs
        /// event arguments. These event arguments will contain the action being performed, the generic
        /// object being affected by the action, and a generic list (can and will be empty) with
        /// additional information about the objects affected by the action.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Occurs when the value of the property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Declare a collection of the type C#'s Dictionary class.
        /// This will be used in all the method calls of this class.
        /// </summary>
        private IDictionary<TKey, TValue> _Dictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary{TKey,TValue}" /> class.
        /// This class uses the decorator design pattern so we need to pass in the class that we are decorating.
        /// </summary>
        /// <param name="dictionary">item to be decorated</param>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // The given dictionary is wrapped as is. Changes made to it directly raise no events,
            // and a null argument fails only on first use.
            _Dictionary = dictionary;
        }

        /// <summary>
        ///  Gets or sets the element with the specified key.
        /// </summary>
        /// <param name="key">key to be retrieved or set.</param>
        /// <returns>retrieved value</returns>
        public TValue this[TKey key]
        {
            get
            {
                // A missing key fails in whatever way the wrapped dictionary does.
                return _Dictionary[key];
            }

            set
            {
                // Setting a key that does not exist acts as an Add and raises an Add event, not a
                // Replace event.
                Replace(key, value);
            }
        }

        /// <summary>
        /// Gets collection of Keys in this ICollection{T}.
        /// </summary>
        /// <value>keys in collection</value>
        public ICollection<TKey> Keys
        {
            get
            {
                // This returns the wrapped dictionary's own Keys collection.
                return _Dictionary.Keys;
            }
        }

        /// <summary>
        /// Gets collection of Values in this ICollection{T}.
        /// </summary>
        /// <value>values in collection</value>
        public ICollection<TValue> Values
        {
            get
            {
                return _Dictionary.Values;
            }
        }

        /// <summary>
        /// Returns a Boolean value based on the existence of the key in the collection.
        /// </summary>
        /// <param name="key">key to be retrieved or set</param>
        /// <returns>true if collection contains key, false if collection doesn't contain key</returns>
        public bool ContainsKey(TKey key)
        {
            return _Dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Adds a new item to the collection.
        /// </summary>
        /// <param name="key">identifer of the collection item</param>
        /// <param name="value">value in the collection</param>
        public void Add(TKey key, TValue value)
        {
            _Add(key, value);
        }

        /// <summary>
        /// Boolean based method to remove a value from the collection.
        /// </summary>
        /// <param name="key">Key to be removed.</param>
        /// <returns>true if key was found, false if not</returns>
        public bool Remove(TKey key)
        {
            return _Remove(key);
        }

        /// <summary>
        /// Gets the value associated with the required key.
        /// If key is not available in the collection then return false.
        /// </summary>
        /// <param name="key">Key to be retrieved</param>
        /// <param name="value">value pair associted with key</param>
        /// <returns>true if key was found, false if not</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _Dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Method to get the enumerator of Key,Value pair collection.
        /// </summary>
        /// <returns>IEnumerator for the collection</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _Dictionary.GetEnumerator();
        }

        /// <summary>
        /// Implement iterator so we can use it in foreach expressions.
        /// </summary>
        /// <returns>IEnumerator of the values of the collection.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator yields KeyValuePair items, the same as the generic one.
            return _Dictionary.GetEnumerator();
        }

        /// <summary>
        ///  Gets the collection count.
        /// </summary>
        /// <value>collection count</value>
        public int Count
        {
            get
            {
                return _Dictionary.Count;
            }
        }

        /// <summary>
        /// Gets IsReadOnly field in collection.
        /// </summary>
        /// <value>true if read only false otherwise</value>
        public bool IsReadOnly
        {
            get
            {
                return _Dictionary.IsReadOnly;
            }
        }

        /// <summary>
        /// Adds a key value pair and raises the collection changed event in order to properly
        /// update the collection with WPF's grid or list data bindings.
        /// </summary>
        /// <param name="item">key value pair to be added</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            _Add(item.Key, item.Value);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            // A Reset event carries no items and is raised even if the dictionary was already
            // empty.
            _Dictionary.Clear();

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Keys"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Values"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Method to check whether the associated value is exists in the collection.
        /// </summary>
        /// <param name="item">key value pair to be looked for</param>
        /// <returns>true if item was found</returns>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _Dictionary.Contains(item);
        }

        /// <summary>
        /// Copies the value pair to the specified array at the specified index.
        /// </summary>
        /// <param name="array">Array value pair to be copied</param>
        /// <param name="arrayIndex">Index of the array where value pair should be copied</param>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _Dictionary.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes a particular item from the collection.
        /// </summary>
        /// <param name="item">key value pair of the item to be removed</param>
        /// <returns>true if item was found</returns>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Contains compares both key and value, so a key whose stored value differs is not
            // removed and false is returned.
            return Contains(item) && _Remove(item.Key);
        }

        /// <summary>
        /// Adds an item (key, value) to the collection and raises the Collection Changed event.
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        private void _Add(TKey key, TValue value)
        {
            // A duplicate key throws here, before any event is raised, so listeners see no change.
            _Dictionary.Add(key, value);

            // The names match the public properties so that bindings on Keys, Values and Count
            // refresh. PropertyChanged is always raised before CollectionChanged.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Keys"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Values"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        /// <summary>
        /// Removes an item from the collection and raises the Collection Changed event.
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>true if the key was found</returns>
        private bool _Remove(TKey key)
        {
            TValue value;
            // The value is read before removal so that the Remove event can carry the removed
            // pair. A missing key returns false and raises nothing.
            if (!TryGetValue(key, out value) || !_Dictionary.Remove(key))
            {
                return false;
            }

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Keys"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Values"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value)));
            return true;
        }

        /// <summary>
        /// Replaces an item in the collection and raises the Collection Changed event.
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        private void Replace(TKey key, TValue value)
        {
            TValue oldValue;
            if (!_Dictionary.TryGetValue(key, out oldValue))
            {
                _Add(key, value);
                return;
            }

            // Replacing a value leaves the keys and the count unchanged, so only Values is raised.
            _Dictionary[key] = value;

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Values"));
            // The new pair is passed first and the old pair second, matching the constructor's
            // newItem and oldItem order.
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, oldValue)));
        }
    }
}
