/*
 * Keeps EntranceSpot items in a private list and exposes them through IList<EntranceSpot>, so XAML
 * can fill it with nested elements and code can enumerate or index them.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuataTix.UI.Desktop
{
    /// <summary>
    /// XAML の中で <EntranceSpot /> として使用される。
    /// </summary>
    public sealed class EntranceSpotCollection : IList<EntranceSpot>
    {
        /// <summary>
        /// Every member forwards directly to this list, so order follows the Add and Insert calls,
        /// and duplicate and null entries are kept.
        /// </summary>
        private readonly List<EntranceSpot> _entranceSpots;

        public EntranceSpotCollection()
        {
            _entranceSpots = new List<EntranceSpot>();
        }

        public IEnumerator<EntranceSpot> GetEnumerator()
        {
            return _entranceSpots.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(EntranceSpot item)
        {
            _entranceSpots.Add(item);
        }

        public void Clear()
        {
            _entranceSpots.Clear();
        }

        public bool Contains(EntranceSpot item)
        {
            return _entranceSpots.Contains(item);
        }

        public void CopyTo(EntranceSpot[] array, int arrayIndex)
        {
            _entranceSpots.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Remove drops only the first matching occurrence, and returns false when no match is
        /// found.
        /// </summary>
        public bool Remove(EntranceSpot item)
        {
            return _entranceSpots.Remove(item);
        }

        public int Count { get { return _entranceSpots.Count; } }
        public bool IsReadOnly { get { return true; } }

        public int IndexOf(EntranceSpot item)
        {
            return _entranceSpots.IndexOf(item);
        }

        public void Insert(int index, EntranceSpot item)
        {
            _entranceSpots.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _entranceSpots.RemoveAt(index);
        }

        /// <summary>
        /// Out-of-range indexes throw ArgumentOutOfRangeException from the underlying List.
        /// </summary>
        public EntranceSpot this[int index]
        {
            get { return _entranceSpots[index]; }
            set { _entranceSpots[index] = value; }
        }
    }
}
