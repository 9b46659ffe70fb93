/*
 * Keeps screen-sharing client status view models keyed by a long over one private Dictionary, and
 * exposes them both as a dictionary and as a plain collection of view models. The view-model
 * overloads of Add, Contains and Remove key on item.User.Id. The pair, key and indexer members use
 * whatever key they are given. Entries meant to be found through a view model must therefore be
 * stored under their user's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataTix.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingClientStatusCollection : IDictionary<long, ScreenSharingClientStatusViewModel>, ICollection<ScreenSharingClientStatusViewModel>
    {
        /// <summary>
        /// Sole backing store for both interface views, so the two views always agree on contents
        /// and count.
        /// </summary>
        private readonly IDictionary<long, ScreenSharingClientStatusViewModel> _dictionary;

        /// <summary>
        /// 空のコレクションを作成する
        /// </summary>
        public ScreenSharingClientStatusCollection()
        {
            _dictionary = new Dictionary<long, ScreenSharingClientStatusViewModel>();
        }

        #region IEnumerable

        /// <summary>
        /// Enumerating as view models yields only the values, in the dictionary's order, and drops
        /// the keys.
        /// </summary>
        IEnumerator<ScreenSharingClientStatusViewModel> IEnumerable<ScreenSharingClientStatusViewModel>.GetEnumerator()
        {
            return _dictionary.Values.GetEnumerator();
        }

        IEnumerator<KeyValuePair<long, ScreenSharingClientStatusViewModel>> IEnumerable<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator also yields the values rather than key/value pairs, matching
        /// the view-model view.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dictionary.Values.GetEnumerator();
        }
        #endregion

        #region ICollection
        public void Add(KeyValuePair<long, ScreenSharingClientStatusViewModel> item)
        {
            // Throws ArgumentException if the key is already present, as Dictionary does.
            _dictionary.Add(item);
        }

        public void Add(ScreenSharingClientStatusViewModel item)
        {
            // Keys by the user's ID, not by the view model's own Id. A second view model for the
            // same user throws rather than replacing the first. A null item throws
            // NullReferenceException when User is read.
            _dictionary.Add(item.User.Id, item);
        }

        void ICollection<ScreenSharingClientStatusViewModel>.Clear()
        {
            _dictionary.Clear();
        }

        //IDの一致で判定
        public bool Contains(ScreenSharingClientStatusViewModel item)
        {
            // Any view model with a present user ID counts as contained, even if it is a different
            // instance from the stored one.
            return _dictionary.ContainsKey(item.User.Id);
        }

        public void CopyTo(ScreenSharingClientStatusViewModel[] array, int arrayIndex)
        {
            _dictionary.Values.CopyTo(array, arrayIndex);
        }

        public bool Remove(ScreenSharingClientStatusViewModel item)
        {
            // Removes whatever entry is stored under the user's ID, even if it is another
            // instance, and returns false when there is none.
            return _dictionary.Remove(item.User.Id);
        }

        int ICollection<ScreenSharingClientStatusViewModel>.Count => _dictionary.Count;

        bool ICollection<ScreenSharingClientStatusViewModel>.IsReadOnly => false;

        void ICollection<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.Clear()
        {
            _dictionary.Clear();
        }

        public bool Contains(KeyValuePair<long, ScreenSharingClientStatusViewModel> item)
        {
            // Unlike the view-model Contains, this needs both the key and the value to match the
            // stored entry.
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<long, ScreenSharingClientStatusViewModel>[] array, int arrayIndex)
        {
            _dictionary.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<long, ScreenSharingClientStatusViewModel> item)
        {
            // Removes the entry only when both its key and its value match, so a matching key with
            // a different value returns false.
            return _dictionary.Remove(item);
        }

        int ICollection<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.Count => _dictionary.Count;

        bool ICollection<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.IsReadOnly => false;

        #endregion

        #region IDictionary
        public void Add(long key, ScreenSharingClientStatusViewModel value)
        {
            _dictionary.Add(key, value);
        }

        public bool ContainsKey(long key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool Remove(long key)
        {
            return _dictionary.Remove(key);
        }

        public bool TryGetValue(long key, out ScreenSharingClientStatusViewModel value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public ScreenSharingClientStatusViewModel this[long key]
        {
            // The getter throws KeyNotFoundException for an absent key. The setter adds or
            // replaces without throwing, unlike Add.
            get { return _dictionary[key]; }
            set { _dictionary[key] = value; }
        }

        public ICollection<long> Keys => _dictionary.Keys;

        public ICollection<ScreenSharingClientStatusViewModel> Values => _dictionary.Values;
        #endregion
    }
}
