/*
 * Lists one material-box folder as bindable item view models and fills itself in a single
 * incremental load. The first load waits for the network if needed and fetches the folder's
 * contents from the note session. It then adds, in order, the generated private, school and
 * teacher folders (only at the user root), any class subfolders, the fetched subfolders and,
 * unless the list is folder-only, the files. After that load, `HasMoreItems` turns false. `Cancel`
 * and `Dispose` share a flag and a token context with the loader. `OnCollectionChanged` keeps
 * `IsEmpty` in step with adds and removes. `InsertSubfolder` places a new folder among the leading
 * folder entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Formatting;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class MaterialBoxItemCollection : ObservableCollection<IMaterialBoxItemViewModel>, IMaterialBoxItemCollection, ISupportIncrementalLoading, IDisposable
    {
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly List<MaterialBoxFolder> _classSubfolders;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly bool _folderOnly;
        private readonly IReadOnlyCollection<long> _ignoreDocumentGroupIds;
        private readonly bool _isUserRootFolder;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly INoteSession _noteSession;
        private readonly IResourceLoader _resourceLoader;
        private readonly IWindowInformationService _windowInformationService;

        private bool _isCanceled;
        private bool _isDisposed;
        private bool _isEmpty;
        /// <summary>
        /// Counts failed fetch attempts for backoff. It is raised before each fetch, capped at 4,
        /// and reset to 0 only after a successful fetch, so it stays above zero after a failure.
        /// </summary>
        private int _retryCount;

        public MaterialBoxItemCollection(
            IResourceLoader resourceLoader,
            IWindowInformationService windowInformationService,
            INetworkStatusMonitor networkStatusMonitor,
            INoteSession noteSession,
            ICardClipViewModelFactory clipViewModelFactory,
            bool isUserRootFolder,
            MaterialBoxFolder folder,
            List<MaterialBoxFolder> classSubfolders,
            BindableCompatListViewMode viewMode,
            bool folderOnly,
            IReadOnlyCollection<long> ignoreDocumentGroupIds,
            ICommand itemClickCommand,
            ICommand itemDeleteCommand)
        {
            _cancellationTokenContext = new CancellationTokenContext();

            _resourceLoader = resourceLoader;
            _windowInformationService = windowInformationService;
            _networkStatusMonitor = networkStatusMonitor;
            _noteSession = noteSession;
            _clipViewModelFactory = clipViewModelFactory;
            _isUserRootFolder = isUserRootFolder;
            Folder = folder;
            _classSubfolders = classSubfolders;
            _folderOnly = folderOnly;
            _ignoreDocumentGroupIds = ignoreDocumentGroupIds;

            // Starts true so the incremental-loading list asks for the first load.
            HasMoreItems = true;
            ProcessState = new ProcessState();
            ViewMode = viewMode;
            ItemClickCommand = itemClickCommand;
            ItemDeleteCommand = itemDeleteCommand;
        }

        public MaterialBoxFolder Folder { get; }

        /// <summary>
        /// Runs only once. It cancels any pending load, and later load requests end at once.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            Cancel();
        }

        public ProcessState ProcessState { get; }

        public BindableCompatListViewMode ViewMode { get; }

        public ICommand ItemClickCommand { get; }

        public ICommand ItemDeleteCommand { get; }

        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }
            // Raises a change for `IsVisibleEmptyMessage` as well, because that property is
            // derived from `_isEmpty`.
            private set
            {
                if (_isEmpty == value)
                {
                    return;
                }

                _isEmpty = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsVisibleEmptyMessage)));
            }
        }

        /// <summary>
        /// Folder-only lists never show the empty message, even when nothing was added.
        /// </summary>
        public bool IsVisibleEmptyMessage => !_folderOnly && _isEmpty;

        public bool IsHomeFolder => Folder.IsHomeFolder;

        public string Name => Folder.Name;

        public bool HasMoreItems { get; private set; }

        /// <summary>
        /// The requested count is ignored. Each call tries to load the whole folder at once.
        /// </summary>
        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return LoadItemsAsync().AsAsyncOperation();
        }

        private async Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            // Processing state covers the whole load and ends on every exit path, including the
            // early return and both catch blocks.
            using (ProcessState.BeginProcessing())
            {
                uint count = 0;

                try
                {
                    // After `Cancel` or `Dispose`, no fetch happens and the list is told there is
                    // nothing more to load.
                    if (_isCanceled || _isDisposed)
                    {
                        HasMoreItems = false;
                        return new LoadMoreItemsResult { Count = 0 };
                    }

                    using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var token = tokenProvider.Token;

                        token.ThrowIfCancellationRequested();

                        // Runs only on a retry with the network up. For example, after one failed
                        // fetch `_retryCount` is 1, so this call waits out backoff step 1 and
                        // revalidates the items already shown before fetching again.
                        if (_networkStatusMonitor.IsAvailable && _retryCount > 0)
                        {
                            await ExponentialBackoff.DelayAsync(_retryCount, token);

                            foreach (var item in Items)
                            {
                                item.Validate();
                            }
                        }

                        // Waits on the same token, so `Cancel` can end a wait for connectivity.
                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            await _networkStatusMonitor.WaitAvailableAsync(token);
                        }

                        // The count is raised before the fetch, so a throwing fetch leaves it
                        // raised for the next attempt's backoff. Repeated failures go 1, 2, 3, 4
                        // and then stay at 4, because Math.Min(4 + 1, 4) is 4.
                        _retryCount = Math.Min(_retryCount + 1, 4);

                        var contents = await _noteSession.TryGetMaterialBoxContentsAsync(Folder, token);

                        _retryCount = 0;

                        // Checked again after the await, so a cancel during the fetch adds no
                        // items.
                        token.ThrowIfCancellationRequested();

                        var signedInUser = _noteSession.SignedInUser;
                        var role = signedInUser.PersonalUser.Role;

                        // Only the user's root folder gets these generated entries. They come
                        // before any fetched item.
                        if (_isUserRootFolder)
                        {
                            var privateFolder = new MaterialBoxFolderViewModel(
                                MaterialBoxFolder.CreatePrivateFolder(
                                    string.Format(
                                        _resourceLoader.GetString("Code_PrivateFolderNameFormat"),
                                        UserNameFormatter.Format(signedInUser.PersonalUser))),
                                role);

                            Add(privateFolder);
                            ++count;

                            // A group id of zero counts as no school group, so that folder is left
                            // out.
                            if (signedInUser.SchoolDocumentGroupId != 0)
                            {
                                var sharedSchoolFolder = new MaterialBoxFolderViewModel(
                                    MaterialBoxFolder.CreateSharedInSchoolFolder(
                                        _resourceLoader.GetString("Code_SchoolSharedFolder"),
                                        signedInUser.SchoolDocumentGroupId),
                                    role);

                                Add(sharedSchoolFolder);
                                ++count;
                            }

                            // The teachers' shared folder needs both the teacher role and a
                            // non-zero group id.
                            if (role == Role.Teacher && signedInUser.TeacherDocumentGroupId != 0)
                            {
                                var sharedTeachersFolder = new MaterialBoxFolderViewModel(
                                    MaterialBoxFolder.CreateSharedInTeachersFolder(
                                        _resourceLoader.GetString("Code_TeacherSharedFolder"),
                                        signedInUser.TeacherDocumentGroupId),
                                    role);

                                Add(sharedTeachersFolder);
                                ++count;
                            }
                        }

                        if (_classSubfolders != null)
                        {
                            foreach (var classFolder in _classSubfolders)
                            {
                                var classSharedFolder = new MaterialBoxFolderViewModel(classFolder, role);

                                Add(classSharedFolder);
                                ++count;
                            }
                        }

                        // Fetched subfolders whose document group id is in the ignore list are
                        // skipped. That list is read here without a null check whenever any folder
                        // is returned.
                        foreach (var folder in contents.Folders)
                        {
                            if (_ignoreDocumentGroupIds.Contains(folder.DocumentGroupId))
                            {
                                continue;
                            }

                            var folderViewModel = new MaterialBoxFolderViewModel(folder, role);

                            Add(folderViewModel);
                            ++count;
                        }

                        if (!_folderOnly)
                        {
                            // Assets are shown as supported or unsupported items. Documents get
                            // their own view model. A file of any other type is skipped and not
                            // counted.
                            foreach (var file in contents.Files)
                            {
                                var asset = file as MaterialBoxAsset;

                                if (asset != null)
                                {
                                    if (MaterialBoxAssetViewModel.IsSupported(asset))
                                    {
                                        var assetViewModel = new MaterialBoxAssetViewModel(
                                            _resourceLoader,
                                            _windowInformationService,
                                            _noteSession,
                                            _clipViewModelFactory,
                                            asset);

                                        Add(assetViewModel);
                                        ++count;
                                    }
                                    else
                                    {
                                        var unsupportedItemViewModel = new MaterialBoxUnsupportedItemViewModel(
                                            _resourceLoader,
                                            _noteSession,
                                            asset);

                                        Add(unsupportedItemViewModel);
                                        ++count;
                                    }

                                    continue;
                                }

                                var document = file as MaterialBoxDocument;

                                if (document != null)
                                {
                                    var documentViewModel = new MaterialBoxDocumentViewModel(
                                        _resourceLoader,
                                        _noteSession,
                                        _clipViewModelFactory,
                                        document);

                                    Add(documentViewModel);
                                    ++count;

                                    continue;
                                }
                            }
                        }

                        // A completed load ends incremental loading. The folder is never fetched
                        // in pages.
                        HasMoreItems = false;

                        // Only a load that added nothing sets `IsEmpty` to true here. Any `Add`
                        // has already set it to false through `OnCollectionChanged`.
                        if (count <= 0)
                        {
                            IsEmpty = true;
                        }

                        return new LoadMoreItemsResult { Count = count };
                    }
                }
                catch (OperationCanceledException)
                {
                    HasMoreItems = false;

                    return new LoadMoreItemsResult { Count = count };
                }
                catch (Exception e)
                {
                    Log.Warn(e);

                    return new LoadMoreItemsResult { Count = 0 };
                }
            }
        }

        /// <summary>
        /// Returns the index before the first non-folder item, or before the first subfolder whose
        /// name sorts after the new one by ordinal comparison. For example, with [Private, A, C,
        /// file] where A and C are subfolders, inserting "B" passes Private and A, stops at C, and
        /// returns 2. Non-subfolder folders are stepped over without comparison. If no item stops
        /// the scan, it returns `Count`, so the folder is appended. Every item whose `IsFolder` is
        /// true must be a `MaterialBoxFolderViewModel`, or the cast throws.
        /// </summary>
        private int FindSubfolderInsertIndex(MaterialBoxFolder subfolder)
        {
            int insertIndex;

            for (insertIndex = 0; insertIndex < Count; ++insertIndex)
            {
                var item = this[insertIndex];

                if (!item.IsFolder)
                {
                    break;
                }

                var folder = (MaterialBoxFolderViewModel)item;

                if (folder.IsSubFolder && string.CompareOrdinal(folder.MaterialName, subfolder.Name) > 0)
                {
                    break;
                }
            }

            return insertIndex;
        }

        public void InsertSubfolder(MaterialBoxFolder subfolder)
        {
            // The view model uses the signed-in user's current role, the same as loaded folders.
            var subfolderViewModel = new MaterialBoxFolderViewModel(subfolder, _noteSession.SignedInUser.PersonalUser.Role);

            // An empty list takes the folder at the end with no scan.
            if (Count == 0)
            {
                Add(subfolderViewModel);

                return;
            }

            var insertIndex = FindSubfolderInsertIndex(subfolder);

            Insert(insertIndex, subfolderViewModel);
        }

        /// <summary>
        /// Only `Add` and `Remove` update `IsEmpty`. `Reset`, `Replace` and `Move` leave it as it
        /// was. The flag is updated before the base call, so collection-change handlers already see
        /// the new value.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    IsEmpty = false;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (Count == 0)
                    {
                        IsEmpty = true;
                    }
                    break;
            }

            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Idempotent. Sets the flag that makes later loads return at once, and cancels tokens from
        /// the shared context so that a running wait or fetch stops.
        /// </summary>
        public void Cancel()
        {
            if (_isCanceled)
            {
                return;
            }

            _isCanceled = true;

            _cancellationTokenContext.Cancel();
        }
    }
}
