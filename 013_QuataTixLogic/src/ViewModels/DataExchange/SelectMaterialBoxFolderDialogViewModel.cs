/*
 * Runs a dialog where the user browses a material box and picks a destination folder, which is
 * returned as the dialog result. ShowDialogAsync stores the session, the folder-name dialog and
 * the notification callback in fields. It then loads either the home folder (for teachers) or the
 * private folder as the dialog opens. Creating a subfolder uses those same fields: it asks for a
 * name, adds the folder through the session, reports the parent and child through the callback,
 * and navigates into the new folder. Releasing the dialog clears the fields again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Controls;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange
{

    public sealed class SelectMaterialBoxFolderDialogViewModel : DialogSource, ISelectMaterialBoxFolderDialogViewModel
    {

        private readonly MaterialBoxViewModel _materialBoxViewModel;
        private readonly IResourceLoader _resourceLoader;

        private INoteSession _noteSession;
        private Action<MaterialBoxFolder, MaterialBoxFolder> _notifyEditFolderAndAddedFolder;
        private QueryTextDialogViewModel _queryFolderNameDialogViewModel;
        private string _submitText;


        public SelectMaterialBoxFolderDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IWindowInformationService windowInformationService, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory)
        {
            _resourceLoader = resourceLoader;
            // The embedded browser only gets a subfolder callback; student-folder adding and the
            // referenced-count binding are passed as null, and a double tap triggers the basic
            // action.
            _materialBoxViewModel = new MaterialBoxViewModel(resourceLoader, safeCommandFactory, windowInformationService, networkStatusMonitor, clipViewModelFactory, basicActionAsDoubleTapGesture: true, referencedCardCountBidirectionalBinding: null, addStudentFolderAsync: null, addSubfolderAsync: this.AddSubfolderAsync);
            var processState = new ProcessState();
            // Cancel and Submit are built on the same ProcessState instance.
            this.CancelCommand = safeCommandFactory.FromSyncHandler(processState, base.Cancel);
            this.SubmitCommand = safeCommandFactory.FromSyncHandler(processState, this.Submit);
        }

        public ICommand SubmitCommand { get; }
        public ICommand CancelCommand { get; }

        public IMaterialBoxViewModel MaterialBoxViewModel { get { return _materialBoxViewModel; } }
        public string SubmitText
        {
            get { return _submitText; }
            private set { this.SetProperty(ref _submitText, value); }
        }

        protected override Task OnReleaseDialogAsync()
        {
            // Dropping the session and the name dialog here means AddSubfolderAsync no longer has
            // them after release, and its null check on the name dialog then skips all work.
            _queryFolderNameDialogViewModel = null;
            _noteSession = null;
            _materialBoxViewModel.Release();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns the names of folder entries in the currently shown folder only, so a default
        /// name is unique at that level alone; if nothing is loaded, the result is empty.
        /// </summary>
        private IEnumerable<string> GetExistFolderNames()
        {
            var frontContents = _materialBoxViewModel.FrontContents;
            if (frontContents == null)
            {
                return Enumerable.Empty<string>();
            }

            return from entry in frontContents
                   where entry.IsFolder
                   select entry.MaterialName;
        }

        private string CreateDefaultFolderName()
        {
            // The localized default name first has invalid file-name characters escaped and is
            // then made unique against the sibling folder names.
            return RemoteDataHelper.ToUniqueName(RemoteDataHelper.EscapeInvalidFileNameChars(_resourceLoader.GetString("Code_DefaultFolderName")), GetExistFolderNames());
        }

        private async Task AddSubfolderAsync()
        {
            using (var cancellationToken = TryGetDialogCancellationToken())
            {
                // If there is no token or no name dialog, the call does nothing.
                if ((cancellationToken != null) && (_queryFolderNameDialogViewModel != null))
                {
                    _queryFolderNameDialogViewModel.Title = null;
                    _queryFolderNameDialogViewModel.Message = _resourceLoader.GetString("Code_NewFolderNameMessage");
                    // Only a confirmed name continues; cancelling the name prompt adds no folder.
                    if (await _queryFolderNameDialogViewModel.ShowDialogAsync(CreateDefaultFolderName(), false, true, 255))
                    {
                        var parentFolder = _materialBoxViewModel.FrontContents.Folder;
                        var folderName = _queryFolderNameDialogViewModel.Text;
                        var childFolder = await _noteSession.AddMaterialBoxFolderAsync(parentFolder, folderName, cancellationToken.Token);
                        // The callback sees the new folder before the browser navigates into it.
                        _notifyEditFolderAndAddedFolder(parentFolder, childFolder);
                        _materialBoxViewModel.NavigateTo(childFolder);
                    }
                }
            }
        }

        protected override async Task OnAbortDialogAsync()
        {
            // The field is copied to a local first, so a release that nulls it meanwhile cannot
            // cause a null dereference here.
            var queryTextDialogViewModel = _queryFolderNameDialogViewModel;
            if (queryTextDialogViewModel != null)
            {
                await queryTextDialogViewModel.AbortDialogAsync();
            }
        }

        public Task<DialogResult<MaterialBoxFolder>> ShowDialogAsync(INoteSession noteSession, IReadOnlyCollection<long> ignoreDocumentGroupIds, string submitText, QueryTextDialogViewModel queryTextDialogViewModel, Action<MaterialBoxFolder, MaterialBoxFolder> notifyEditFolderAndAddedFolder)
        {
            // Runs as the dialog opens. The fields are set before loading so that subfolder
            // creation and the result can use them.
            async Task onOpenDialogAsync(CancellationToken cancellationToken)
            {
                SubmitText = submitText;
                _noteSession = noteSession;
                _queryFolderNameDialogViewModel = queryTextDialogViewModel;
                _notifyEditFolderAndAddedFolder = notifyEditFolderAndAddedFolder;
                if (noteSession.SignedInUser.PersonalUser.Role == Role.Teacher)
                {
                    await _materialBoxViewModel.LoadHomeFolderAsync(noteSession, ignoreDocumentGroupIds, cancellationToken);
                }
                else
                {
                    _materialBoxViewModel.LoadPrivateFolder(noteSession, ignoreDocumentGroupIds);
                }
            }

            async Task<DialogResult<MaterialBoxFolder>> getDialogResultAsync()
            {
                var IsSucceeded = await ShowDialogAsync(onOpenDialogAsync);
                // The submitted folder is whatever folder the browser is showing at that moment,
                // not a highlighted entry inside it.
                return IsSucceeded ? DialogResults.Submit(_materialBoxViewModel.FrontContents.Folder) : DialogResults.Cancel<MaterialBoxFolder>();
            }
            return getDialogResultAsync();
        }
    }

}
