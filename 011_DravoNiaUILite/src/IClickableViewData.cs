using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
	/// <summary>
	/// クリックハンドリングをする ViewData
	/// </summary>
	public interface IClickableViewData
	{
		/// <summary>
		/// クリック時コマンド
		/// </summary>
		ICommand ClickCommand { get; }
	}
}
