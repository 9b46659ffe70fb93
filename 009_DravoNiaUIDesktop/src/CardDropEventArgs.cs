using System;
using System.Collections.Generic;
using Windows.Foundation;
using DravoNia.UI.Lite;

namespace DravoNia.UI.Desktop
{
	/// <summary>
	/// <see cref="ICardViewModel"/> が別の <see cref="ICardViewModel"/> へドロップされた時の情報です。
	/// </summary>
	public class CardDropEventArgs : EventArgs
	{
		/// <summary>
		/// All values are fixed at construction except Result and EntranceSpot, which handlers set.
		/// </summary>
		private readonly Rect _bounds;
		private readonly IEnumerable<ICardViewModel> _draggingItems;
		private readonly IEnumerable<ICardViewModel> _chainItems;

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="bounds">ドロップされた位置を含むスロットの境界。</param>
		/// <param name="draggingItems">ドロップされたアイテム。</param>
		/// <param name="chainItems">同時に動いた連結アイテム</param>
		public CardDropEventArgs(Rect bounds, IEnumerable<ICardViewModel> draggingItems, IEnumerable<ICardViewModel> chainItems)
		{
			_bounds = bounds;
			// The sequences are kept as given, without copying.
			_draggingItems = draggingItems;
			_chainItems = chainItems;
		}

		/// <summary>
		/// ドロップされたアイテムと同時に移動したアイテム。
		/// </summary>
		public IEnumerable<ICardViewModel> ChainItems
		{
			get { return _chainItems; }
		}

		/// <summary>
		/// ドロップされた位置を含むスロットの境界。
		/// </summary>
		public Rect Bounds
		{
			get { return _bounds; }
		}

		/// <summary>
		/// ドロップに対するイベントハンドラの処理結果。
		/// </summary>
		public CardDropHandleResult Result { get; set; }

		/// <summary>
		/// ドロップされた位置のスポット名。
		/// </summary>
		public string EntranceSpot { get; set; }

		/// <summary>
		/// ドロップされたアイテム。
		/// </summary>
		public IEnumerable<ICardViewModel> DraggingItems
		{
			get { return _draggingItems; }
		}
	}
}
