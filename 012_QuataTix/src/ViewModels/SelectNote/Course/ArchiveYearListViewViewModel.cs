/*
 * Builds the page content for a list of archive years. The constructor creates a private
 * LoadingState and an empty-message holder. It passes both, along with the caller's process state,
 * session, current-note proxy and select callback, into ArchiveYearGroupViewModelCollection, which
 * then serves as ItemGroups. Title is read from resources. Subtitle, message, header button and
 * delete command are fixed empty, false or null. DisposeAsync forwards to the collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
	/// <summary>
	/// 講義アーカイブ年の一覧画面のViewModelです。
	/// </summary>
	public sealed class ArchiveYearListViewViewModel : IListPageContentViewModel, IPageContentViewModel, IAsyncDisposable
	{
		/// <summary>
		/// Kept only so Title can look up its resource string on every get.
		/// </summary>
		private readonly IResourceLoader _resourceLoader;
		private readonly ArchiveYearGroupViewModelCollection _itemGroups;

		public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

		/// <summary>
		/// クラスのインスタンスを初期化します。
		/// </summary>
		public ArchiveYearListViewViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, IUserSession userSession, ICurrentNoteProxy currentNote, Func<string, Task> selectFunc)
		{
			this._resourceLoader = resourceLoader;

			// This one instance is both exposed as EmptyMessage and passed to the collection, so
			// the page and the collection share the same object by reference.
			StringViewModel emptyMessage = new StringViewModel();
			this.EmptyMessage = emptyMessage;
			// This new ProcessState is separate from the processState argument, and the collection
			// receives both. It must be assigned before the collection is built, because that call
			// reads this.LoadingState.
			this.LoadingState = new ProcessState();

			this._itemGroups = new ArchiveYearGroupViewModelCollection(resourceLoader, safeCommandFactory, this.LoadingState, processState, emptyMessage, userSession, currentNote, selectFunc);
		}

		#region [IListPageContentViewModel]

		/// <summary>
		/// リスト表示の項目を取得します。
		/// </summary>
		public IEnumerable<IListItemGroupViewModel> ItemGroups
		{
			// Returns the collection object itself rather than a snapshot, so later changes to its
			// groups are seen by the binding.
			get { return this._itemGroups; }
		}

		#endregion

		#region [IPageContentViewModel]

		/// <summary>
		/// タイトルを取得します。
		/// </summary>
		public string Title
		{
			// The resource is looked up on each read rather than cached.
			get { return this._resourceLoader.GetString("Code_ArchiveCourses"); }
		}

		/// <summary>
		/// サブタイトルを取得します。
		/// </summary>
		public string Subtitle
		{
			get { return string.Empty; }
		}

		#endregion

		#region [IMessageContextViewModel]

		/// <summary>
		/// メッセージが存在するかどうかを示す値を取得します。
		/// </summary>
		public bool HasMessage
		{
			get { return false; }
		}

		/// <summary>
		/// メッセージを取得します。
		/// </summary>
		public string Message
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// リストが空の場合に表示するメッセージを取得します。
		/// </summary>
		public IStringViewModel EmptyMessage { get; }

		#endregion

		#region [IHeaderButtonContextViewModel]

		/// <summary>
		/// ヘッダーボタンが存在するかどうかを示す値を取得します。
		/// </summary>
		public bool HasHeaderButton
		{
			get { return false; }
		}

		/// <summary>
		/// ヘッダーボタンに表示する文字列を取得します。
		/// </summary>
		public string HeaderButtonText
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// ヘッダーボタンクリックコマンドを取得します。
		/// </summary>
		public System.Windows.Input.ICommand HeaderButtonClickCommand
		{
			// Null together with HasHeaderButton false means the page offers no header action.
			get { return null; }
		}

		#endregion

		#region [IItemDeleteViewModel]

		/// <summary>
		/// 削除ボタンクリックコマンドを取得します。
		/// </summary>
		public System.Windows.Input.ICommand ItemDeleteCommand
		{
			get { return null; }
		}

		#endregion

		#region [IProcessViewModel]

		public ProcessState LoadingState { get; }

		#endregion

		#region [IAsyncDisposable]

		/// <summary>
		/// 使用者側で管理しているリソースを解放します。
		/// </summary>
		public async Task DisposeAsync()
		{
			// The collection is the only member this instance disposes; the owner must await this
			// call.
			await this._itemGroups.DisposeAsync();
		}

		#endregion
	}
}
