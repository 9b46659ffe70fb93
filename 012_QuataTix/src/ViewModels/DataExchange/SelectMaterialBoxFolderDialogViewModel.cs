/*
 * Shows a folder picker over a material box and returns the folder that is in front when the
 * dialog closes, or a cancel result. ShowDialogAsync stores the session, the folder-name prompt
 * and the change callback, then loads the starting folder. Clicking a folder thumbnail opens that
 * folder, and the add-subfolder action asks for a name, creates the folder through the session and
 * opens it. OnReleaseDialogAsync records the front folder into _pickedFolder before the material
 * box is released, and ShowDialogAsync reads that field only after the dialog has finished.
 * AddSubfolderAsync depends on the fields set in ShowDialogAsync and does nothing once release has
 * cleared them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Controls;
using QuataTix.Views.Controls;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.DataExchange
{
	public sealed class SelectMaterialBoxFolderDialogViewModel : DialogSource, ISelectMaterialBoxFolderDialogViewModel
	{
		public SelectMaterialBoxFolderDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IWindowInformationService windowInformationService, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory)
		{
			_resourceLoader = resourceLoader;
			// The material box view model calls back into this dialog: OnItemClickAsync handles
			// thumbnail clicks and AddSubfolderAsync handles adding a folder.
			_materialBoxViewModel = new MaterialBoxViewModel(resourceLoader, safeCommandFactory, windowInformationService, networkStatusMonitor, clipViewModelFactory, true, OnItemClickAsync, null, AddSubfolderAsync);

			// Cancel and Submit are both built on this one ProcessState instance.
			var processState = new ProcessState();

			CancelCommand = safeCommandFactory.FromSyncHandler(processState, Cancel);
			SubmitCommand = safeCommandFactory.FromSyncHandler(processState, Submit);
		}

		/// <summary>
		/// Only folder items change the view; clicking any other item does nothing and returns an
		/// already completed task.
		/// </summary>
		private Task OnItemClickAsync(MaterialThumbnailRect clickedItem)
		{
			var folderViewModel = clickedItem.ViewModel as MaterialBoxFolderViewModel;

			if (folderViewModel != null)
				_materialBoxViewModel.NavigateTo(folderViewModel.Folder);

			return Task.FromResult<object>(null);
		}


		public async Task<DialogResult<MaterialBoxFolder>> ShowDialogAsync(INoteSession noteSession, IReadOnlyCollection<long> ignoreDocumentGroupIds, string submitText, QueryTextDialogViewModel queryTextDialogViewModel, Action<MaterialBoxFolder, MaterialBoxFolder> notifyEditFolderAndAddedFolder)
		{
			var succeeded = await this.ShowDialogAsync(async cancellationToken =>
				{
					SubmitText = submitText;

					_noteSession = noteSession;
					_queryFolderNameDialogViewModel = queryTextDialogViewModel;
					_notifyEditFolderAndAddedFolder = notifyEditFolderAndAddedFolder;

					// Teachers start at the home folder, which loads asynchronously under the
					// dialog's cancellation token; every other role gets the private folder, which
					// loads synchronously.
					if (noteSession.SignedInUser.PersonalUser.Role == Role.Teacher)
						await _materialBoxViewModel.LoadHomeFolderAsync(noteSession, ignoreDocumentGroupIds, cancellationToken);
					else
						_materialBoxViewModel.LoadPrivateFolder(noteSession, ignoreDocumentGroupIds);
				});

			// The submitted result is whatever folder is in front when the dialog closes, not the
			// folder it opened on; the dialog is released before it returns, so release keeps it.
			return succeeded
				? DialogResults.Submit(_pickedFolder)
				: DialogResults.Cancel<MaterialBoxFolder>();
		}

		public ICommand SubmitCommand { get; }

		public ICommand CancelCommand { get; }


		public IMaterialBoxViewModel MaterialBoxViewModel => _materialBoxViewModel;


		private string _submitText;

		public string SubmitText
		{
			get { return _submitText; }
			private set { SetProperty(ref _submitText, value); }
		}


		protected override async Task OnReleaseDialogAsync()
		{
			// The front folder must be read before Release is called; if nothing is in front, the
			// picked folder is null.
			_pickedFolder = _materialBoxViewModel.FrontContents?.Folder;
			// With the prompt cleared, a later AddSubfolderAsync call fails its null check and
			// does nothing.
			_queryFolderNameDialogViewModel = null;
			_noteSession = null;

			_materialBoxViewModel.Release();

			await Task.FromResult(0);
		}

		/// <summary>
		/// Only folder entries count toward name clashes; an empty sequence is returned when no
		/// folder is in front.
		/// </summary>
		private IEnumerable<string> GetExistFolderNames()
		{
			var folder = _materialBoxViewModel.FrontContents;

			return folder == null
				? Enumerable.Empty<string>()
				: folder.Where(entry => entry.IsFolder).Select(entry => entry.MaterialName);
		}

		private string CreateDefaultFolderName()
		{
			// The localized default name is escaped and then made unique against the names of the
			// existing subfolders of the front folder.
			var defaultFolderName = RemoteDataHelper.EscapeInvalidFileNameChars(_resourceLoader.GetString("Code_DefaultFolderName"));
			var uniqueName = RemoteDataHelper.ToUniqueName(defaultFolderName, GetExistFolderNames());

			return uniqueName;
		}

		private async Task AddSubfolderAsync()
		{
			// The work goes ahead only while the dialog supplies a cancellation token provider and
			// a prompt is set. The provider is disposed when the block exits.
			using (var cancellationTokenProvider = TryGetDialogCancellationToken())
			{
				if (cancellationTokenProvider != null && _queryFolderNameDialogViewModel != null)
				{
					_queryFolderNameDialogViewModel.Title = null;
					_queryFolderNameDialogViewModel.Message = _resourceLoader.GetString("Code_NewFolderNameMessage");

					// Empty names are refused and the name must be usable as a remote file name, with at
					// most 255 characters.
					if (await _queryFolderNameDialogViewModel.ShowDialogAsync(CreateDefaultFolderName(), shouldChanged: false, forRemoteFileName: true, maxLength: 255))
					{
						// The new folder's parent is the folder in front at the moment the name is
						// confirmed.
						var previousFolder = _materialBoxViewModel.FrontContents.Folder;
						var newFolderName = _queryFolderNameDialogViewModel.Text;

						var newFolder = await _noteSession.AddMaterialBoxFolderAsync(previousFolder, newFolderName, cancellationTokenProvider.Token);

						// The caller is told about the parent and the new folder before the view
						// opens the new folder.
						_notifyEditFolderAndAddedFolder(previousFolder, newFolder);
						_materialBoxViewModel.NavigateTo(newFolder);
					}
				}
			}
		}

		protected override async Task OnAbortDialogAsync()
		{
			// Aborting this dialog also aborts the nested name prompt if one was set.
			if (_queryFolderNameDialogViewModel != null)
			{
				await _queryFolderNameDialogViewModel.AbortDialogAsync();
			}
		}


		private readonly MaterialBoxViewModel _materialBoxViewModel;
		private readonly IResourceLoader _resourceLoader;
		private INoteSession _noteSession;
		private MaterialBoxFolder _pickedFolder;
		private QueryTextDialogViewModel _queryFolderNameDialogViewModel;
		private Action<MaterialBoxFolder, MaterialBoxFolder> _notifyEditFolderAndAddedFolder;
	}
}
