/*
 * Implements IGrouping by pairing a fixed key with a List that stays open for Add, so callers can
 * fill a group element by element and then hand it out as an IGrouping. The list given to the
 * first constructor is kept by reference, not copied, so changes made through either reference
 * show up in enumeration; the key-only constructor starts from a new empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace DravoNia.Foundation
{
    /// <summary>
    /// <see cref="IGrouping{TKey, TElement}"/> をより簡潔に実装するためのクラスです。
    /// </summary>
    public sealed class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
    {
        readonly TKey _key;
        readonly List<TElement> _elements;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="key">グルーピングルールに用いられるオブジェクトが格納されます。</param>
        /// <param name="elements">グルーピングされるオブジェクトの集合が格納されます。</param>
        public Grouping(TKey key, List<TElement> elements)
        {
            _key = key;
            _elements = elements;
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="key">グルーピングルールに用いられるオブジェクトが格納されます。</param>
        public Grouping(TKey key)
            : this(key, new List<TElement>())
        {}

        /// <summary>
        /// グルーピングされるオブジェクトの集合に要素を追加します。
        /// </summary>
        public void Add(TElement element)
        {
            _elements.Add(element);
        }

        /// <summary>
        /// 指定のコレクションを反復処理する列挙子を返す、反復処理のためのメソッドです。
        /// </summary>
        public IEnumerator<TElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        #region Implements Members

        /// <summary>
        /// グルーピングルールに用いられるオブジェクトを取得します。
        /// </summary>
        public TKey Key { get { return _key; } }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one, so both walk the same list.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
