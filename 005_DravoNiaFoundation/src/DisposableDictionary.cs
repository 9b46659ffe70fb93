/*
 * Maps keys to disposable resources and owns them. Add rejects a key that is already present,
 * Remove disposes the stored resource before taking its entry out, and Dispose disposes every
 * remaining value and then empties the map. Lookups, Keys, Values and enumeration pass straight
 * through to the inner Dictionary, so values obtained through them stay owned here and are
 * disposed with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DravoNia.Foundation
{
    /// <summary>
    /// プリミティブなディクショナリにユーティリティを追加することを目的とした<br/>
    /// この辞書は<see cref="IDisposable"/>を実装しています。
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TDisposable"></typeparam>
    public sealed class DisposableDictionary<TKey, TDisposable> : IDisposable, IEnumerable<KeyValuePair<TKey, TDisposable>> where TDisposable:IDisposable
    {
        private readonly Dictionary<TKey, TDisposable> _resources;

        public DisposableDictionary()
        {
            _resources = new Dictionary<TKey, TDisposable>();
        }

        /// <summary>
        /// 所有しているリソースの数を取得します。
        /// </summary>
        public int Count
        {
            get { return _resources.Count; }
        }

        /// <summary>
        ///  IDictionary&lt;TKey, TDisposable&gt; と同じです。
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { return _resources.Keys; }
        }

        /// <summary>
        ///  IDictionary&lt;TKey, TDisposable&gt; と同じです。
        /// </summary>
        public ICollection<TDisposable> Values
        {
            get { return _resources.Values; }
        }

        /// <summary>
        /// 指定されたキーのリソースを取得します。存在しない場合はKeyNotFoundExceptionがスローされます。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TDisposable this[TKey key]
        {
            get { return _resources[key]; }
        }

        /// <summary>
        /// <see cref="IDisposable"/>を実装したオブジェクトを辞書へ追加します。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="handle">値</param>
        /// <returns><see cref="IDisposable"/>を実装したオブジェクト</returns>
        public TDisposable Add(TKey key, TDisposable handle)
        {
            // The explicit check throws ArgumentException for a duplicate key before anything is
            // stored, so the resource already under that key is neither replaced nor disposed.
            if (_resources.ContainsKey(key)) throw new ArgumentException();
            _resources.Add(key, handle);
            // Returning the handle lets callers create, register and keep a resource in one
            // expression.
            return handle;
        }

        /// <summary>
        ///  IDictionary&lt;TKey, TDisposable&gt; と同じです。
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns></returns>
        public bool ContainsKey(TKey key)
        {
            return _resources.ContainsKey(key);
        }

        /// <summary>
        /// 指定されたキーに紐づくリソースを削除します<br/>
        /// 既定では<see cref="IDisposable.Dispose"/>が呼ばれます。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKey key)
        {
            TDisposable value;
            // A missing key returns false without disposing anything.
            if (!_resources.TryGetValue(key, out value)) return false;
            // Disposal happens before removal, so if Dispose throws, the entry stays in the
            // dictionary.
            value.Dispose();
            return _resources.Remove(key);
        }

        /// <summary>
        /// 指定されたキーのリソースを取得することを試みます。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">リソース</param>
        /// <returns></returns>
        public bool TryGetValue(TKey key, out TDisposable value)
        {
            return _resources.TryGetValue(key, out value);
        }

        public void Dispose()
        {
            // Values are disposed in the inner Dictionary's enumeration order, and nothing here
            // orders them by insertion.
            foreach (var resource in _resources)
            {
                resource.Value.Dispose();
            }
            // Clearing afterwards means a second Dispose call finds no entries and disposes
            // nothing again; if a resource throws, Clear is not reached and the entries remain.
            _resources.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, TDisposable>> GetEnumerator()
        {
            return _resources.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

}
