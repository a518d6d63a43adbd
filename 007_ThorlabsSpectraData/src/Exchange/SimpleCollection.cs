/*
 * Stores items in a list with a parallel list of integer tags, one tag per item at the same index,
 * and raises SimpleCollectionChanged after each change with the affected index and tag. Tags serve
 * as lookup keys: Add assigns the tag after the last one, Add with a tag refuses duplicates, and
 * AddOrReplace upserts by tag. In event arguments, index -1 marks a removal or reset, and tag -1
 * marks a whole-collection change. BeginUpdate only sets IsUpdating, so events still fire and
 * subscribers must skip them until EndUpdate sends the reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.SpectraData.Exchange {
    public class SimpleCollection<T> : INotifySimpleCollectionChanged, IEnumerator, IEnumerable
    {
        public const int DefaultTag = -1;

        /// <summary>
        /// Public flag read by subscribers. No method of the collection checks it before raising
        /// events.
        /// </summary>
        public bool IsUpdating;

        public void BeginUpdate()
        {
            IsUpdating = true;
        }

        public void EndUpdate()
        {
            IsUpdating = false;
            // Sends index -1 and tag -1 so listeners treat the whole batch as one reset.
            OnPropertyChanged(new SimpleCollectionChangedEventArgs(-1, -1));
        }

        #region Public Constructors

        public SimpleCollection()
        {
            _arr = new List<T>();
            _tag = new List<int>();
            OnPropertyChanged(new SimpleCollectionChangedEventArgs(-1, -1));
        }

        #endregion Public Constructors

        #region Public methods

        /// <summary>
        /// Enumerates the backing list directly and does not use the MoveNext and Current cursor
        /// below.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _arr.GetEnumerator();
        }

        public bool Contains(T value)
        {
            // If value is found in the set then true is returned
            return _arr.Contains(value);
        }

        #endregion

        #region IEnumerator methods implementation

        /// <summary>
        /// Cursor for the IEnumerator members, where -1 means before the first item. It lives on
        /// the collection, so every caller of MoveNext and Current shares it until Reset.
        /// </summary>
        private int _position = -1;

        public object Current
        {
            get
            {
                // Throws from the list indexer when the cursor is -1 or past the end.
                return _arr[_position];
            }
        }

        public bool MoveNext()
        {
            _position++;
            return (_position < Count);
        }

        public void Reset()
        {
            _position = -1;
        }

        #endregion

        #region Public properties

        public int Count
        {
            get { return _arr.Count; }
        }

        /// <summary>
        /// Reading an index outside the list returns default(T) instead of throwing. Writing needs
        /// an existing index, keeps that item's tag and reports the index and tag in the event.
        /// </summary>
        public T this[int i]
        {
            get { return _arr.ElementAtOrDefault(i); }
            set
            {
                // Only the upper bound is checked here. A negative index is rejected by the List
                // setter itself.
                if (_arr.Count <= i)
                {
                    throw new System.ArgumentOutOfRangeException("The provided index exceeds the collection size");
                }
                _arr[i] = value;
                OnPropertyChanged(new SimpleCollectionChangedEventArgs(i, _tag[i]));
            }
        }

        #endregion Public properties

        #region Public methods

        public void Add(T item)
        {
            var count = Count;
            // The next tag is the last item's tag plus one, not the count. With tags [0, 5] the
            // new item gets 6, and an empty collection starts at 0.
            var tag = (count == 0) ? 0 : GetTag(count-1) + 1;
            _arr.Add(item);
            _tag.Add(tag);
            OnPropertyChanged(new SimpleCollectionChangedEventArgs(count, tag));
        }

        public void Add(T item, int tag)
        {
            // Tags must be unique because every lookup returns the first match.
            if (GetItemIndexByTag(tag) >= 0)
                throw new ArgumentException("Cannot add new element with the given tag, because another element " +
                                            "already defined under this tag.");

            var count = Count;
            _arr.Add(item);
            _tag.Add(tag);
            OnPropertyChanged(new SimpleCollectionChangedEventArgs(count, tag));
        }

        public int AddOrReplace(T item, int tag)
        {
            // Returns the item's index. A new item goes at the end, and an existing one keeps its
            // position and is overwritten.
            var idx = GetItemIndexByTag(tag);
            if (idx < 0)
            {
                _arr.Add(item);
                _tag.Add(tag);
                // The tag was absent before the append, so this lookup finds the last element.
                idx = GetItemIndexByTag(tag);
            }
            else
            {
                _arr[idx] = item;
                _tag[idx] = tag;
            }

            OnPropertyChanged(new SimpleCollectionChangedEventArgs(idx, tag));
            return idx;
        }

        /// <summary>
        /// Removes every element equal to record, not just the first one, and raises one event per
        /// removal with index -1 and the removed tag.
        /// </summary>
        public void Remove(T record)
        {
            if ((_arr == null) || (_arr.Count == 0))
                return;

            for (var i = 0; i < _arr.Count; i++)
            {
                if (record.Equals(_arr[i]))
                {
                    var tag = _tag[i];
                    _arr.RemoveAt(i);
                    _tag.RemoveAt(i);
                    OnPropertyChanged(new SimpleCollectionChangedEventArgs(-1, tag));
                    // Steps back so the element that shifted into position i is tested too.
                    i--;
                }
            }
        }

        /// <summary>
        /// The parameter is an index. An invalid index throws from the tag list before anything is
        /// removed.
        /// </summary>
        public void RemoveAt(int item)
        {
            var tag = _tag[item];
            _arr.RemoveAt(item);
            _tag.RemoveAt(item);
            OnPropertyChanged(new SimpleCollectionChangedEventArgs(-1, tag));
        }

        public void Clear()
        {
            _arr.Clear();
            _tag.Clear();
            OnPropertyChanged(new SimpleCollectionChangedEventArgs(-1, -1));
        }

        /// <summary>
        /// Returns the backing list itself, so edits made through it bypass the tag list and raise
        /// no event.
        /// </summary>
        public List<T> ToList()
        {
            return _arr;
        }

        public T FirstOrDefault()
        {
            if ((_arr != null) && (_arr.Count > 0))
                return _arr[0];
            return default;
        }

        /// <summary>
        /// A null predicate returns default(T) rather than throwing.
        /// </summary>
        public T FirstOrDefault(Func<T, bool> predicate)
        {
            if (_arr == null)
                return default(T);

            if (predicate == null)
                return default(T);

            foreach (var element in _arr)
            {
                if (predicate.Invoke(element))
                {
                    return element;
                }
            }
            return default(T);
        }

        public T LastOrDefault()
        {
            if ((_arr != null) && (_arr.Count > 0))
                return _arr[_arr.Count-1];
            return default;
        }

        #endregion Public methods

        #region Tag properties

        /// <summary>
        /// Exposes the live tag list, which must stay the same length as the item list.
        /// </summary>
        public List<int> Tag
        {
            get { return _tag; }
        }

        #endregion Tag properties

        #region tag managent methods

        /// <summary>
        /// Overwrites without checking for duplicates, unlike Add with a tag.
        /// </summary>
        public void SetTag(int item, int tag)
        {
            _tag[item] = tag;
        }

        public int GetTag(int item)
        {
            return _tag.ElementAt(item);
        }

        public int GetItemIndexByTag(int tag)
        {
            return _tag.IndexOf(tag);
        }

        /// <summary>
        /// An unknown tag gives index -1, so ElementAt throws ArgumentOutOfRangeException instead
        /// of returning default.
        /// </summary>
        public T GetItemByTag(int tag)
        {
            return _arr.ElementAt(GetItemIndexByTag(tag));
        }

        #endregion tag managent methods

        #region Private Fields

        private readonly List<T> _arr;
        private readonly List<int> _tag;

        #endregion Private Fields

        #region Events

        public event SimpleCollectionChangedEventHandler SimpleCollectionChanged;

        #endregion Events

        #region private methods

        protected void OnPropertyChanged(SimpleCollectionChangedEventArgs e)
        {
            var handler = SimpleCollectionChanged;
            if (handler != null)
                SimpleCollectionChanged(this, e);
        }

        #endregion private methods
    }

    public class SimpleCollectionChangedEventArgs : EventArgs
    {
        private readonly int _itemChanged;
        private readonly int _tagChanged;

        public int ItemChanged
        {
            get { return _itemChanged; }
        }

        public int TagChanged
        {
            get { return _tagChanged; }
        }

        public SimpleCollectionChangedEventArgs(int itemChanged, int tagChanged)
        {
            _itemChanged = itemChanged;
            _tagChanged = tagChanged;
        }
    }
}
