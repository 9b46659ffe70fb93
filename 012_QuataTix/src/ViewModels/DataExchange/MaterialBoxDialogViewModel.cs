/*
 * Drives a dialog that browses a remote material box through a note session and returns a CardClip
 * when the user confirms a document or asset in the preview. The constructor builds a
 * MaterialBoxViewModel wired to this class's item-click and item-delete handlers, along with
 * nested folder-picker, name-query, preview and unsupported-item dialogs that this class shows and
 * cancels. ShowDialogAsync must run first: it resets edit state, stores the INoteSession that
 * every add, rename, move, copy and delete call goes through, and restores the current folder.
 * Each Begin command switches the list view mode and raises one of four edit flags. The matching
 * selection command then reads the checked items from FrontContents, calls the session, updates
 * the local list and ends the edit.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using Prism.Events;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// The result type is CardClip, and only ShowDocumentPreviewDialogAsync produces one, by
    /// calling Submit after a preview that was not cancelled.
    /// </summary>
    public sealed class MaterialBoxDialogViewModel : DialogSource<CardClip>, IMaterialBoxDialogViewModel
    {
        /// <summary>
        /// Owns the item list. Its FrontContents is the collection that every edit method reads the
        /// selection from and updates once a server call has succeeded.
        /// </summary>
        private readonly MaterialBoxViewModel _materialBoxViewModel;
        private readonly IMessageDialogService _messageDialogService;
        private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;
        private readonly QueryTextDialogViewModel _queryNameDialogViewModel;
        private readonly IResourceLoader _resourceLoader;
        private readonly SelectMaterialBoxFolderDialogViewModel _selectMaterialBoxFolderDialogViewModel;
        private readonly MaterialBoxUnsupportedItemDialogViewModel _unsupportedItemDialogViewModel;
        private readonly IUserSessionService _userSessionService;

        /// <summary>
        /// Null until ShowDialogAsync stores the session. The handlers call through it without a
        /// check, so they are only usable after the dialog has been shown.
        /// </summary>
        private INoteSession _noteSession;

        /// <summary>
        /// Edit-mode flags. Each Begin method raises one of them, and EndEdit lowers all four
        /// together with the list mode reset.
        /// </summary>
        private bool _isRenaming = false;
        private bool _isMoving = false;
        private bool _isCopying = false;
        private bool _isDeleting = false;

        public MaterialBoxDialogViewModel(IAppPackageInformationService appPackageInformationService, IResourceLoader resourceLoader,
            IEventAggregator eventAggregator, ISafeCommandFactory safeCommandFactory, IWindowInformationService windowInformationService, IExceptionHandlingService exceptionHandlingService, INetworkStatusMonitor networkStatusMonitor, IMessageDialogService messageDialogService, IPrintService printService, IUserSessionService userSessionService, IWebBrowseInformationService webBrowseInformationService, ICardClipViewModelFactory clipViewModelFactory, IServerCapabilitiesViewModel serverCapabilities, IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel, Repositories.IUserSettingsRepository userSettingsRepository)
        {
            // The list view model calls back into OnItemClickAsync and OnItemDeleteAsync, so item
            // taps and per-item deletes are handled by this class.
            _materialBoxViewModel = new MaterialBoxViewModel(resourceLoader, safeCommandFactory, windowInformationService, networkStatusMonitor, clipViewModelFactory, false, OnItemClickAsync, OnItemDeleteAsync);
            _selectMaterialBoxFolderDialogViewModel = new SelectMaterialBoxFolderDialogViewModel(resourceLoader, safeCommandFactory, windowInformationService, networkStatusMonitor, clipViewModelFactory);
            // The preview dialog gets its own freshly created drawing settings, process state,
            // boolean and null pointer view models, so none of those instances is shared with
            // other views.
            _previewDialogViewModel = new DocumentPreviewDialogViewModel(appPackageInformationService, resourceLoader,
                eventAggregator, safeCommandFactory, exceptionHandlingService, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService, serverCapabilities, new DrawingSettingsViewModel(), new ProcessState(), new BooleanViewModel(), screenSharingStatusViewViewModel, new NullTrajectoryPointerViewViewModel(), isAutoHideControlEnabled: false, userSettingsRepository: userSettingsRepository);
            _unsupportedItemDialogViewModel = new MaterialBoxUnsupportedItemDialogViewModel(resourceLoader, safeCommandFactory, messageDialogService);

            _resourceLoader = resourceLoader;
            _queryNameDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory);

            _messageDialogService = messageDialogService;
            _userSessionService = userSessionService;

            // All ten commands are built with this one ProcessState instance, so whatever busy
            // state the factory tracks through it is shared by hide, cancel-edit and every edit
            // command.
            ProcessState editProcessState = new ProcessState();
            // Hide goes through CancelDialog, which cancels the nested dialogs before this one.
            HideCommand = safeCommandFactory.FromSyncHandler(editProcessState, CancelDialog);
            CancelEditCommand = safeCommandFactory.FromSyncHandler(editProcessState, EndEdit);
            AddSubfolderCommand = safeCommandFactory.FromAsyncHandler(editProcessState, AddSubfolderAsync);
            BeginRenameCommand = safeCommandFactory.FromSyncHandler(editProcessState, BeginRename);
            BeginMoveCommand = safeCommandFactory.FromSyncHandler(editProcessState, BeginMove);
            MoveSelectionCommand = safeCommandFactory.FromAsyncHandler(editProcessState, MoveSelectionAsync);
            BeginCopyCommand = safeCommandFactory.FromSyncHandler(editProcessState, BeginCopy);
            CopySelectionCommand = safeCommandFactory.FromAsyncHandler(editProcessState, CopySelectionAsync);
            BeginDeleteCommand = safeCommandFactory.FromSyncHandler(editProcessState, BeginDelete);
            DeleteSelectionCommand = safeCommandFactory.FromAsyncHandler(editProcessState, DeleteSelectionAsync);
        }

        private async Task OnItemClickAsync(QuataTix.Views.Controls.MaterialThumbnailRect clickedItem)
        {
            // The view model behind the tapped element. A null view model is ignored.
            IMaterialBoxItemViewModel item = clickedItem.ViewModel;
            if (item != null)
            {
                // While renaming, a tap on any item type opens the rename prompt instead of
                // navigating or previewing.
                if (IsRenaming)
                {
                    await RenameAsync(item);
                }
                else if (item is MaterialBoxFolderViewModel)
                {
                    // Folders are opened with NavigateTo, and no result is submitted.
                    _materialBoxViewModel.NavigateTo(((MaterialBoxFolderViewModel)item).Folder);
                }
                else if (item is MaterialBoxDocumentViewModel)
                {
                    MaterialBoxDocumentViewModel documentItem = (MaterialBoxDocumentViewModel)item;
                    // The tapped element is exposed through OriginRectProxy only while the preview
                    // is open. The finally block clears it even when the preview is cancelled or
                    // throws, so no stale element reference stays on the item.
                    documentItem.OriginRectProxy.Value = clickedItem;
                    try
                    {
                        DocumentPreviewDialogArgs args = new DocumentPreviewDialogArgs(documentItem, true, false, false);
                        await ShowDocumentPreviewDialogAsync(args);
                    }
                    finally
                    {
                        documentItem.OriginRectProxy.Value = null;
                    }
                }
                else if (item is MaterialBoxAssetViewModel)
                {
                    MaterialBoxAssetViewModel assetItem = (MaterialBoxAssetViewModel)item;
                    // Same flow as the document branch, applied to assets.
                    assetItem.OriginRectProxy.Value = clickedItem;
                    try
                    {
                        DocumentPreviewDialogArgs args = new DocumentPreviewDialogArgs(assetItem, true, false, false);
                        await ShowDocumentPreviewDialogAsync(args);
                    }
                    finally
                    {
                        assetItem.OriginRectProxy.Value = null;
                    }
                }
                else if (item is IMaterialBoxUnsupportedItemViewModel)
                {
                    // Items of an unsupported kind only get an explanatory dialog, and nothing is
                    // submitted.
                    IMaterialBoxUnsupportedItemViewModel itemViewModel = (IMaterialBoxUnsupportedItemViewModel)item;
                    await ShowUnsupportedItemDialogAsync(itemViewModel);
                }
            }
        }

        private async Task OnItemDeleteAsync(CompatListViewItem viewItem)
        {
            // Content that is not a material box item is ignored.
            IMaterialBoxItemViewModel item = viewItem.Content as IMaterialBoxItemViewModel;
            if (item != null)
            {
                // The finally block unchecks the item whatever the outcome: declined confirmation,
                // no token provider, or a failed server call.
                try
                {
                    // When TryGetDialogCancellationToken returns null, the delete is skipped
                    // without prompting.
                    using (ICancellationTokenProvider cancellationTokenProvider = TryGetDialogCancellationToken())
                    {
                        if (cancellationTokenProvider != null)
                        {
                            // Cancel carries Id false and OK carries Id true. Only a boxed true
                            // answer continues, so dismissing the prompt any other way deletes
                            // nothing.
                            object answer = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDeleteMaterialMessage"), new ResourceStringResolver("Code_ConfirmDeleteMaterialTitle"), new ResourceDialogCommand[] { new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel"), CommandType = DialogCommandType.Cancel }, new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_Ok") } });
                            if ((answer is bool) && ((bool)answer))
                            {
                                MaterialBoxFolderViewModel folderItem = item as MaterialBoxFolderViewModel;
                                if (folderItem != null)
                                {
                                    // The single folder ID is wrapped with Enumerable.Repeat for
                                    // the batch API. The local entry is removed only after the
                                    // awaited server delete returns, so if that call throws, the
                                    // folder stays listed.
                                    await _noteSession.DeleteMaterialBoxFoldersAsync(Enumerable.Repeat(folderItem.DocumentGroupId, 1), cancellationTokenProvider.Token);
                                    _materialBoxViewModel.FrontContents.Remove(folderItem);
                                }
                                else
                                {
                                    // An item that is not a folder is tried as a file and deleted
                                    // by its DocumentId. An item that is neither is left alone.
                                    IMaterialBoxFileViewModel fileItem = item as IMaterialBoxFileViewModel;
                                    if (fileItem != null)
                                    {
                                        await _noteSession.DeleteMaterialBoxFilesAsync(new long[] { fileItem.DocumentId }, cancellationTokenProvider.Token);
                                        _materialBoxViewModel.FrontContents.Remove(fileItem);
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    item.IsSelected = false;
                }
            }
        }

        public Models.Remote.Role CurrentRole
        {
            get
            {
                // Reads the role from the signed-in user on every access; nothing is cached here.
                return _userSessionService.SignedInUser.PersonalUser.Role;
            }
        }

        /// <summary>
        /// These getters expose, for binding, the list and nested dialog view models created in the
        /// constructor.
        /// </summary>
        public IMaterialBoxViewModel MaterialBoxViewModel
        {
            get
            {
                return _materialBoxViewModel;
            }
        }

        public IQueryTextDialogViewModel QueryNameDialogViewModel
        {
            get
            {
                return _queryNameDialogViewModel;
            }
        }

        public ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel
        {
            get
            {
                return _selectMaterialBoxFolderDialogViewModel;
            }
        }

        public IDocumentPreviewDialogViewModel PreviewDialogViewModel
        {
            get
            {
                return _previewDialogViewModel;
            }
        }

        public IMaterialBoxUnsupportedItemDialogViewModel UnsupportedItemDialogViewModel
        {
            get
            {
                return _unsupportedItemDialogViewModel;
            }
        }

        #region Events
        public ICommand HideCommand { get; }

        public ICommand CancelEditCommand { get; }

        public ICommand AddSubfolderCommand { get; }

        /// <summary>
        /// The setters are private. Only the Begin methods and EndEdit change these flags, and they
        /// do so through SetProperty.
        /// </summary>
        public bool IsRenaming
        {
            get
            {
                return _isRenaming;
            }
            private set
            {
                SetProperty(ref _isRenaming, value);
            }
        }
        public ICommand BeginRenameCommand { get; }

        public bool IsMoving
        {
            get
            {
                return _isMoving;
            }
            private set
            {
                SetProperty(ref _isMoving, value);
            }
        }
        public ICommand BeginMoveCommand { get; }

        public ICommand MoveSelectionCommand { get; }

        public bool IsCopying
        {
            get
            {
                return _isCopying;
            }
            private set
            {
                SetProperty(ref _isCopying, value);
            }
        }
        public ICommand BeginCopyCommand { get; }

        public ICommand CopySelectionCommand { get; }

        public bool IsDeleting
        {
            get
            {
                return _isDeleting;
            }
            private set
            {
                SetProperty(ref _isDeleting, value);
            }
        }
        public ICommand BeginDeleteCommand { get; }

        public ICommand DeleteSelectionCommand { get; }

        /// <summary>
        /// Returns the list to plain item-click mode and clears every edit flag. It is called on
        /// cancel-edit, after a successful move, copy or delete, when the dialog opens and when it
        /// is released, so a new session starts outside any edit mode.
        /// </summary>
        private void EndEdit()
        {
            _materialBoxViewModel.ViewMode.Mode = CompatListViewMode.ItemClick;
            IsRenaming = false;
            IsMoving = false;
            IsCopying = false;
            IsDeleting = false;
        }

        /// <summary>フォルダ名の重複チェックを行う際の現時点でのフォルダ名を取得します。</summary>
        /// <returns>現時点のフォルダ名群</returns>
        private IEnumerable<string> GetExistFolderNames()
        {
            // Supplies the names that CreateDefaultFolderName must avoid: only folder entries of
            // the folder being shown, with documents and assets excluded. With two folders and
            // three files shown, two names are returned; with no FrontContents loaded, none are.
            MaterialBoxItemCollection frontContents = _materialBoxViewModel.FrontContents;
            if (frontContents == null)
            {
                return Enumerable.Empty<string>();
            }
            else
            {
                return frontContents.Where((entry) => entry.IsFolder).Select((entry) => entry.MaterialName);
            }
        }

        /// <summary>現時点でのフォルダ名に対して重複しないデフォルト フォルダ名を返します。</summary>
        /// <returns>重複しないデフォルト フォルダ名</returns>
        private string CreateDefaultFolderName()
        {
            // The localized default name first goes through EscapeInvalidFileNameChars, then
            // ToUniqueName compares it against the current folder names.
            return RemoteDataHelper.ToUniqueName(RemoteDataHelper.EscapeInvalidFileNameChars(_resourceLoader.GetString("Code_DefaultFolderName")), GetExistFolderNames());
        }

        private async Task AddSubfolderAsync()
        {
            using (ICancellationTokenProvider cancellationTokenProvider = TryGetDialogCancellationToken())
            {
                if (cancellationTokenProvider != null)
                {
                    // Captured before the prompt, so the new folder is created in, and inserted
                    // into, the folder that was shown when the command started.
                    MaterialBoxItemCollection frontContents = _materialBoxViewModel.FrontContents;
                    _queryNameDialogViewModel.Message = _resourceLoader.GetString("Code_NewFolderNameMessage");
                    // The unique default name is offered as the starting text. A false result
                    // means the prompt was dismissed, and nothing is created.
                    if (await _queryNameDialogViewModel.ShowDialogAsync(CreateDefaultFolderName(), false, true, 255))
                    {
                        string answer = _queryNameDialogViewModel.Text;
                        // The server returns the created folder, which is inserted locally only
                        // after that call completes.
                        Models.Materials.MaterialBoxFolder newFolder = await _noteSession.AddMaterialBoxFolderAsync(frontContents.Folder, answer, cancellationTokenProvider.Token);
                        frontContents.InsertSubfolder(newFolder);
                    }
                }
            }
        }

        private void BeginRename()
        {
            // Keeps the list in item-click mode, tagged "Rename", so OnItemClickAsync receives
            // each tap and sends it to RenameAsync.
            _materialBoxViewModel.ViewMode.Mode = CompatListViewMode.ItemClickWith("Rename");
            IsRenaming = true;
        }

        private void BeginMove()
        {
            // Switches the list to left-side check-box multi-select so several items can be marked
            // before MoveSelectionCommand runs.
            _materialBoxViewModel.ViewMode.Mode = CompatListViewMode.MultiSelectCheckLeftWith("Move");
            IsMoving = true;
        }

        private async Task MoveSelectionAsync()
        {
            MaterialBoxItemCollection frontContents = _materialBoxViewModel.FrontContents;
            // The selection is copied into lists before any await, so later changes to
            // FrontContents do not alter what is moved. Entries flagged IsFolder must be
            // MaterialBoxFolderViewModel and all others IMaterialBoxFileViewModel, or Cast throws
            // InvalidCastException when ToList runs. Example: two checked folders and three
            // checked files give folders.Count 2 and files.Count 3.
            List<IMaterialBoxItemViewModel> selections = frontContents.Where((entry) => entry.IsSelected).ToList();
            List<MaterialBoxFolderViewModel> folders = selections.Where((entry) => entry.IsFolder).Cast<MaterialBoxFolderViewModel>().ToList();
            List<IMaterialBoxFileViewModel> files = selections.Where((entry) => !entry.IsFolder).Cast<IMaterialBoxFileViewModel>().ToList();
            // With nothing checked, the command does nothing and the edit mode stays active.
            if (folders.Count > 0 || files.Count > 0)
            {
                // The group IDs of the selected folders are passed both to the folder picker and
                // to the server move call.
                List<long> except = folders.Select((entry) => entry.DocumentGroupId).ToList();
                using (ICancellationTokenProvider cancellationTokenProvider = TryGetDialogCancellationToken())
                {
                    if (cancellationTokenProvider != null)
                    {
                        DialogResult<Models.Materials.MaterialBoxFolder> folderResult = await _selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(_noteSession, except, _resourceLoader.GetString("Code_MoveMaterialSubmitText"), _queryNameDialogViewModel,
                            (editFolder, addedFolder) =>
                            {
                                // A folder created inside the picker appears in the visible list
                                // only when it was added to the folder currently shown, compared
                                // by Token.
                                if (editFolder.Token == frontContents.Folder.Token)
                                {
                                    frontContents.InsertSubfolder(addedFolder);
                                }
                            });
                        // A cancelled picker, or a non-cancelled one whose Data is null, leaves
                        // the items and the edit mode unchanged.
                        if (!folderResult.IsCancelled)
                        {
                            Models.Materials.MaterialBoxFolder editFolder = folderResult.Data;
                            if (editFolder != null)
                            {
                                // Folders are moved before files. If the folder call throws, the
                                // file move never runs and no local entries are removed.
                                if (folders.Count > 0)
                                {
                                    await _noteSession.MoveMaterialBoxFoldersAsync(except, editFolder.Token, cancellationTokenProvider.Token);
                                    foreach (MaterialBoxFolderViewModel entry in folders)
                                    {
                                        frontContents.Remove(entry);
                                    }
                                }
                                // Each group leaves the visible list only after its own server
                                // call returns, since moved items no longer belong to the folder
                                // being shown.
                                if (files.Count > 0)
                                {
                                    IEnumerable<long> selectionsIds = files.Select((entry) => entry.DocumentId);
                                    await _noteSession.MoveMaterialBoxFilesAsync(selectionsIds, editFolder.Token, cancellationTokenProvider.Token);
                                    foreach (IMaterialBoxFileViewModel entry in files)
                                    {
                                        frontContents.Remove(entry);
                                    }
                                }
                                // EndEdit and NavigateToLast run only after every requested move
                                // has completed.
                                EndEdit();
                                _materialBoxViewModel.NavigateToLast();
                            }
                        }
                    }
                }
            }
        }

        private void BeginCopy()
        {
            // Same check-box multi-select mode as a move, tagged "Copy" instead.
            _materialBoxViewModel.ViewMode.Mode = CompatListViewMode.MultiSelectCheckLeftWith("Copy");
            IsCopying = true;
        }

        private async Task CopySelectionAsync()
        {
            MaterialBoxItemCollection frontContents = _materialBoxViewModel.FrontContents;
            // The selection is split the same way as in MoveSelectionAsync, with the same cast
            // requirement and the same early exit when nothing is checked.
            List<IMaterialBoxItemViewModel> selections = frontContents.Where((entry) => entry.IsSelected).ToList();
            List<MaterialBoxFolderViewModel> folders = selections.Where((entry) => entry.IsFolder).Cast<MaterialBoxFolderViewModel>().ToList();
            List<IMaterialBoxFileViewModel> files = selections.Where((entry) => !entry.IsFolder).Cast<IMaterialBoxFileViewModel>().ToList();
            if (folders.Count > 0 || files.Count > 0)
            {
                List<long> except = folders.Select((entry) => entry.DocumentGroupId).ToList();
                using (ICancellationTokenProvider cancellationTokenProvider = TryGetDialogCancellationToken())
                {
                    if (cancellationTokenProvider != null)
                    {
                        // Uses the same folder picker as a move, with a copy-specific submit
                        // label. A folder created in the picker is inserted into the visible list
                        // under the same Token rule.
                        DialogResult<Models.Materials.MaterialBoxFolder> folderResult = await _selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(_noteSession, except, _resourceLoader.GetString("Code_CopyMaterialSubmitText"), _queryNameDialogViewModel,
                            (editFolder, addedFolder) =>
                            {
                                if (editFolder.Token == frontContents.Folder.Token)
                                {
                                    frontContents.InsertSubfolder(addedFolder);
                                }
                            });
                        if (!folderResult.IsCancelled)
                        {
                            Models.Materials.MaterialBoxFolder editFolder = folderResult.Data;
                            if (editFolder != null)
                            {
                                // Unlike a move, a copy leaves the originals in place, so
                                // FrontContents is not edited after either server call.
                                if (folders.Count > 0)
                                {
                                    await _noteSession.CopyMaterialBoxFoldersAsync(except, editFolder.Token, cancellationTokenProvider.Token);
                                }
                                if (files.Count > 0)
                                {
                                    IEnumerable<long> selectionsIds = files.Select((entry) => entry.DocumentId);
                                    await _noteSession.CopyMaterialBoxFilesAsync(selectionsIds, editFolder.Token, cancellationTokenProvider.Token);
                                }
                                // Reached only when both requested copy calls have returned. A
                                // thrown exception leaves the edit mode active.
                                EndEdit();
                                _materialBoxViewModel.NavigateToLast();
                            }
                        }
                    }
                }
            }
        }

        private void BeginDelete()
        {
            // Delete uses plain multi-select with no tag, unlike Move and Copy.
            _materialBoxViewModel.ViewMode.Mode = CompatListViewMode.MultiSelectCheckLeft;
            IsDeleting = true;
        }

        private async Task DeleteSelectionAsync()
        {
            MaterialBoxItemCollection frontContents = _materialBoxViewModel.FrontContents;
            List<IMaterialBoxItemViewModel> selections = frontContents.Where((entry) => entry.IsSelected).ToList();
            List<MaterialBoxFolderViewModel> folders = selections.Where((entry) => entry.IsFolder).Cast<MaterialBoxFolderViewModel>().ToList();
            List<IMaterialBoxFileViewModel> files = selections.Where((entry) => !entry.IsFolder).Cast<IMaterialBoxFileViewModel>().ToList();
            // As with move and copy, nothing happens when no item is checked.
            if (folders.Count > 0 || files.Count > 0)
            {
                using (ICancellationTokenProvider cancellationTokenProvider = TryGetDialogCancellationToken())
                {
                    if (cancellationTokenProvider != null)
                    {
                        // Same confirmation as the single-item delete: only a boxed true from the
                        // OK command proceeds.
                        object answer = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDeleteMaterialMessage"), new ResourceStringResolver("Code_ConfirmDeleteMaterialTitle"), new ResourceDialogCommand[] { new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel"), CommandType = DialogCommandType.Cancel }, new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_Ok") } });
                        if ((answer is bool) && ((bool)answer))
                        {
                            // Folders are deleted before files, by DocumentGroupId. Each group
                            // leaves the local list only after its server call returns.
                            if (folders.Count > 0)
                            {
                                IEnumerable<long> selectionsIds = folders.Select((entry) => entry.DocumentGroupId);
                                await _noteSession.DeleteMaterialBoxFoldersAsync(selectionsIds, cancellationTokenProvider.Token);
                                foreach (MaterialBoxFolderViewModel entry in folders)
                                {
                                    frontContents.Remove(entry);
                                }
                            }
                            if (files.Count > 0)
                            {
                                // Files are deleted by DocumentId. This runs only if the folder
                                // delete did not throw.
                                IEnumerable<long> selectionsIds = files.Select((entry) => entry.DocumentId);
                                await _noteSession.DeleteMaterialBoxFilesAsync(selectionsIds, cancellationTokenProvider.Token);
                                foreach (IMaterialBoxFileViewModel entry in files)
                                {
                                    frontContents.Remove(entry);
                                }
                            }
                            // Edit mode ends only after a confirmed, fully completed delete. A
                            // declined prompt keeps the selection mode open.
                            EndEdit();
                            _materialBoxViewModel.NavigateToLast();
                        }
                    }
                }
            }
        }

        private async Task ShowUnsupportedItemDialogAsync(IMaterialBoxUnsupportedItemViewModel itemViewModel)
        {
            // Awaited, so OnItemClickAsync does not finish until the unsupported-item dialog has
            // closed.
            await _unsupportedItemDialogViewModel.ShowDialogAsync(itemViewModel);
        }

        private async Task RenameAsync(IMaterialBoxItemViewModel item)
        {
            // Without a token provider, the rename prompt is never shown.
            using (ICancellationTokenProvider cancellationTokenProvider = TryGetDialogCancellationToken())
            {
                if (cancellationTokenProvider != null)
                {
                    MaterialBoxFolderViewModel folderItem = item as MaterialBoxFolderViewModel;
                    if (folderItem != null)
                    {
                        _queryNameDialogViewModel.Message = _resourceLoader.GetString("Code_RenameFolderMessage");
                        // The current name is offered as the starting text. The server rename is
                        // awaited before MaterialName changes, so a failed call leaves the
                        // displayed name as it was.
                        if (await _queryNameDialogViewModel.ShowDialogAsync(folderItem.MaterialName, true, true, 255))
                        {
                            string answer = _queryNameDialogViewModel.Text;
                            await _noteSession.RenameMaterialBoxFolderAsync(folderItem.DocumentGroupId, answer, cancellationTokenProvider.Token);
                            folderItem.MaterialName = answer;
                        }
                    }
                    else
                    {
                        IMaterialBoxFileViewModel fileItem = item as IMaterialBoxFileViewModel;
                        if (fileItem != null)
                        {
                            // Files get their own prompt message and are renamed by DocumentId
                            // rather than DocumentGroupId.
                            _queryNameDialogViewModel.Message = _resourceLoader.GetString("Code_RenameMaterialMessage");
                            if (await _queryNameDialogViewModel.ShowDialogAsync(fileItem.MaterialName, true, true, 255))
                            {
                                string answer = _queryNameDialogViewModel.Text;
                                await _noteSession.RenameMaterialBoxFileAsync(fileItem.DocumentId, answer, cancellationTokenProvider.Token);
                                fileItem.MaterialName = answer;
                            }
                        }
                    }
                }
            }
        }

        private async Task ShowDocumentPreviewDialogAsync(DocumentPreviewDialogArgs args)
        {
            // A confirmed preview submits its CardClip as the result of this whole dialog. A
            // cancelled preview returns to browsing.
            DialogResult<CardClip> result = await _previewDialogViewModel.ShowDialogAsync(args);
            if (!result.IsCancelled)
            {
                Submit(result.Data);
            }
        }
        #endregion

        /// <summary>
        /// The initializer runs inside the base dialog flow with its cancellation token. Order
        /// matters: edit state is cleared, then the session is stored so the handlers can use it,
        /// then the folder is restored through that session.
        /// </summary>
        public Task<DialogResult<CardClip>> ShowDialogAsync(INoteSession noteSession)
        {
            return ShowDialogAsync(async (cancellationToken) =>
            {
                EndEdit();
                _noteSession = noteSession;
                await _materialBoxViewModel.RestoreFolderAsync(noteSession, cancellationToken);
            });
        }
        

        /// <summary>
        /// The nested dialogs are cancelled first, so no inner prompt is left waiting after this
        /// dialog is cancelled.
        /// </summary>
        private void CancelDialog()
        {
            _previewDialogViewModel.CancelDialog();
            _queryNameDialogViewModel.Cancel();
            _selectMaterialBoxFolderDialogViewModel.Cancel();
            this.Cancel();
        }

        /// <summary>
        /// Clears edit mode and releases the list view model. No asynchronous work is needed, so an
        /// already completed task is returned.
        /// </summary>
        protected override Task OnReleaseDialogAsync()
        {
            EndEdit();

            _materialBoxViewModel.Release();

            return Task.FromResult(0);
        }

        /// <summary>
        /// Aborts the nested dialogs one after another, awaiting each before starting the next.
        /// </summary>
        protected override async Task OnAbortDialogAsync()
        {
            await _previewDialogViewModel.AbortDialogAsync();
            await _queryNameDialogViewModel.AbortDialogAsync();
            await _selectMaterialBoxFolderDialogViewModel.AbortDialogAsync();
        }
    }
}
