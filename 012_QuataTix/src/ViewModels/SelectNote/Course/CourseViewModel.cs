/*
 * Shows one local course as a selectable list row. The row text depends on how its group is
 * organised. Clicking passes the course to the select callback through a command built from the
 * shared process state. The checked state asks the current-note proxy whether this course is
 * current. The row supports both single and multi selection, and each actual change of IsSelected
 * is reported to a shared change source.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.ViewModels.Common;
using Prism.Mvvm;

namespace QuataTix.ViewModels.SelectNote.Course
{
	/// <summary>
	/// タイトル名で講義のエントリーを表す ViewModel を定義します。
	/// </summary>
	public sealed class CourseViewModel : BindableBase, IListItemViewModel
	{
		private readonly LocalCourseGroupBy _groupBy;
		private readonly ICurrentNoteProxy _currentNote;
		private readonly Func<LocalCourseView, Task> _selectFunc;
		private readonly IChangedEventSource _changedEventSource;
		/// <summary>
		/// Backing field for IsSelected, so that changes go through SetProperty and the change
		/// notification.
		/// </summary>
		private bool _isSelected;

		/// <summary>
		/// クラスのインスタンスを初期化します。
		/// </summary>
		public CourseViewModel(ISafeCommandFactory safeCommandFactory, ProcessState processState, LocalCourseGroupBy groupBy, LocalCourseView course, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool hasNext, IChangedEventSource changedEventSource)
		{
			this._groupBy = groupBy;
			this.Course = course;
			this._currentNote = currentNote;
			this._selectFunc = selectFunc;
			this.HasNext = hasNext;
			this._changedEventSource = changedEventSource;

			// Built once per row, from processState and SelectAsync.
			this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
		}

		async Task SelectAsync()
		{
			// The full LocalCourseView is passed, not just its id.
			await this._selectFunc(this.Course);
		}

		#region IListItemViewModel
		#region 項目のテキストを表す文字列

		/// <summary>
		/// 項目のテキストを表す文字列を取得します。
		/// </summary>
		public string ItemText
		{
			get
			{
				// Grouped by subject, the entry shows the user group name; in every other grouping
				// it shows the subject name.
				if (this._groupBy == LocalCourseGroupBy.Subject)
					return this.Course.UserGroupName;

				return this.Course.SubjectName;
			}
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

		#region [ICompatListItem]

		/// <summary>
		/// Shared by all rows. This is the only row type here that also allows MultiSelect.
		/// </summary>
		private static readonly CompatListViewItemCaps _Caps = CompatListViewItemCaps.Select | CompatListViewItemCaps.MultiSelect;

		/// <summary>
		/// 項目を指定したモードで操作できるか判定します。
		/// </summary>
		public bool IsEnabled(CompatListViewMode mode)
		{
			// The result depends on whether the mode's SelectionMode is covered by Select or
			// MultiSelect.
			return _Caps.IsEnabled(mode.SelectionMode);
		}
		/// <summary>
		/// 選択されているかどうかを示す値を取得 または 設定します。
		/// </summary>
		public bool IsSelected
		{
			get { return this._isSelected; }
			set
			{
				// SetProperty returns true only when the value differs. Setting true on an already
				// selected row raises neither the property change nor NotifyChanged.
				if (this.SetProperty(ref this._isSelected, value))
					this._changedEventSource.NotifyChanged();
			}
		}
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
				// Recomputed on each read, so it follows whichever course the proxy currently
				// treats as current.
				return this._currentNote.IsCurrentCourse(this.Course.LocalCourseId);
			}
		}

		#endregion
		#endregion

		#region [IClickableItem]
		#region クリックされたときのアクションを表すコマンド
		/// <summary>
		/// クリックされたときのアクションを表すコマンドを取得します。
		/// </summary>
		public ICommand ClickCommand { get; }
		#endregion
		#endregion

		#region [INavigationItem]
		#region 矢印が表示されているかどうか

		/// <summary>
		/// 矢印が表示されているかどうかを示す値を取得します。
		/// </summary>
		public bool HasNext { get; }

		#endregion
		#endregion

		#region 項目で展開される個々のデータを表す値

		/// <summary>
		/// 項目で展開される個々のデータを表す値を取得します。
		/// </summary>
		public LocalCourseView Course { get; }
		#endregion
	}
}
