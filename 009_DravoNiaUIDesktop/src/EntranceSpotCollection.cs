/*
 * Wraps one private List<EntranceSpot> behind IList<EntranceSpot> so XAML markup can fill it with
 * EntranceSpot elements. Add, Insert, Remove, the indexer and the other list members forward
 * straight to that list, so order, duplicates and null entries behave as List<T> does.
 */
using System;
using System.Collections.Generic;

namespace DravoNia.UI.Desktop
{
	/// <summary>
	/// XAML のマークアップから使用できる <see cref="EntranceSpot"/> の配列コレクションです。
	/// </summary>
	public sealed class EntranceSpotCollection : IList<EntranceSpot>
	{
		/// <summary>
		/// This is the only storage. It is created once in the constructor and never replaced, so
		/// it is never null.
		/// </summary>
		private readonly List<EntranceSpot> _entranceSpots;

		/// <summary>
		/// <see cref="EntranceSpotCollection"/> オブジェクトを初期化します。
		/// </summary>
		public EntranceSpotCollection()
		{
			_entranceSpots = new List<EntranceSpot>();
		}

		/// <summary>
		/// コレクションの要素を順番に返します。
		/// </summary>
		/// <returns>コレクションのメンバーを走査するために使用できる <see cref="IEnumerator&lt;EntranceSpot&gt;"/> オブジェクト</returns>
		public IEnumerator<EntranceSpot> GetEnumerator()
		{
			return _entranceSpots.GetEnumerator();
		}

		/// <summary>
		/// The non-generic IEnumerable enumerator goes through the generic GetEnumerator, so both
		/// walk the same list in insertion order.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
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

		public bool Remove(EntranceSpot item)
		{
			return _entranceSpots.Remove(item);
		}

		public int Count
		{
			get { return _entranceSpots.Count; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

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
		/// For both get and set, an index that is negative or not below Count throws
		/// ArgumentOutOfRangeException from List&lt;T&gt;. For example, index 2 on a two-item
		/// collection throws.
		/// </summary>
		public EntranceSpot this[int index]
		{
			get
			{
				return _entranceSpots[index];
			}
			set
			{
				_entranceSpots[index] = value;
			}
		}
	}
}
