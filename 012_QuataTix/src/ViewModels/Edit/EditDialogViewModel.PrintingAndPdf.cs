/*
 * Adds picked files to a chosen material folder, builds the content for each print page, and
 * exports the card series to a PDF that the user saves and can open in another app.
 * AddMaterialBoxAsync asks for a target folder through a dialog, then uploads the files while a
 * progress state is held. The two print page builders render one card from the series view as an
 * image sized from the page description and wrap it in print content. PDF export first renders
 * into a temporary file behind a cancellable waiting dialog, then moves that file to the location
 * chosen in a save picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Windows.UI.Xaml;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Formatting;
using QuataTix.Models.Materials;
using QuataTix.Serializing;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Remote;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels.Edit
{
	public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
	{
		async Task AddMaterialBoxAsync(IEnumerable<StorageFile> files) {
			// Null or empty input returns before any dialog is shown.
			if (files == null || !files.Any()) {
				return;
			}

			var result = await _selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(
				_noteSessionViewModel.Session,
				new List<long>(),
				_resourceLoader.GetString("Code_SaveMaterialSubmitText"),
				_queryMaterialNameDialogViewModel,
			    (folder, boxFolder) =>
			    {
					//m:Do nothing.
			    }
			);
			// Cancelling the folder dialog ends here, so no files are uploaded.
			if (result.IsCancelled) {
				return;
			}

			var folderToSaveInto = result.Data;

			using (_showProgressState.BeginProcessing()) {
				_noteSessionViewModel.UploadUnusableMaterials(files, folderToSaveInto);
			}
		}

		#region Printing

		async Task<UIElement> CreatePreviewPageAsync(int page, PrintPageDescription desc, CancellationToken cancellationToken, bool isContentLayoutAdjusting) {
			// The page number indexes the series view directly, and the cast throws if that item
			// is not a CardViewModel.
			var cardViewModel = (CardViewModel)CardSeriesView[page];

			// The thumbnail is sized to the page's imageable rectangle, and progress reports go to
			// a Progress with no handler.
			var thumbnailImage = await cardViewModel.CreateThumbnailImageForPrintingAsync(_printingImgeRendererHost, Math2D.Size(desc.ImageableRect), cancellationToken, new Progress<AmountOfDataTransferred>());
			return PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, thumbnailImage);
		}

		async Task<UIElement> CreateAutoModePageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken) {
			// Auto mode takes its render size from PrintSpecification rather than from the
			// imageable rectangle.
			var imageSize = PrintSpecification.GetImageRenderSize(desc);
			var image = await ((CardViewModel)_cardSeries.View[page]).CreateImageAsync(_printingImgeRendererHost, imageSize, isContentLayoutAdjusting, cancellationToken, new Progress<AmountOfDataTransferred>());
			return PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, image);
		}

		async Task ShowPrintUIAsync() {
			await PrintManager.ShowPrintUIAsync();
		}

		#endregion

		#region File
		async Task SaveAsPdfAsync() {
			var courseTitle = _noteSessionViewModel.CourseTitle;
			var noteName = _noteSessionViewModel.Header.NoteName;
			var author = UserNameFormatter.Format(_userSessionService.SignedInUser.PersonalUser);
			// For example, course "Math", author "User" and note "Week1" give "Math_User_Week1";
			// invalid file-name characters are escaped, then the result is clipped to 100
			// characters.
			var name = StringHelper.Clip(RemoteDataHelper.EscapeInvalidFileNameChars($"{courseTitle}_{author}_{noteName}"), 100);
			var file = await SaveAsPdfAsync(name);
			if (file == null) {
				return;
			}

			var commands = new List<ResourceDialogCommand>();
			commands.Add(new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
			commands.Add(new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });
			var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", file.Path), commands);
			// Only the command with Id true yields true, so Close or a dismissed dialog skips the
			// launch.
			if (result is true) {
				var options = new LauncherOptions();
				options.DisplayApplicationPicker = true;
				await Launcher.LaunchFileAsync(file, options);
			}
		}

		async Task<StorageFile> SaveAsPdfAsync(string name) {
			// The producer text is the app name and its version joined by one space, formatted
			// with the invariant culture.
			var producer = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", _appPackageInformationService.GetAppName(), _appPackageInformationService.GetVersionString());
			// The temporary PDF is held in a detachable wrapper scoped by Awaitables.Using, and
			// only the successful move detaches it for the caller.
			return await Awaitables.Using<AsyncDetachable<TemporaryFile>>(() => new AsyncDetachable<TemporaryFile>()).ProcessAsync(async candidate => {
			    using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, canCancel: true, hasProgressPercentage: true)) {
					waitingDialog.Message = _resourceLoader.GetString("Code_ExportingToPdf");
					ExportProgressDialog = waitingDialog;
					try {
						candidate.Attach(await CardToPdf.CreatePdfFileAsync(
							_noteSessionViewModel.CreateUserTemporaryFileAsync,
							producer,
							CardSeriesView.Cast<CardViewModel>().ToList(),
							waitingDialog.CancellationToken,
							new Progress<double>(entry => {
								waitingDialog.ProgressPercentage = ProgressUtils.ClampProgressPercentage(entry);
							})));
					} finally {
						// This runs even when the export fails or is cancelled, so the dialog is
						// cleared and the control is visible again.
						ExportProgressDialog = null;
						IsVisibleControl.Value = true;
					}
				}

				// The picker opens only after the export has finished, so a cancelled export never
				// asks for a location.
				var savePicker = new FileSavePicker();
				savePicker.SuggestedFileName = name;
				savePicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
	            savePicker.SettingsIdentifier = nameof(PickerLocationId.DocumentsLibrary);
				savePicker.FileTypeChoices.Add("PDF", FileExtensions.PdfFileExtensions.ToList());
				var file = await savePicker.PickSaveFileAsync();
				// If the user cancels the picker, null is returned and the temporary file stays
				// with the wrapper.
				if (file == null) {
					return null;
				}

				using (_showProgressState.BeginProcessing()) {
					await candidate.Ref.Ref.MoveAndReplaceAsync(file);
				}
				// Both layers are detached so that the moved file is returned instead of being
				// released with the wrapper.
				return candidate.Detach().Detach();
			});
		}
		#endregion

	}
}
