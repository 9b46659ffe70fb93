/*
 * Drives a two-page folder browser for material folders. It keeps a stack of visited folders and
 * two item-collection slots that take turns as the visible (front) page and the hidden (back)
 * page. Navigation builds the next page's MaterialBoxItemCollection in the back slot, then changes
 * the stack depth so that slot's index becomes the front index, and raises notifications so the
 * view can flip pages. The load methods set the note session and ignore list, reset or keep the
 * stack, and then navigate. Release cancels and disposes both pages but keeps the stack and root,
 * so RestoreFolderAsync can return to the last folder when the home folder has not changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using DravoNia.Compat;
using DravoNia.UI;
using DravoNia.Foundation;
using QuataTix.Formatting;
using QuataTix.Models.Remote;
using QuataTix.Models.Materials;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.Views.Controls;


namespace QuataTix.ViewModels.DataExchange
{
	//////////////////////////////////////////////////////////////////////////////////////////////////

	public sealed class MaterialBoxViewModel : BindableBase, IMaterialBoxViewModel
	{
		//////////////////////////////////////////////////////////////////////////////////////////////

		#region プライベートメンバー変数

		private readonly IResourceLoader resourceLoader_;
		private readonly IWindowInformationService windowInformationService_;
		private readonly ICardClipViewModelFactory clipViewModelFactory_;
		private readonly INetworkStatusMonitor networkStatusMonitor_;
		/// <summary>
		/// Two page slots, indexed 0 and 1. Which slot is the front depends only on the parity of
		/// the stack depth, so the slots are never swapped, only refilled. Either slot may be null
		/// before the first navigation or after Release.
		/// </summary>
		private readonly MaterialBoxItemCollection[] doubleBufferedContents_;
		private readonly bool folderOnly_;

		/// <summary>
		/// Visited folders with the current one on top; its Count is StackDepth, which decides the
		/// front/back parity.
		/// </summary>
		private readonly Stack<MaterialBoxFolder> navigationStack_;
		/// <summary>
		/// Null when no root has been fetched or after LoadPrivateFolder; in that case
		/// CreateContents treats every folder as a non-home folder.
		/// </summary>
		private MaterialBoxRoot materialBoxRoot_;
		/// <summary>
		/// Passed unchanged to every collection that CreateContents builds; the load and release
		/// methods replace it rather than change it.
		/// </summary>
		private IReadOnlyCollection<long> ignoreDocumentGroupIds_;
		private INoteSession noteSession_;

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////////

		#region コンストラクタ

		public MaterialBoxViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
			IWindowInformationService windowInformationService, INetworkStatusMonitor networkStatusMonitor,
			ICardClipViewModelFactory clipViewModelFactory, bool folderOnly,
			Func<MaterialThumbnailRect, Task> itemClickFunc = null,
			Func<CompatListViewItem, Task> itemDeleteFunc = null, Func<Task> addSubFolderFunc = null)
		{
			this.resourceLoader_ = resourceLoader;
			this.windowInformationService_ = windowInformationService;
			this.clipViewModelFactory_ = clipViewModelFactory;
			this.networkStatusMonitor_ = networkStatusMonitor;
			this.folderOnly_ = folderOnly;
			this.navigationStack_ = new Stack<MaterialBoxFolder>();
			this.ViewMode = new BindableCompatListViewMode();
			this.doubleBufferedContents_ = new MaterialBoxItemCollection[2];
			this.ignoreDocumentGroupIds_ = new List<long>();
			// All commands built here share this one ProcessState instance.
			var processState = new ProcessState();

			this.GoToBackCommand = safeCommandFactory.FromSyncHandler(processState, this.GoToBack);

			// Each optional command stays null when its handler is omitted; the click and delete
			// commands are still passed into every collection, null or not.
			if(itemClickFunc != null)
			{
				this.ItemClickCommand = safeCommandFactory.FromAsyncHandler<MaterialThumbnailRect>(processState, itemClickFunc);
			}

			if(itemDeleteFunc != null)
			{
				this.ItemDeleteCommand = safeCommandFactory.FromAsyncHandler<CompatListViewItem>(processState, itemDeleteFunc);
			}

			if(addSubFolderFunc != null)
			{
				this.AddSubfolderCommand = safeCommandFactory.FromAsyncHandler(processState, addSubFolderFunc);
			}
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////////

		#region プロパティ

		public MaterialBoxItemCollection FrontContents
		{
			get
			{
				// Returns the front slot for the current depth: depth 1 gives slot 0 and depth 2
				// gives slot 1. The slot is null before any navigation and after Release.
				var index = this.GetFrontIndex(this.StackDepth);
				return this.doubleBufferedContents_[index];
			}
		}

		/// <summary>戻るコマンドを取得します。</summary>
		public ICommand GoToBackCommand { get; }

		/// <summary>戻れるか否かを取得します。</summary>
		public bool CanGoToBack
		{
			// The bottom entry of the stack is never popped, so going back needs at least two
			// entries.
			get { return this.navigationStack_.Count > 1; }
		}

		/// <summary>スタックの深さを取得します。</summary>
		public int StackDepth
		{
			get { return this.navigationStack_.Count; }
		}

		/// <summary>コンテンツ1を取得します。</summary>
		public IMaterialBoxItemCollection Content1
		{
			get { return this.doubleBufferedContents_[0]; }
		}

		/// <summary>コンテンツ2を取得します。</summary>
		public IMaterialBoxItemCollection Content2
		{
			get { return this.doubleBufferedContents_[1]; }
		}

		public BindableCompatListViewMode ViewMode { get; }

		public ICommand AddSubfolderCommand { get; }

		private ICommand ItemClickCommand { get; }

		private ICommand ItemDeleteCommand { get; }

		public bool CanEditCurrentFolderItems
		{
			get
			{
				// Editing needs a signed-in personal user and a loaded front page; if either is
				// missing the result is false, otherwise the folder decides from the user's role.
				var personalUser = this.noteSession_?.SignedInUser?.PersonalUser;
				if(personalUser == null)
				{
					return false;
				}

				var frontContents = this.FrontContents;
				if(frontContents == null)
				{
					return false;
				}

				return frontContents.Folder.CanEditChildren(personalUser.Role);
			}
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////////

		#region プライベートメソッド

		private int GetBackIndex(int stackDepth)
		{
			// A B A B ...
			return stackDepth % 2;
		}

		/// <summary>
		/// Always returns the slot opposite to GetBackIndex for the same depth. A push or pop
		/// changes the depth by one, so the old back index becomes the new front index: at depth 1
		/// the back is 1 and the front is 0, and after a push to depth 2 the front is 1.
		/// </summary>
		private int GetFrontIndex(int stackDepth)
		{
			// B A B A ...
			return (stackDepth + 1) % 2;
		}

		/// <summary>
		/// Maps the back slot to its bound property name so that a refill of that slot can be
		/// announced; slot 0 is Content1 and slot 1 is Content2.
		/// </summary>
		private string GetBackContentsPropertyName(int stackDepth)
		{
			var index = this.GetBackIndex(stackDepth);
			if(index == 0)
			{
				return nameof(this.Content1);
			}
			else // index == 1
			{
				return nameof(this.Content2);
			}
		}

		private string GetFrontContentsPropertyName(int stackDepth)
		{
			var frontIndex = this.GetFrontIndex(stackDepth);
			if(frontIndex == 0)
			{
				return nameof(this.Content1);
			}
			else // frontIndex == 1
			{
				return nameof(this.Content2);
			}
		}

		/// <summary>
		/// Raises only the properties derived from depth; each caller raises the slot property
		/// itself before calling this.
		/// </summary>
		private void NotifyFlipped()
		{
			this.OnPropertyChanged(nameof(this.StackDepth));
			this.OnPropertyChanged(nameof(this.CanGoToBack));
			this.OnPropertyChanged(nameof(this.CanEditCurrentFolderItems));
		}

		private MaterialBoxItemCollection CreateContents(MaterialBoxFolder targetFolder)
		{
			// Only the home folder page gets the true flag and the root's class folders; any other
			// folder, including a private folder, gets an empty class folder list. The home folder
			// is matched by DocumentGroupId, not by reference.
			if(this.materialBoxRoot_ != null && this.materialBoxRoot_.HomeFolder.DocumentGroupId == targetFolder.DocumentGroupId)
			{
				return new MaterialBoxItemCollection(
					this.resourceLoader_,
					this.windowInformationService_,
					this.networkStatusMonitor_,
					this.noteSession_,
					this.clipViewModelFactory_,
					true,
					this.materialBoxRoot_.HomeFolder,
					this.materialBoxRoot_.ClassFolders,
					this.ViewMode,
					this.folderOnly_,
					this.ignoreDocumentGroupIds_,
					this.ItemClickCommand,
					this.ItemDeleteCommand);
			}
			else
			{
				return new MaterialBoxItemCollection(
					this.resourceLoader_,
					this.windowInformationService_,
					this.networkStatusMonitor_,
					this.noteSession_,
					this.clipViewModelFactory_,
					false,
					targetFolder,
					new List<MaterialBoxFolder>(0),
					this.ViewMode,
					this.folderOnly_,
					this.ignoreDocumentGroupIds_,
					this.ItemClickCommand,
					this.ItemDeleteCommand);
			}

		}

		/// <summary>
		/// 「戻る」を実行する。
		/// </summary>
		private void GoToBack()
		{
			if(!this.CanGoToBack)
			{
				return;
			}

			// The front page is only cancelled here, not disposed, because it stays in its slot;
			// it is disposed later, when that slot becomes the back slot and is refilled.
			var frontIndex = this.GetFrontIndex(this.StackDepth);
			if(this.doubleBufferedContents_[frontIndex] != null)
			{
				this.doubleBufferedContents_[frontIndex].Cancel();
			}

			// The back index and its name are taken at the old depth; after the pop the depth
			// drops by one, so this slot becomes the front. Example: at depth 3 the back slot is
			// 1, and at depth 2 the front index is (2+1)%2 = 1.
			var backIndex = this.GetBackIndex(this.StackDepth);
			var backContentsPropertyName = this.GetBackContentsPropertyName(this.StackDepth);

			this.navigationStack_.Pop();

			// The parent page is rebuilt from scratch for the folder now on top; no earlier
			// collection is reused.
			var currentFolder = this.navigationStack_.Peek();
			var nextItems = this.CreateContents(currentFolder);

			if(this.doubleBufferedContents_[backIndex] != null)
			{
				this.doubleBufferedContents_[backIndex].Cancel();
				this.doubleBufferedContents_[backIndex].Dispose();
			}

			this.doubleBufferedContents_[backIndex] = nextItems;
			this.OnPropertyChanged(backContentsPropertyName);

			this.NotifyFlipped();
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////////

		#region 公開メソッド

		public void NavigateToLast()
		{
			// Does nothing on an empty stack, since Peek would throw.
			if(this.navigationStack_.Count < 1)
			{
				return;
			}

			// Unlike NavigateTo, the depth stays the same, so the current front slot is replaced
			// in place and its name is the one announced.
			var frontIndex = this.GetFrontIndex(this.StackDepth);
			var frontContentsPropertyName = this.GetFrontContentsPropertyName(this.StackDepth);

			var currentFolder = this.navigationStack_.Peek();
			// The rebuild uses the current session and ignore list, so it reflects whatever a load
			// method set since the page was created.
			var nextItems = this.CreateContents(currentFolder);

			if(this.doubleBufferedContents_[frontIndex] != null)
			{
				this.doubleBufferedContents_[frontIndex].Cancel();
				this.doubleBufferedContents_[frontIndex].Dispose();
			}
				
			this.doubleBufferedContents_[frontIndex] = nextItems;
			this.OnPropertyChanged(frontContentsPropertyName);

			this.NotifyFlipped();
		}

		/// <summary>ページを移動する。</summary>
		public void NavigateTo(MaterialBoxFolder targetFolder)
		{
			// 1. 表のページ側に残っている未実行処理をキャンセルする。
			var frontIndex = this.GetFrontIndex(this.StackDepth);
			if(this.doubleBufferedContents_[frontIndex] != null)
			{
				this.doubleBufferedContents_[frontIndex].Cancel();
			}

			// 2. 裏のページのアイテムを破棄する。イベントが発生しても、裏側は表示されていないので安心。
			var backIndex = this.GetBackIndex(this.StackDepth);
			var backContentsPropertyName = this.GetBackContentsPropertyName(this.StackDepth);

			// The new collection is built before the old back page is cancelled and disposed.
			var nextItems = this.CreateContents(targetFolder);

			if(this.doubleBufferedContents_[backIndex] != null)
			{
				this.doubleBufferedContents_[backIndex].Cancel();
				this.doubleBufferedContents_[backIndex].Dispose();
			}

			this.doubleBufferedContents_[backIndex] = nextItems;

			// The push happens after the slot is filled and before the notification, so listeners
			// reading FrontContents already see the filled slot. Example: at depth 0 slot 0 is
			// filled, and at depth 1 slot 0 is the front.
			this.navigationStack_.Push(targetFolder);

			this.OnPropertyChanged(backContentsPropertyName);

			this.NotifyFlipped();
		}

		/// <summary>保持しているリソースをすべて解放する。</summary>
		public void Release()
		{
			// Both slots are emptied, but the navigation stack and materialBoxRoot_ are kept,
			// which lets RestoreFolderAsync return to the last folder.
			if(this.doubleBufferedContents_[0] != null)
			{
				this.doubleBufferedContents_[0].Cancel();
				this.doubleBufferedContents_[0].Dispose();
				this.doubleBufferedContents_[0] = null;
			}

			if(this.doubleBufferedContents_[1] != null)
			{
				this.doubleBufferedContents_[1].Cancel();
				this.doubleBufferedContents_[1].Dispose();
				this.doubleBufferedContents_[1] = null;
			}

			this.ViewMode.Mode = CompatListViewMode.ItemClick;
			this.noteSession_ = null;
			this.ignoreDocumentGroupIds_ = new List<long>();
		}

		/// <summary>教材フォルダをロードする。</summary>
		public async Task RestoreFolderAsync(INoteSession noteSession, CancellationToken cancellationToken)
		{
			this.ViewMode.Mode = CompatListViewMode.ItemClick;
			this.noteSession_ = noteSession;
			// Restoring always replaces the ignore list with an empty one.
			this.ignoreDocumentGroupIds_ = new List<long>();

			var oldMaterialBoxRoot = this.materialBoxRoot_;
			this.materialBoxRoot_ = await this.noteSession_.GetMaterialBoxRootAsync(cancellationToken);

			// A first load or a different home folder restarts the stack at home; the same home
			// folder keeps the stack and only rebuilds the top folder's page. After
			// LoadPrivateFolder the stored root is null, so this branch restarts at home.
			if(oldMaterialBoxRoot == null || oldMaterialBoxRoot.HomeFolder.DocumentGroupId != this.materialBoxRoot_.HomeFolder.DocumentGroupId)
			{
				this.navigationStack_.Clear();
				this.NavigateTo(this.materialBoxRoot_.HomeFolder);
			}
			else
			{
				this.NavigateToLast();
			}
		}

		/// <summary>教材フォルダをロードする。</summary>
		public async Task LoadHomeFolderAsync(INoteSession noteSession, IReadOnlyCollection<long> ignoreDocumentGroupIds, CancellationToken cancellationToken)
		{
			this.ViewMode.Mode = CompatListViewMode.ItemClick;
			this.noteSession_ = noteSession;
			this.ignoreDocumentGroupIds_ = ignoreDocumentGroupIds;

			this.materialBoxRoot_ = await this.noteSession_.GetMaterialBoxRootAsync(cancellationToken);

			// Unlike RestoreFolderAsync, this always resets the stack, even when the home folder
			// is unchanged.
			this.navigationStack_.Clear();
			this.NavigateTo(this.materialBoxRoot_.HomeFolder);
		}

		/// <summary>教材フォルダをロードする。</summary>
		public void LoadPrivateFolder(INoteSession noteSession, IReadOnlyCollection<long> ignoreDocumentGroupIds)
		{
			this.ViewMode.Mode = CompatListViewMode.ItemClick;
			this.noteSession_ = noteSession;
			this.ignoreDocumentGroupIds_ = ignoreDocumentGroupIds;
			// Clearing the root makes CreateContents treat the private folder as a non-home
			// folder, and makes a later RestoreFolderAsync start from home.
			this.materialBoxRoot_ = null;

			var singnedInUser = noteSession.SignedInUser;
			// The folder name comes from a localized format string filled with the user's
			// formatted name. The session must have a signed-in user here, because SignedInUser is
			// dereferenced directly.
			var privateFolder = MaterialBoxFolder.CreatePrivateFolder(
				string.Format(this.resourceLoader_.GetString("Code_PrivateFolderNameFormat"), UserNameFormatter.Format(singnedInUser.PersonalUser)));
			this.navigationStack_.Clear();
			this.NavigateTo(privateFolder);
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////////
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////
}
