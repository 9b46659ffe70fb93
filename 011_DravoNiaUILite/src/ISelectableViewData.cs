using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
	/// <summary>
	/// 選択機能を持たせる ViewData
	/// </summary>
	public interface ISelectableViewData
	{
		/// <summary>
		/// 選択モードの場合に出す、選択ボタンのための VM
		/// </summary>
		BooleanViewModel IsSelecting { get; }

		/// <summary>
		/// 選択可能状態であるか(非選択可能、選択可能選択済の3パターンを出し分けるのに使ってください)
		/// </summary>
		bool CanSelecting { get; }

		/// <summary>
		/// 選択済であるか。
		/// </summary>
		bool IsSelected { get; set; }
	}
}
