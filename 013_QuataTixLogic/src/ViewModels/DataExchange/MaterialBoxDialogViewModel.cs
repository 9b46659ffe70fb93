/*
 * Runs a dialog where the user browses a material box, manages its folders and files, and can pick
 * a document through a preview whose CardClip becomes this dialog's result. ShowDialogAsync stores
 * the note session and restores the browser's folder, and every remote call afterwards goes
 * through that session. Each Begin command switches the browser into selection mode and raises one
 * mode flag. The matching Selection command reads the selected items from FrontContents, asks for
 * a target folder or confirmation, calls the session, updates the local listing and returns to
 * browse mode through EndEdit. The child dialogs for names, folder choice, preview and unsupported
 * items are owned here and are cancelled or aborted together with this one.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	public sealed class MaterialBoxDialogViewModel : DialogSource<CardClip>, IMaterialBoxDialogViewModel, IDialogSource
	{
		/// <summary>
		/// Browser for the current folder, built with callbacks into this class so that rename,
		/// preview and unsupported-item actions raised inside it run here.
		/// </summary>
		private readonly MaterialBoxViewModel _materialBoxViewModel;

		private readonly IMessageDialogService _messageDialogService;

		private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;

		/// <summary>
		/// One name dialog shared by add-subfolder, rename and the folder picker; its Message is
		/// overwritten before each use, so the caller must set it right before showing.
		/// </summary>
		private readonly QueryTextDialogViewModel _queryNameDialogViewModel;

		private readonly IResourceLoader _resourceLoader;

		private readonly SelectMaterialBoxFolderDialogViewModel _selectMaterialBoxFolderDialogViewModel;

		private readonly MaterialBoxUnsupportedItemDialogViewModel _unsupportedItemDialogViewModel;

		private readonly IUserSessionService _userSessionService;

		/// <summary>
		/// Mode flags for the view. Each Begin method raises only its own flag and leaves the
		/// others as they are; EndEdit clears all four.
		/// </summary>
		private bool _isCopying;

		private bool _isDeleting;

		private bool _isMoving;

		private bool _isRenaming;

		/// <summary>
		/// Assigned in ShowDialogAsync; every command that talks to the server reads it, so those
		/// commands only work after the dialog has been shown.
		/// </summary>
		private INoteSession _noteSession;

		public Role CurrentRole
		{
			get
			{
				// Reads through SignedInUser and PersonalUser with no null checks, so it needs a
				// signed-in user.
				return this._userSessionService.SignedInUser.PersonalUser.Role;
			}
		}

		public ICommand HideCommand
		{
			get;
		}

		public IMaterialBoxViewModel MaterialBoxViewModel
		{
			get
			{
				return this._materialBoxViewModel;
			}
		}

		public IQueryTextDialogViewModel QueryNameDialogViewModel
		{
			get
			{
				return this._queryNameDialogViewModel;
			}
		}

		public ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel
		{
			get
			{
				return this._selectMaterialBoxFolderDialogViewModel;
			}
		}

		public IDocumentPreviewDialogViewModel PreviewDialogViewModel
		{
			get
			{
				return this._previewDialogViewModel;
			}
		}

		public IMaterialBoxUnsupportedItemDialogViewModel UnsupportedItemDialogViewModel
		{
			get
			{
				return this._unsupportedItemDialogViewModel;
			}
		}

		public ICommand CancelEditCommand
		{
			get;
		}

		public ICommand AddSubfolderCommand
		{
			get;
		}

		public bool IsRenaming
		{
			get
			{
				return this._isRenaming;
			}
			private set
			{
				base.SetProperty<bool>(ref this._isRenaming, value);
			}
		}

		public ICommand BeginRenameCommand
		{
			get;
		}

		public bool IsMoving
		{
			get
			{
				return this._isMoving;
			}
			private set
			{
				base.SetProperty<bool>(ref this._isMoving, value);
			}
		}

		public ICommand BeginMoveCommand
		{
			get;
		}

		public ICommand MoveSelectionCommand
		{
			get;
		}

		public bool IsCopying
		{
			get
			{
				return this._isCopying;
			}
			private set
			{
				base.SetProperty<bool>(ref this._isCopying, value);
			}
		}

		public ICommand BeginCopyCommand
		{
			get;
		}

		public ICommand CopySelectionCommand
		{
			get;
		}

		public bool IsDeleting
		{
			get
			{
				return this._isDeleting;
			}
			private set
			{
				base.SetProperty<bool>(ref this._isDeleting, value);
			}
		}

		public ICommand BeginDeleteCommand
		{
			get;
		}

		public ICommand DeleteSelectionCommand
		{
			get;
		}

		public MaterialBoxDialogViewModel(IAppPackageInformationService appPackageInformationService, IResourceLoader resourceLoader, IEventAggregator eventAggregator, ISafeCommandFactory safeCommandFactory, IWindowInformationService windowInformationService, IExceptionHandlingService exceptionHandlingService, INetworkStatusMonitor networkStatusMonitor, IMessageDialogService messageDialogService, IPrintService printService, IUserSessionService userSessionService, IWebBrowseInformationService webBrowseInformationService, ICardClipViewModelFactory clipViewModelFactory, IServerCapabilitiesViewModel serverCapabilities, IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel)
		{
			// The three method groups passed here are how the browser reaches RenameAsync,
			// ShowDocumentPreviewDialogAsync and ShowUnsupportedItemDialogAsync.
			this._materialBoxViewModel = new MaterialBoxViewModel(resourceLoader, safeCommandFactory, windowInformationService, networkStatusMonitor, clipViewModelFactory, false, new Func<IMaterialBoxItemViewModel, Task>(this.RenameAsync), new Func<DocumentPreviewDialogArgs, Task>(this.ShowDocumentPreviewDialogAsync), new Func<IMaterialBoxUnsupportedItemViewModel, Task>(this.ShowUnsupportedItemDialogAsync), null);
			this._selectMaterialBoxFolderDialogViewModel = new SelectMaterialBoxFolderDialogViewModel(resourceLoader, safeCommandFactory, windowInformationService, networkStatusMonitor, clipViewModelFactory);
			this._previewDialogViewModel = new DocumentPreviewDialogViewModel(appPackageInformationService, resourceLoader, eventAggregator, safeCommandFactory, exceptionHandlingService, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService, serverCapabilities, new DrawingSettingsViewModel(), new ProcessState(), new BooleanViewModel(), screenSharingStatusViewViewModel, new NullTrajectoryPointerViewViewModel(), false, new BooleanViewModel());
			this._unsupportedItemDialogViewModel = new MaterialBoxUnsupportedItemDialogViewModel(resourceLoader, safeCommandFactory, messageDialogService);
			this._resourceLoader = resourceLoader;
			this._messageDialogService = messageDialogService;
			this._userSessionService = userSessionService;
			this._queryNameDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory, null, null);
			// All ten commands below receive this same ProcessState instance, so whatever state it
			// tracks is shared by every one of them.
			ProcessState processState = new ProcessState();
			this.HideCommand = safeCommandFactory.FromSyncHandler(processState, new Action(this.CancelDialog), null);
			this.CancelEditCommand = safeCommandFactory.FromSyncHandler(processState, new Action(this.EndEdit), null);
			this.AddSubfolderCommand = safeCommandFactory.FromAsyncHandler(processState, new Func<Task>(this.AddSubfolderAsync), null);
			this.BeginRenameCommand = safeCommandFactory.FromSyncHandler(processState, new Action(this.BeginRename), null);
			this.BeginMoveCommand = safeCommandFactory.FromSyncHandler(processState, new Action(this.BeginMove), null);
			this.MoveSelectionCommand = safeCommandFactory.FromAsyncHandler(processState, new Func<Task>(this.MoveSelectionAsync), null);
			this.BeginCopyCommand = safeCommandFactory.FromSyncHandler(processState, new Action(this.BeginCopy), null);
			this.CopySelectionCommand = safeCommandFactory.FromAsyncHandler(processState, new Func<Task>(this.CopySelectionAsync), null);
			this.BeginDeleteCommand = safeCommandFactory.FromSyncHandler(processState, new Action(this.BeginDelete), null);
			this.DeleteSelectionCommand = safeCommandFactory.FromAsyncHandler(processState, new Func<Task>(this.DeleteSelectionAsync), null);
		}

		/// <summary>
		/// Returns to plain browsing by turning off selection and check marks and clearing all four
		/// mode flags. It runs when the dialog opens or is released, after a successful move, copy
		/// or delete, and through CancelEditCommand.
		/// </summary>
		private void EndEdit()
		{
			this._materialBoxViewModel.IsSelecting.Value = false;
			this._materialBoxViewModel.IsCheckMarkVisible.Value = false;
			this.IsRenaming = false;
			this.IsMoving = false;
			this.IsCopying = false;
			this.IsDeleting = false;
		}

		/// <summary>
		/// Names of the folders in the current listing, used to avoid name collisions. It yields an
		/// empty sequence when no folder is loaded.
		/// </summary>
		private IEnumerable<string> GetExistFolderNames()
		{
			MaterialBoxItemCollection frontContents = this._materialBoxViewModel.FrontContents;
			if (frontContents == null)
			{
				return Enumerable.Empty<string>();
			}
			return frontContents.Where(entry => entry.IsFolder).Select(entry => entry.MaterialName);
		}

		/// <summary>
		/// Takes the localized default name, escapes characters invalid in file names, then passes
		/// it to ToUniqueName with the existing folder names so it does not clash with a sibling
		/// folder.
		/// </summary>
		private string CreateDefaultFolderName()
		{
			return RemoteDataHelper.EscapeInvalidFileNameChars(this._resourceLoader.GetString("Code_DefaultFolderName")).ToUniqueName(this.GetExistFolderNames());
		}

		private async Task AddSubfolderAsync()
		{
			// A null provider means no dialog token is available, and the whole command then does
			// nothing.
			using (ICancellationTokenProvider cancellationTokenProvider = this.TryGetDialogCancellationToken())
			{
				if (cancellationTokenProvider != null)
				{
					// The listing is captured before any await, so the new folder goes into the
					// collection that was showing when the command started.
					MaterialBoxItemCollection frontContents = this._materialBoxViewModel.FrontContents;
					this._queryNameDialogViewModel.Message = this._resourceLoader.GetString("Code_NewFolderNameMessage");
					// Seeds the dialog with the generated default name. The arguments match the
					// rename calls except the second flag, which is false here.
					if (await this._queryNameDialogViewModel.ShowDialogAsync(this.CreateDefaultFolderName(), false, true, 255))
					{
						string folderName = this._queryNameDialogViewModel.Text;
						// The server call comes first; if it throws, the folder is never inserted
						// locally.
						MaterialBoxFolder addedFolder = await this._noteSession.AddMaterialBoxFolderAsync(frontContents.Folder, folderName, cancellationTokenProvider.Token);
						frontContents.InsertSubfolder(addedFolder);
					}
				}
			}
		}

		/// <summary>
		/// Unlike move, copy and delete, rename turns on selection without showing check marks.
		/// </summary>
		private void BeginRename()
		{
			this._materialBoxViewModel.IsSelecting.Value = true;
			this.IsRenaming = true;
		}

		private void BeginMove()
		{
			this._materialBoxViewModel.IsSelecting.Value = true;
			this._materialBoxViewModel.IsCheckMarkVisible.Value = true;
			this.IsMoving = true;
		}

		/// <summary>
		/// Sorts the selection by IsFolder: folders are cast to MaterialBoxFolderViewModel and
		/// everything else to IMaterialBoxFileViewModel. With nothing selected it returns at once
		/// and stays in move mode.
		/// </summary>
		private async Task MoveSelectionAsync()
		{
			MaterialBoxItemCollection frontContents = this._materialBoxViewModel.FrontContents;
			List<IMaterialBoxItemViewModel> selectedItems = frontContents.Where(entry => entry.IsSelected).ToList<IMaterialBoxItemViewModel>();
			List<MaterialBoxFolderViewModel> folders = selectedItems.Where(entry => entry.IsFolder).Cast<MaterialBoxFolderViewModel>().ToList<MaterialBoxFolderViewModel>();
			List<IMaterialBoxFileViewModel> files = selectedItems.Where(entry => !entry.IsFolder).Cast<IMaterialBoxFileViewModel>().ToList<IMaterialBoxFileViewModel>();
			if (folders.Count == 0 && files.Count == 0)
			{
				return;
			}
			// These group ids do two jobs: they are the exclusions handed to the folder picker,
			// and later the ids that are moved.
			List<long> excludingFolderGroupIds = folders.Select(entry => entry.DocumentGroupId).ToList<long>();
			using (ICancellationTokenProvider cancellationTokenProvider = this.TryGetDialogCancellationToken())
			{
				if (cancellationTokenProvider == null)
				{
					return;
				}
				// If the user creates a folder inside the picker under the folder now being shown
				// (matched by Token), the same folder is inserted into the current listing too.
				DialogResult<MaterialBoxFolder> dialogResult = await this._selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(this._noteSession, excludingFolderGroupIds, this._resourceLoader.GetString("Code_MoveMaterialSubmitText"), this._queryNameDialogViewModel, delegate(MaterialBoxFolder editFolder, MaterialBoxFolder addedFolder)
				{
					if (editFolder.Token == frontContents.Folder.Token)
					{
						frontContents.InsertSubfolder(addedFolder);
					}
				});
				// Cancelling the picker, or a null choice, returns without ending edit mode, so
				// the selection stays.
				if (dialogResult.IsCancelled || dialogResult.Data == null)
				{
					return;
				}
				MaterialBoxFolder folder = dialogResult.Data;
				// Folders move before files. Local items are removed only after their server call
				// succeeds, so if the file move throws, folders already moved stay removed and the
				// dialog stays in move mode.
				if (folders.Count > 0)
				{
					await this._noteSession.MoveMaterialBoxFoldersAsync(excludingFolderGroupIds, folder.Token, cancellationTokenProvider.Token);
					foreach (MaterialBoxFolderViewModel movedFolder in folders)
					{
						frontContents.Remove(movedFolder);
					}
				}
				if (files.Count > 0)
				{
					IEnumerable<long> documentIds = 
						from entry in files
						select entry.DocumentId;
					await this._noteSession.MoveMaterialBoxFilesAsync(documentIds, folder.Token, cancellationTokenProvider.Token);
					foreach (IMaterialBoxFileViewModel file in files)
					{
						frontContents.Remove(file);
					}
				}
				// Edit mode ends only after both server calls succeed; NavigateToLast is then
				// called on the browser.
				this.EndEdit();
				this._materialBoxViewModel.NavigateToLast();
			}
		}

		private void BeginCopy()
		{
			this._materialBoxViewModel.IsSelecting.Value = true;
			this._materialBoxViewModel.IsCheckMarkVisible.Value = true;
			this.IsCopying = true;
		}

		/// <summary>
		/// Follows the same steps as MoveSelectionAsync. Copied items stay where they are, so
		/// nothing is removed from the local listing.
		/// </summary>
		private async Task CopySelectionAsync()
		{
			MaterialBoxItemCollection frontContents = this._materialBoxViewModel.FrontContents;
			List<IMaterialBoxItemViewModel> selectedItems = frontContents.Where(entry => entry.IsSelected).ToList<IMaterialBoxItemViewModel>();
			List<MaterialBoxFolderViewModel> folders = selectedItems.Where(entry => entry.IsFolder).Cast<MaterialBoxFolderViewModel>().ToList<MaterialBoxFolderViewModel>();
			List<IMaterialBoxFileViewModel> files = selectedItems.Where(entry => !entry.IsFolder).Cast<IMaterialBoxFileViewModel>().ToList<IMaterialBoxFileViewModel>();
			if (folders.Count == 0 && files.Count == 0)
			{
				return;
			}
			List<long> excludingFolderGroupIds = folders.Select(entry => entry.DocumentGroupId).ToList<long>();
			using (ICancellationTokenProvider cancellationTokenProvider = this.TryGetDialogCancellationToken())
			{
				if (cancellationTokenProvider != null)
				{
					DialogResult<MaterialBoxFolder> dialogResult = await this._selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(this._noteSession, excludingFolderGroupIds, this._resourceLoader.GetString("Code_CopyMaterialSubmitText"), this._queryNameDialogViewModel, delegate(MaterialBoxFolder editFolder, MaterialBoxFolder addedFolder)
					{
						if (editFolder.Token == frontContents.Folder.Token)
						{
							frontContents.InsertSubfolder(addedFolder);
						}
					});
					// The same cancel or null check as in move, written as one condition. Here a
					// cancelled choice also leaves copy mode on.
					if (!dialogResult.IsCancelled && dialogResult.Data != null)
					{
						MaterialBoxFolder folder = dialogResult.Data;
						if (folders.Count > 0)
						{
							await this._noteSession.CopyMaterialBoxFoldersAsync(excludingFolderGroupIds, folder.Token, cancellationTokenProvider.Token);
						}
						if (files.Count > 0)
						{
							IEnumerable<long> documentIds = 
								from entry in files
								select entry.DocumentId;
							await this._noteSession.CopyMaterialBoxFilesAsync(documentIds, folder.Token, cancellationTokenProvider.Token);
						}
						this.EndEdit();
						this._materialBoxViewModel.NavigateToLast();
					}
				}
			}
		}

		private void BeginDelete()
		{
			this._materialBoxViewModel.IsSelecting.Value = true;
			this._materialBoxViewModel.IsCheckMarkVisible.Value = true;
			this.IsDeleting = true;
		}

		/// <summary>
		/// Deletes the selected folders and files after the user confirms. It has no folder picker,
		/// and it does not call NavigateToLast afterwards.
		/// </summary>
		private async Task DeleteSelectionAsync()
		{
			MaterialBoxItemCollection frontContents = this._materialBoxViewModel.FrontContents;
			List<IMaterialBoxItemViewModel> selectedItems = frontContents.Where(entry => entry.IsSelected).ToList<IMaterialBoxItemViewModel>();
			List<MaterialBoxFolderViewModel> folders = selectedItems.Where(entry => entry.IsFolder).Cast<MaterialBoxFolderViewModel>().ToList<MaterialBoxFolderViewModel>();
			List<IMaterialBoxFileViewModel> files = selectedItems.Where(entry => !entry.IsFolder).Cast<IMaterialBoxFileViewModel>().ToList<IMaterialBoxFileViewModel>();
			if (folders.Count == 0 && files.Count == 0)
			{
				return;
			}
			using (ICancellationTokenProvider cancellationTokenProvider = this.TryGetDialogCancellationToken())
			{
				if (cancellationTokenProvider == null)
				{
					return;
				}
				// The two dialog commands carry boolean Ids: Cancel is false and Ok is true. The
				// awaited result is the Id of the button chosen.
				object result = await this._messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDeleteMaterialMessage"), new ResourceStringResolver("Code_ConfirmDeleteMaterialTitle"), new ResourceDialogCommand[2]
				{
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok")
					}
				});
				// Only a non-null true, meaning Ok, goes on. A null result, for example a
				// dismissed dialog, counts as cancel and keeps delete mode on.
				if (result != null && (bool)result)
				{
					if (folders.Count > 0)
					{
						IEnumerable<long> folderGroupIds = 
							from entry in folders
							select entry.DocumentGroupId;
						// Folders are deleted by DocumentGroupId and files by DocumentId. Each
						// local removal follows its own successful server call.
						await this._noteSession.DeleteMaterialBoxFoldersAsync(folderGroupIds, cancellationTokenProvider.Token);
						foreach (MaterialBoxFolderViewModel folder in folders)
						{
							frontContents.Remove(folder);
						}
					}
					if (files.Count > 0)
					{
						IEnumerable<long> documentIds = 
							from entry in files
							select entry.DocumentId;
						await this._noteSession.DeleteMaterialBoxFilesAsync(documentIds, cancellationTokenProvider.Token);
						foreach (IMaterialBoxFileViewModel file in files)
						{
							frontContents.Remove(file);
						}
					}
					this.EndEdit();
				}
			}
		}

		/// <summary>
		/// Callback given to the browser; it opens the unsupported-item dialog for the item and
		/// waits for it to close.
		/// </summary>
		private async Task ShowUnsupportedItemDialogAsync(IMaterialBoxUnsupportedItemViewModel itemViewModel)
		{
			await this._unsupportedItemDialogViewModel.ShowDialogAsync(itemViewModel);
		}

		/// <summary>
		/// Callback given to the browser. It renames one item on the server, then mirrors the new
		/// name locally, and nothing changes locally if the server call throws.
		/// </summary>
		private async Task RenameAsync(IMaterialBoxItemViewModel item)
		{
			using (ICancellationTokenProvider cancellationTokenProvider = this.TryGetDialogCancellationToken())
			{
				if (cancellationTokenProvider == null)
				{
					return;
				}
				if (item.IsFolder)
				{
					// An item that reports IsFolder but is not a MaterialBoxFolderViewModel is
					// skipped silently.
					if (item is MaterialBoxFolderViewModel folder)
					{
						this._queryNameDialogViewModel.Message = this._resourceLoader.GetString("Code_RenameFolderMessage");
						// Seeds the dialog with the current name. Unlike add-subfolder, the second
						// flag is true.
						if (await this._queryNameDialogViewModel.ShowDialogAsync(folder.MaterialName, true, true, 255))
						{
							string folderName = this._queryNameDialogViewModel.Text;
							// Folders are renamed by DocumentGroupId, while files are renamed
							// below by DocumentId.
							await this._noteSession.RenameMaterialBoxFolderAsync(folder.DocumentGroupId, folderName, cancellationTokenProvider.Token);
							folder.MaterialName = folderName;
						}
					}
				}
				else if (item is IMaterialBoxFileViewModel file)
				{
					this._queryNameDialogViewModel.Message = this._resourceLoader.GetString("Code_RenameMaterialMessage");
					if (await this._queryNameDialogViewModel.ShowDialogAsync(file.MaterialName, true, true, 255))
					{
						string materialName = this._queryNameDialogViewModel.Text;
						await this._noteSession.RenameMaterialBoxFileAsync(file.DocumentId, materialName, cancellationTokenProvider.Token);
						file.MaterialName = materialName;
					}
				}
			}
		}

		/// <summary>
		/// Callback given to the browser. A preview that is not cancelled submits its CardClip as
		/// this dialog's result, so choosing in the preview finishes the whole material box dialog.
		/// </summary>
		private async Task ShowDocumentPreviewDialogAsync(DocumentPreviewDialogArgs args)
		{
			DialogResult<CardClip> dialogResult = await this._previewDialogViewModel.ShowDialogAsync(args);
			if (!dialogResult.IsCancelled)
			{
				base.Submit(dialogResult.Data);
			}
		}

		public Task<DialogResult<CardClip>> ShowDialogAsync(INoteSession noteSession)
		{
			// The delegate runs as part of showing the dialog. It resets edit mode, stores the
			// session before restoring the folder, and passes on the dialog's cancellation token.
			return base.ShowDialogAsync(async delegate(CancellationToken cancellationToken)
			{
				this.EndEdit();
				this._noteSession = noteSession;
				await this._materialBoxViewModel.RestoreFolderAsync(noteSession, cancellationToken);
			});
		}

		/// <summary>
		/// Child dialogs are cancelled first, so any open preview, name prompt or folder picker
		/// closes before this dialog cancels itself.
		/// </summary>
		private void CancelDialog()
		{
			this._previewDialogViewModel.CancelDialog();
			this._queryNameDialogViewModel.Cancel();
			this._selectMaterialBoxFolderDialogViewModel.Cancel();
			base.Cancel();
		}

		/// <summary>
		/// Clears edit mode and releases the browser when the dialog is released. There is nothing
		/// to await, so it returns an already completed task.
		/// </summary>
		protected override Task OnReleaseDialogAsync()
		{
			this.EndEdit();
			this._materialBoxViewModel.Release();
			return Task.FromResult<int>(0);
		}

		/// <summary>
		/// Aborts the child dialogs one after another in a fixed order, waiting for each to finish
		/// before the next.
		/// </summary>
		protected override async Task OnAbortDialogAsync()
		{
			await this._previewDialogViewModel.AbortDialogAsync();
			await this._queryNameDialogViewModel.AbortDialogAsync();
			await this._selectMaterialBoxFolderDialogViewModel.AbortDialogAsync();
		}
	}
}
