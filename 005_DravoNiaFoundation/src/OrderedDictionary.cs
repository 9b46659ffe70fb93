/*
 * Keeps a key lookup table and, beside it, a list of values in the order they were added. Lookups
 * go to the dictionary, while enumeration walks the list, so it yields values, not keys, in
 * insertion order. Add and Remove update both stores to keep them matching.
 */
using System.Collections;
using System.Collections.Generic;

namespace DravoNia.Foundation
{
    /// <summary>
    /// 順序が保証されている辞書
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <example>
    /// <![CDATA[
    /// var dictionary = new OrderedDictionary<string, int>();
    /// 
    /// dictionary.Add("a", 1);
    /// Debug.Assert(dictionary["a"] == 1);
    /// 
    /// dictionary.Add("b", 2);
    /// Debug.Assert(dictionary["b"] == 2);
    /// 
    /// Debug.Assert(dictionary.Zip(new[] {1,2}).All(x => x.First == x.Second));
    /// 
    /// dictionary.Remove("a")
    /// dictionary.ContainsKey("a") == false
    /// 
    /// dictionary.Clear()
    /// dictionary.Count == 0
    /// ]]>
    /// </example>
    public sealed class OrderedDictionary<TKey, TValue> : IEnumerable<TValue>
    {
        private readonly Dictionary<TKey, TValue> _dictionary;
        private readonly List<TValue> _values;

        public OrderedDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
            _values = new List<TValue>();
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
        }

        public void Add(TKey key, TValue value)
        {
            // Dictionary.Add throws on a duplicate key before the list is touched, so a failed Add
            // leaves both stores unchanged.
            _dictionary.Add(key, value);
            _values.Add(value);
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool Remove(TKey key)
        {
            // The value is fetched while the key still exists, because it is needed to find the
            // matching list entry.
            if (!_dictionary.ContainsKey(key)) return false;
            var value = _dictionary[key];
            if (!_dictionary.Remove(key)) return false;
            // List.Remove searches by value and drops the first equal element from the front,
            // using TValue's default equality.
            _values.Remove(value);
            return true;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }
    }
}
