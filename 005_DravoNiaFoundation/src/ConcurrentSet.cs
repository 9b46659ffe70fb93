/*
 * Keeps a thread-safe set on a ConcurrentDictionary whose keys are the members and whose values
 * are always null, with every operation handed to that dictionary.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DravoNia.Foundation
{
    /// <summary>
    /// コンカレントなセットを表します。
    /// </summary>
    /// <typeparam name="T">タイプ。</typeparam>
    public sealed class ConcurrentSet<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, object> _dic;

        /// <summary>
        /// <see cref="ConcurrentSet{T}"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public ConcurrentSet()
        {
            _dic = new ConcurrentDictionary<T, object>();
        }

        public int Count { get { return _dic.Count; } }

        public bool IsEmpty { get { return _dic.IsEmpty; } }


        public void Clear()
        {
            _dic.Clear();
        }

        public bool ContainsKey(T value)
        {
            return _dic.ContainsKey(value);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates the dictionary's Keys collection, which is a snapshot taken when the
            // enumerator is requested, so later changes do not show up in it.
            return _dic.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Add(T value)
        {
            // Assigning through the indexer makes adding an existing member a no-op instead of an
            // error.
            _dic[value] = null;
        }

        public bool Remove(T value)
        {
            object v;
            return _dic.TryRemove(value, out v);
        }
    }
}
