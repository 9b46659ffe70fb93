using Windows.Foundation;
using Windows.UI.Xaml;

using DravoNia.UI;

namespace DravoNia.UI.Desktop
{
	/// <summary>
	/// ドラッグアイテムのリポジトリクラスです。
	/// </summary>
	public static class DraggingItems
	{
		/// <summary>
		/// デスクトップへの <see cref="IDraggingItem"/> オブジェクトを取得します。
		/// </summary>
		public static readonly IDraggingItem Desktop = new DesktopDraggingItem();

		/// <summary>
		/// Private so that the Desktop field is the only instance; IsDesktop is always true for it.
		/// </summary>
		private sealed class DesktopDraggingItem : IDraggingItem
		{
			public bool IsDesktop
			{
				get { return true; }
			}
		}
	}
}
