/*
 * Keeps screen-sharing client status view models in one Dictionary keyed by long, and exposes it
 * both as that dictionary and as a plain collection of the view models. The members that take a
 * view model (Add, Contains, Remove) use the item's User.Id as the key. The key-based members
 * accept any key, so the two views agree only while every entry is stored under its own User.Id.
 * Enumerating as the item collection, or without generics, yields the values; enumerating as the
 * dictionary yields key-value pairs.
 */
using System.Collections.Generic;
using QuataTix.Logic.Models;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingClientStatusCollection : IDictionary<long, ScreenSharingClientStatusViewModel>, ICollection<ScreenSharingClientStatusViewModel>
    {
        /// <summary>
        /// The only storage. Every member forwards to it, so both interface views always share the
        /// same entries and count.
        /// </summary>
        readonly IDictionary<long, ScreenSharingClientStatusViewModel> _dictionary;

        public ScreenSharingClientStatusCollection()
        {
            _dictionary = new Dictionary<long, ScreenSharingClientStatusViewModel>();
        }

        /// <summary>
        /// Yields values only, in the dictionary's own order, without their keys.
        /// </summary>
        IEnumerator<ScreenSharingClientStatusViewModel> IEnumerable<ScreenSharingClientStatusViewModel>.GetEnumerator()
        {
            return _dictionary.Values.GetEnumerator();
        }

        IEnumerator<KeyValuePair<long, ScreenSharingClientStatusViewModel>> IEnumerable<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dictionary.Values.GetEnumerator();
        }

        public void Add(KeyValuePair<long, ScreenSharingClientStatusViewModel> item)
        {
            _dictionary.Add(item);
        }

        /// <summary>
        /// Keys the entry by item.User.Id. A second item with the same user id throws
        /// ArgumentException, as Dictionary.Add does, and a null item or User throws
        /// NullReferenceException.
        /// </summary>
        public void Add(ScreenSharingClientStatusViewModel item)
        {
            _dictionary.Add(item.User.Id, item);
        }

        void ICollection<ScreenSharingClientStatusViewModel>.Clear()
        {
            _dictionary.Clear();
        }

        /// <summary>
        /// Checks only that the user id is present as a key; the stored value may be a different
        /// instance.
        /// </summary>
        public bool Contains(ScreenSharingClientStatusViewModel item)
        {
            return _dictionary.ContainsKey(item.User.Id);
        }

        public void CopyTo(ScreenSharingClientStatusViewModel[] array, int arrayIndex)
        {
            _dictionary.Values.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes whatever entry is stored under item.User.Id, even if that entry is another
        /// instance.
        /// </summary>
        public bool Remove(ScreenSharingClientStatusViewModel item)
        {
            return _dictionary.Remove(item.User.Id);
        }

        int ICollection<ScreenSharingClientStatusViewModel>.Count
        {
            get { return _dictionary.Count; }
        }

        bool ICollection<ScreenSharingClientStatusViewModel>.IsReadOnly
        {
            get { return false; }
        }

        void ICollection<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.Clear()
        {
            _dictionary.Clear();
        }

        /// <summary>
        /// Through the pair interface a Dictionary matches both key and value, so a pair whose
        /// value differs from the stored one is not found. Remove(pair) below works the same way.
        /// </summary>
        public bool Contains(KeyValuePair<long, ScreenSharingClientStatusViewModel> item)
        {
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<long, ScreenSharingClientStatusViewModel>[] array, int arrayIndex)
        {
            _dictionary.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<long, ScreenSharingClientStatusViewModel> item)
        {
            return _dictionary.Remove(item);
        }

        int ICollection<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.Count
        {
            get { return _dictionary.Count; }
        }

        bool ICollection<KeyValuePair<long, ScreenSharingClientStatusViewModel>>.IsReadOnly
        {
            get { return false; }
        }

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

        /// <summary>
        /// Getting a missing key throws KeyNotFoundException. Setting adds or replaces the entry
        /// without checking that value.User.Id matches key.
        /// </summary>
        public ScreenSharingClientStatusViewModel this[long key]
        {
            get { return _dictionary[key]; }
            set { _dictionary[key] = value; }
        }

        public ICollection<long> Keys
        {
            get { return _dictionary.Keys; }
        }

        public ICollection<ScreenSharingClientStatusViewModel> Values
        {
            get { return _dictionary.Values; }
        }
    }
}
