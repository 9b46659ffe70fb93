/*
 * Keeps up to a fixed number of entries by key and evicts the least recently used one when full.
 * Each entry carries a UTC timestamp, set when it is stored and refreshed whenever TryRestore
 * finds it. Once the count reaches capacity, Store removes the entry with the oldest timestamp
 * before adding the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravoNia.Foundation
{
    public sealed class RecentDataStore<TKey, TEntry>
    {
        private readonly int _capacity;
        private readonly Dictionary<TKey, TimestampedEntry> _dictionary;

        public RecentDataStore(int capacity)
        {
            _capacity = capacity;
            _dictionary = new Dictionary<TKey, TimestampedEntry>();
        }


        public bool TryRestore(TKey key, out TEntry data)
        {
            TimestampedEntry entry;
            if (!_dictionary.TryGetValue(key, out entry))
            {
                data = default(TEntry);
                return false;
            }

            // Reading counts as a use, so a restored entry moves to the back of the eviction
            // order.
            entry.UpdateTimestamp();

            data = entry.Data;
            return true;
        }

        public void Store(TKey key, TEntry data)
        {
            if (_dictionary.Count >= _capacity)
            {
                // Min compares entries through CompareTo, that is by timestamp, so the oldest is
                // chosen. For example, if A is stored, then B is stored, then A is restored, B is
                // evicted.
                var entry = _dictionary.Values.Min();

                _dictionary.Remove(entry.Key);
            }

            // Dictionary.Add throws for a key already present, so replacing a value needs Remove
            // first.
            _dictionary.Add(key, new TimestampedEntry(key, data));
        }

        public void Remove(TKey key)
        {
            _dictionary.Remove(key);
        }

        public void Clear()
        {
            _dictionary.Clear();
        }


        private sealed class TimestampedEntry : IComparable<TimestampedEntry>, IComparable
        {
            public TimestampedEntry(TKey key, TEntry data)
            {
                Key = key;
                Data = data;
                Timestamp = DateTime.UtcNow;
            }

            public TEntry Data { get; }

            public DateTime Timestamp { get; private set; }

            public TKey Key { get; }

            public void UpdateTimestamp()
            {
                Timestamp = DateTime.UtcNow;
            }

            public int CompareTo(TimestampedEntry other)
            {
                return Timestamp.CompareTo(other.Timestamp);
            }

            public int CompareTo(object obj)
            {
                if (ReferenceEquals(null, obj)) return 1;
                if (ReferenceEquals(this, obj)) return 0;
                if (obj.GetType() != GetType())
                {
                    throw new ArgumentException("Object is not a TimestampedEntry");
                }
                return CompareTo((TimestampedEntry)obj);
            }
        }
    }
}
