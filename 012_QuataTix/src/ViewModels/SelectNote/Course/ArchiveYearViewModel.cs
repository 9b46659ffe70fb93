/*
 * Represents one archive year as a list row. Its text formats the year into a resource pattern.
 * Clicking runs the navigate callback with that year through a command built from the shared
 * process state. The row shows as checked only when the currently open note is an archive whose
 * course creation year equals this year.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
	public sealed class ArchiveYearViewModel : IListItemViewModel
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly ICurrentNoteProxy _currentNote;
		/// <summary>
		/// Used both as the navigation argument and as the value compared for the checked state;
		/// the comparison is plain string equality.
		/// </summary>
		private readonly string _year;
		private readonly Func<string, Task> _navigateFunc;

		/// <summary>
		/// クラスのインスタンスを初期化します。
		/// </summary>
		public ArchiveYearViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, string year, Func<string, Task> navigateFunc)
		{
			this._resourceLoader = resourceLoader;
			this._currentNote = currentNote;
			this._year = year;
			this._navigateFunc = navigateFunc;

			// The command is built once, from the caller's processState and SelectAsync.
			this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
		}

		async Task SelectAsync()
		{
			// Only the year string is handed on; the callback decides where to navigate.
			await this._navigateFunc(this._year);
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
			// Formatted on each read, with the year as argument {0} of the resource pattern.
			get { return string.Format(this._resourceLoader.GetString("Code_ArchiveYearFormat"), this._year); }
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
			get { return false; }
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
			get
			{
				// The checks run in order. With no opened note, GetView is never reached.
				if (!this._currentNote.IsOpened)
					return false;

				LocalCourseNoteView courseNote = this._currentNote.GetView();

				// A non-archive open note never checks any year row.
				if (!courseNote.IsArchive)
					return false;

				string courseCreationYear = courseNote.GetCourseCreationYear();

				// For example, an open archive note created in year "2018" checks only the row
				// built with "2018".
				return this._year == courseCreationYear;
			}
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
			// Always true, so every year row shows a forward arrow.
			get { return true; }
		}

		#endregion
		#endregion

		#region [ICompatListItem]
		/// <summary>
		/// 項目を指定したモードで操作できるか判定します。
		/// </summary>
		public bool IsEnabled(CompatListViewMode mode)
		{
			// Only the Select capability is declared, unlike CourseViewModel, which also allows
			// MultiSelect.
			return CompatListViewItemCaps.Select.IsEnabled(mode.SelectionMode);
		}

		/// <summary>
		/// 選択されているかどうかを示す値を取得 または 設定します。
		/// </summary>
		public bool IsSelected  { get; set; }
		#endregion
	}
}
