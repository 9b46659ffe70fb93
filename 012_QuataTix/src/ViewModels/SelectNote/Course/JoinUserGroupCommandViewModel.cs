/*
 * Provides a list row that runs a join-user-group action. Clicking invokes the supplied async
 * callback through a command tied to the shared process state. Unlike the other rows in this
 * folder, it reports itself as a command item. It is never checked and never shows an arrow. The
 * factory creates it for non-teacher roles.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
	/// <summary>
	/// 生徒が講義に参加します。
	/// </summary>
	public sealed class JoinUserGroupCommandViewModel : IListItemViewModel
	{
		private readonly IResourceLoader _resourceLoader;

		/// <summary>
		/// A parameterless callback, so the row passes no data to the join action.
		/// </summary>
		private readonly Func<Task> _joinUserGroupAsync;

		/// <summary>
		/// クラスのインスタンスを初期化します
		/// </summary>
		public JoinUserGroupCommandViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, Func<Task> joinUserGroupAsync)
		{
			this._resourceLoader = resourceLoader;

			this._joinUserGroupAsync = joinUserGroupAsync;

			// Built once, from processState and SelectAsync.
			this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
		}

		async Task SelectAsync()
		{
			// The row adds nothing around the callback; its result or exception flows back through
			// the command.
			await this._joinUserGroupAsync();
		}

		#region [IClickableItem]
		#region クリックされたときのアクションを表すコマンド
		/// <summary>
		/// クリックされたときのアクションを表すコマンドを取得します。
		/// </summary>
		public ICommand ClickCommand { get; }
		#endregion

		#endregion

		#region [IListItemViewModel]
		#region 項目のテキストを表す文字列

		/// <summary>
		/// 項目のテキストを表す文字列を取得します。
		/// </summary>
		public string ItemText
		{
			// The label is read from resources each time.
			get { return this._resourceLoader.GetString("Code_JoinUserGroup"); }
		}

		#endregion
		#region 項目のサブテキストを表す文字列

		/// <summary>
		/// 項目のサブテキストを表す文字列を取得します。
		/// </summary>
		public string ItemSubText
		{
			get { return string.Empty; }
		}

		#endregion

		#region 項目のタイプに関連するプロパティ

		/// <summary>
		/// 項目がコマンド項目であるかどうかを示す値を取得します。
		/// </summary>
		public bool IsCommand
		{
			// True marks the row as an action rather than a course choice; every other row type
			// here returns false.
			get { return true; }
		}

		/// <summary>
		/// 項目が選択項目であるかどうかを示す値を取得します。
		/// </summary>
		public bool IsChoice
		{
			get { return false; }
		}
		#endregion

		#endregion

		#region [ICheckableItem]
		#region チェック状態を表す値

		/// <summary>
		/// チェック状態を表す値を取得します。
		/// </summary>
		public bool IsItemChecked
		{
			// Always false, since the row represents no course.
			get { return false; }
		}

		#endregion
		#endregion

		#region [INavigationItem]
		#region 矢印が表示されているかどうか

		/// <summary>
		/// 矢印が表示されているかどうかを示す値を取得します。
		/// </summary>
		public bool HasNext
		{
			// Always false, so no forward arrow is drawn.
			get { return false; }
		}

		#endregion
		#endregion

		#region [ICompatListItem]
		/// <summary>
		/// 項目を指定したモードで操作できるか判定します。
		/// </summary>
		public bool IsEnabled(CompatListViewMode mode)
		{
			// The check depends only on the Select capability and the mode's SelectionMode.
			return CompatListViewItemCaps.Select.IsEnabled(mode.SelectionMode);
		}

		/// <summary>
		/// 選択されているかどうかを示す値を取得 または 設定します。
		/// </summary>
		public bool IsSelected { get; set; }
		#endregion
	}
}
