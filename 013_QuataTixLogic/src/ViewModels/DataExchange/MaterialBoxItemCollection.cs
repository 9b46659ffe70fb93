/*
 * Holds the item view models for one material box folder and fills them through the XAML
 * incremental-loading contract. Each load waits for the network, backs off after a failed attempt,
 * and fetches the folder contents from the note session. It then appends, in order, the synthetic
 * root folders, the supplied class subfolders, the fetched folders and, unless folder-only, the
 * file view models. A successful load sets HasMoreItems to false, so the folder is read in a
 * single pass. Cancel and Dispose share one cancellation context, which stops the current load and
 * any later ones.
 */
namespace QuataTix.Logic.ViewModels.DataExchange
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using DravoNia.Foundation;
	using DravoNia.Logging;
	using DravoNia.UI;
	using QuataTix.Logic.Formatting;
	using QuataTix.Logic.Models.Materials;
	using QuataTix.Logic.Models.Remote;
	using QuataTix.Logic.ViewModels.Cards;
	using QuataTix.Logic.Services;
	using QuataTix.Logic.Services.Sessions;
	using Microsoft.Practices.Prism.StoreApps.Interfaces;
	using Windows.Foundation;
	using Windows.UI.Xaml.Data;

	public sealed class MaterialBoxItemCollection : ObservableCollection<IMaterialBoxItemViewModel>, IMaterialBoxItemCollection, ISupportIncrementalLoading, IDisposable
	{
		/// <summary>
		/// Token source shared by every load; Cancel signals it, so an in-flight fetch or wait ends
		/// with OperationCanceledException.
		/// </summary>
		private readonly CancellationTokenContext _cancellationTokenContext = new CancellationTokenContext();
		private readonly IResourceLoader _resourceLoader;
		private readonly ISafeCommandFactory _safeCommandFactory;
		private readonly IWindowInformationService _windowInformationService;
		private readonly INetworkStatusMonitor _networkStatusMonitor;
		private readonly INoteSession _noteSession;
		private readonly ICardClipViewModelFactory _clipViewModelFactory;
		/// <summary>
		/// When true, a load first adds the private, school-shared and teacher-shared folders
		/// before the fetched contents.
		/// </summary>
		private readonly bool _isUserRootFolder;
		/// <summary>
		/// Added before the fetched folders on each load; when null, no class folders are added.
		/// </summary>
		private readonly List<MaterialBoxFolder> _classSubfolders;
		private readonly Action<MaterialBoxFolder> _navigateToAction;
		private readonly Func<IMaterialBoxItemViewModel, Task> _renameFunc;
		private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
		private readonly Func<IMaterialBoxUnsupportedItemViewModel, Task> _unsupportedItemPreviewFunc;
		private readonly BooleanViewModel _isSelecting;
		private readonly BooleanViewModel _isCheckMarkVisible;
		/// <summary>
		/// When true, files are skipped and the empty message stays hidden even if the folder has
		/// no items.
		/// </summary>
		private readonly bool _folderOnly;
		/// <summary>
		/// Applied only to folders returned by the fetch, not to the synthetic or class folders.
		/// </summary>
		private readonly IReadOnlyCollection<long> _ignoreDocumentGroupIds;

		private bool _isCanceled;

		private bool _isDisposed;

		private bool _isEmpty;

		/// <summary>
		/// Attempts since the last successful fetch, capped at 4. Example: the first load sees 0,
		/// so there is no delay, and it becomes 1 before the fetch. If the fetch throws, it stays 1
		/// and the next load backs off with 1, then raises it to 2.
		/// </summary>
		private int _retryCount;

		public MaterialBoxItemCollection(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IWindowInformationService windowInformationService, INetworkStatusMonitor networkStatusMonitor, INoteSession noteSession, ICardClipViewModelFactory clipViewModelFactory, bool isUserRootFolder, MaterialBoxFolder folder, List<MaterialBoxFolder> classSubfolders, Action<MaterialBoxFolder> navigateToAction, Func<IMaterialBoxItemViewModel, Task> renameFunc, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc, Func<IMaterialBoxUnsupportedItemViewModel, Task> unsupportedItemPreviewFunc, BooleanViewModel isSelecting, BooleanViewModel isCheckMarkVisible, bool folderOnly, IReadOnlyCollection<long> ignoreDocumentGroupIds)
		{
			this._resourceLoader = resourceLoader;
			this._safeCommandFactory = safeCommandFactory;
			this._windowInformationService = windowInformationService;
			this._networkStatusMonitor = networkStatusMonitor;
			this._noteSession = noteSession;
			this._clipViewModelFactory = clipViewModelFactory;
			this._isUserRootFolder = isUserRootFolder;
			this.Folder = folder;
			this._classSubfolders = classSubfolders;
			this._navigateToAction = navigateToAction;
			this._renameFunc = renameFunc;
			this._documentPreviewFunc = documentPreviewFunc;
			this._unsupportedItemPreviewFunc = unsupportedItemPreviewFunc;
			this._isSelecting = isSelecting;
			this._isCheckMarkVisible = isCheckMarkVisible;
			this._folderOnly = folderOnly;
			this._ignoreDocumentGroupIds = ignoreDocumentGroupIds;
			// Starts true so the bound list control asks for the first load.
			this.HasMoreItems = true;
			this.ProcessState = new ProcessState();
		}

		public MaterialBoxFolder Folder
		{
			get;
		}

		/// <summary>
		/// Repeated calls do nothing; the first call also cancels any running load.
		/// </summary>
		public void Dispose()
		{
			if (this._isDisposed)
			{
				return;
			}
			this._isDisposed = true;
			this.Cancel();
		}

		public IBooleanViewModel IsSelecting => this._isSelecting;

		public IBooleanViewModel IsCheckMarkVisible => this._isCheckMarkVisible;

		public ProcessState ProcessState
		{
			get;
		}

		/// <summary>
		/// Also raises IsVisibleEmptyMessage, since that property is derived from this value.
		/// </summary>
		public bool IsEmpty
		{
			get => this._isEmpty;
			private set
			{
				if (this._isEmpty == value)
				{
					return;
				}
				this._isEmpty = value;
				this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsEmpty)));
				this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsVisibleEmptyMessage)));
			}
		}

		public bool IsVisibleEmptyMessage => !this._folderOnly && this._isEmpty;

		public bool IsHomeFolder => this.Folder.IsHomeFolder;

		public string Name => this.Folder.Name;

		public bool HasMoreItems
		{
			get;
			private set;
		}

		/// <summary>
		/// The requested count is ignored, because one call loads the whole folder.
		/// </summary>
		public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count) => this.LoadItemsAsync().AsAsyncOperation();

		private async Task<LoadMoreItemsResult> LoadItemsAsync()
		{
			// Marks the collection as busy for the whole load, including network waits and
			// back-off delays.
			using (this.ProcessState.BeginProcessing())
			{
				var loadedCount = 0u;
				try
				{
					// After Cancel or Dispose, loading is shut off so the control stops asking for
					// more.
					if (this._isCanceled || this._isDisposed)
					{
						this.HasMoreItems = false;
						return new LoadMoreItemsResult { Count = 0 };
					}
					using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
					{
						CancellationToken token;
						token = tokenProvider.Token;
						token.ThrowIfCancellationRequested();
						// Back-off applies only after a failed attempt while online; when offline,
						// the code waits for connectivity below instead.
						if (this._networkStatusMonitor.IsAvailable && this._retryCount > 0)
						{
							await ExponentialBackoff.DelayAsync(this._retryCount, token);
						}

						// After connectivity returns, each item already shown is asked to Validate
						// itself.
						if (!this._networkStatusMonitor.IsAvailable)
						{
							await this._networkStatusMonitor.WaitAvailableAsync(token);
							foreach (var x in this.Items)
							{
								x.Validate();
							}
						}
						this._retryCount = Math.Min(this._retryCount + 1, 4);

						var contents = await this._noteSession.TryGetMaterialBoxContentsAsync(this.Folder, token);
						this._retryCount = 0;
						token.ThrowIfCancellationRequested();
						var signedInUser = this._noteSession.SignedInUser;
						var role = signedInUser.PersonalUser.Role;
						MaterialBoxFolder privateFolder;
						MaterialBoxFolderViewModel privateFolderViewModel;
						MaterialBoxFolder schoolFolder;
						MaterialBoxFolderViewModel schoolFolderViewModel;
						MaterialBoxFolder teacherFolder;
						MaterialBoxFolderViewModel teacherFolderViewModel;
						// 第1階層目のフォルダのとき
						if (this._isUserRootFolder)
						{
							// The private folder name comes from the Code_PrivateFolderNameFormat
							// resource, filled with the formatted name of the signed-in user.
							privateFolder = MaterialBoxFolder.CreatePrivateFolder(string.Format(this._resourceLoader.GetString("Code_PrivateFolderNameFormat"), UserNameFormatter.Format(signedInUser.PersonalUser)));
							privateFolderViewModel = new MaterialBoxFolderViewModel(this._safeCommandFactory, privateFolder, role, this._navigateToAction, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
							this.Add(privateFolderViewModel);
							++loadedCount;
							// A school group id of 0 means no school-shared folder is added.
							if (signedInUser.SchoolDocumentGroupId != 0)
							{
								schoolFolder = MaterialBoxFolder.CreateSharedInSchoolFolder(this._resourceLoader.GetString("Code_SchoolSharedFolder"), signedInUser.SchoolDocumentGroupId);
								schoolFolderViewModel = new MaterialBoxFolderViewModel(this._safeCommandFactory, schoolFolder, role, this._navigateToAction, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
								this.Add(schoolFolderViewModel);
								++loadedCount;
							}
							// The teacher-shared folder needs both the Teacher role and a non-zero
							// teacher group id.
							if ((role == Role.Teacher) && (signedInUser.TeacherDocumentGroupId != 0))
							{
								teacherFolder = MaterialBoxFolder.CreateSharedInTeachersFolder(this._resourceLoader.GetString("Code_TeacherSharedFolder"), signedInUser.TeacherDocumentGroupId);
								teacherFolderViewModel = new MaterialBoxFolderViewModel(this._safeCommandFactory, teacherFolder, role, this._navigateToAction, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
								this.Add(teacherFolderViewModel);
								++loadedCount;
							}
						}

						// 生徒の「クラス共有」フォルダ
						if (this._classSubfolders != null)
						{
							foreach (var subfolder in this._classSubfolders)
							{
								var viewModel = new MaterialBoxFolderViewModel(this._safeCommandFactory, subfolder, role, this._navigateToAction, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
								this.Add(viewModel);
								++loadedCount;
							}
						}

						// Fetched folders come before files, so FindSubfolderInsertIndex can rely
						// on folders forming the leading block.
						foreach (var folder in contents.Folders)
						{
							if (this._ignoreDocumentGroupIds.Contains(folder.DocumentGroupId))
							{
								// skip this folder
								continue;
							}
							var viewModel = new MaterialBoxFolderViewModel(this._safeCommandFactory, folder, role, this._navigateToAction, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
							this.Add(viewModel);
							++loadedCount;
						}

						if (!this._folderOnly)
						{
							foreach (var file in contents.Files)
							{
								// Assets split into supported and unsupported view models; an
								// entry that is neither an asset nor a document is dropped and not
								// counted.
								var asset = file as MaterialBoxAsset;
								if (asset != null)
								{
									if (MaterialBoxAssetViewModel.IsSupported(asset) == true)
									{
										var viewModel = new MaterialBoxAssetViewModel(this._resourceLoader, this._safeCommandFactory, this._windowInformationService, this._noteSession, this._clipViewModelFactory, asset, this._documentPreviewFunc, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
										this.Add(viewModel);
										++loadedCount;
									}
									else
									{
										var viewModel = new MaterialBoxUnsupportedItemViewModel(this._resourceLoader, this._safeCommandFactory, this._noteSession, asset, this._unsupportedItemPreviewFunc, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
										this.Add(viewModel);
										++loadedCount;
									}
								}
								else
								{
									var document = file as MaterialBoxDocument;
									if (document != null)
									{
										var viewModel = new MaterialBoxDocumentViewModel(this._resourceLoader, this._safeCommandFactory, this._noteSession, this._clipViewModelFactory, document, this._documentPreviewFunc, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
										this.Add(viewModel);
										++loadedCount;
									}
								}
							}
						}

						// One successful pass is final; IsEmpty is set here only when nothing was
						// added, since each Add already clears it.
						this.HasMoreItems = false;
						if (loadedCount <= 0)
						{
							this.IsEmpty = true;
						}
						return new LoadMoreItemsResult { Count = loadedCount };
					}
				}
				catch (OperationCanceledException)
				{
					// Loading stops after a cancellation, and the result reports the items added
					// before it.
					this.HasMoreItems = false;
					return new LoadMoreItemsResult { Count = loadedCount };
				}
				catch (Exception exception)
				{
					// Other failures are logged, and HasMoreItems stays true, so the control may
					// request again; that retry then goes through the back-off above.
					Log.Warn(exception);
					return new LoadMoreItemsResult { Count = 0 };
				}
			}
		}

		/// <summary>
		/// サブフォルダのコレクション内での挿入位置を求める。
		/// 自分（サブフォルダ）よりも名前の辞書順で後にアイテムがあれば、最初に見つかった箇所がインサート位置になる
		/// </summary>
		private int FindSubfolderInsertIndex(MaterialBoxFolder subfolder)
		{
			// Scans from the start and returns the first non-folder index, or the first subfolder
			// whose name sorts ordinally after the new one, else Count. Example: [private, "B",
			// "D", file] with "C" inserted: private is skipped as not a subfolder, "B" sorts
			// before "C", and "D" returns 2.
			int i;
			for (i = 0; i < this.Count; ++i)
			{
				var viewModel = this[i];
				if (!viewModel.IsFolder)
				{
					return i;
				}

				// Items that report IsFolder are expected to be MaterialBoxFolderViewModel
				// instances for this cast to hold.
				var folderViewModel = (MaterialBoxFolderViewModel)viewModel;
				if (folderViewModel.IsSubFolder && (string.CompareOrdinal(folderViewModel.MaterialName, subfolder.Name) > 0))
				{
					return i;
				}
			}
			return i;
		}

		public void InsertSubfolder(MaterialBoxFolder subfolder)
		{
			// The role is read from the session at insert time, not cached from the last load.
			var viewModel = new MaterialBoxFolderViewModel(this._safeCommandFactory, subfolder, this._noteSession.SignedInUser.PersonalUser.Role, this._navigateToAction, this._renameFunc, this._isSelecting, this._isCheckMarkVisible);
			// 単に追加する
			if (this.Count == 0)
			{
				this.Add(viewModel);
				return;
			}

			// 描画順を考慮して挿入する
			var index = this.FindSubfolderInsertIndex(subfolder);
			this.Insert(index, viewModel);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Add clears IsEmpty, and Remove sets it only when the last item goes; Replace, Move
			// and Reset leave it unchanged.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				this.IsEmpty = false;
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				if (this.Count == 0)
				{
					this.IsEmpty = true;
				}
			}
			// IsEmpty is updated before the base raises CollectionChanged, so handlers see the new
			// value.
			base.OnCollectionChanged(e);
		}

		public void Cancel()
		{
			// Only the first call signals the context; later loads return at once with a count of
			// zero.
			if (this._isCanceled)
			{
				return;
			}
			this._isCanceled = true;
			this._cancellationTokenContext.Cancel();
		}
	}
}
