/*
 * Presents the free course as a list row. The constructor builds one free-course view from
 * LocalDatabaseQueryExtension. That same object is passed to the select callback on click and its
 * id is used to decide the checked state. Text comes from resources, and the arrow visibility is
 * fixed by the caller.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Local;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
	public sealed class FreeCourseLabelViewModel : IListItemViewModel
	{
		private readonly LocalCourseView _course;

		private readonly IResourceLoader _resourceLoader;
		private readonly ICurrentNoteProxy _currentNote;
		private readonly Func<LocalCourseView, Task> _selectFunc;

		/// <summary>
		/// クラスのインスタンスを初期化します。
		/// </summary>
		public FreeCourseLabelViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool hasNext)
		{
			// Created once per instance, so every click hands the callback the same view object.
			this._course = LocalDatabaseQueryExtension.CreateFreeCourseView();

			this._resourceLoader = resourceLoader;
			this._currentNote = currentNote;
			this._selectFunc = selectFunc;
			this.HasNext = hasNext;

			// The command is bound to processState and SelectAsync at construction.
			this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
		}

		async Task SelectAsync()
		{
			await this._selectFunc(this._course);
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
			// The label is looked up from resources on each read.
			get { return this._resourceLoader.GetString("Code_FreeCourse"); }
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
				// Checked when the proxy reports the free course's LocalCourseId as the current
				// course.
				return this._currentNote.IsCurrentCourse(this._course.LocalCourseId);
			}
		}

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

		#region [ICompatListItem]
		/// <summary>
		/// 項目を指定したモードで操作できるか判定します。
		/// </summary>
		public bool IsEnabled(CompatListViewMode mode)
		{
			// Only the Select capability is declared, so multi-select modes are judged against
			// Select alone.
			return CompatListViewItemCaps.Select.IsEnabled(mode.SelectionMode);
		}

		/// <summary>
		/// 選択されているかどうかを示す値を取得 または 設定します。
		/// </summary>
		public bool IsSelected  { get; set; }
		#endregion
	}
}
