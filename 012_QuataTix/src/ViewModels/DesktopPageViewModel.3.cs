using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models.Thumbnails;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.UI;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Edit;
using Microsoft.Graphics.Canvas.Brushes;
using Prism.Events;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Provider;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI.Desktop;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.ViewModels
{
	/// <summary>
	/// デスクトップページを表す ViewModel を取得します。
	/// </summary>
	public sealed partial class DesktopPageViewModel : ViewModelBase, IDesktopPageViewModel, SelectNote.ICurrentNoteProxy, Services.Print.IPrintCallback
	{
		/// <summary>
		/// 指定したノートを削除できるようにします。
		/// </summary>
		public async Task AskToDeleteNote( Guid noteId )
		{
			// The check on IsOpened comes first because Header is only read while a note session
			// exists; Closed is raised only after CloseNoteAsync has finished.
			if ( IsOpened && NoteSessionViewModel.Header.LocalNoteId == noteId ) {
				await CloseNoteAsync();
				Closed?.Invoke( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// 指定したコースが削除可能であることを通知します。
		/// </summary>
		public async Task AskToDeleteCourse( Guid courseId )
		{
			if ( IsOpened && NoteSessionViewModel.Header.LocalCourseId == courseId ) {
				await CloseNoteAsync();
				Closed?.Invoke( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// 開いているノートを閉じます。
		/// </summary>
		public async Task AskToCloseNote()
		{
			if ( IsOpened ) {
				await CloseNoteAsync();
				Closed?.Invoke( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// 指定したノートのいずれかが開かれている場合は変更を保存します。
		/// </summary>
		public async Task AskToDeleteCourses( IEnumerable<Guid> noteIds )
		{
			// Unlike the single-item cases, the note is only saved here, not closed, and Closed is
			// not raised.
			if ( IsOpened && noteIds.Contains( NoteSessionViewModel.Header.LocalNoteId ) ) {
				await SaveDirtyAsync( false );
			}
		}

		/// <summary>
		/// 印刷プレビュー用のコンテンツを作成します。
		/// </summary>
		public async Task<UIElement> CreatePreviewContentAsync( PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken )
		{
			// Preview images are capped at the large thumbnail area, which keeps preview captures
			// small, while printing below uses the full render size of the page.
			var size = Math2D.FitWithinArea( ThumbnailSpecifications.GetThumbnailArea( ThumbnailSize.Large ), new Size( desc.ImageableRect.Width, desc.ImageableRect.Height ) );
			var image = await CaptureDesktopAsync( size, isContentLayoutAdjusting, cancellationToken );
			return PrintElementFactory.CreatePrintContent( desc, isContentLayoutAdjusting, image );
		}

		/// <summary>
		/// 印刷用のコンテンツを作成します。
		/// </summary>
		public async Task<UIElement> CreatePrintContentAsync( PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken )
		{
			var size = PrintSpecification.GetImageRenderSize( desc );
			var image = await CaptureDesktopAsync( size, isContentLayoutAdjusting, cancellationToken );
			return PrintElementFactory.CreatePrintContent( desc, isContentLayoutAdjusting, image );
		}

		#region Desktop

		private void Submit( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			if ( IsOpened ) {
				try {
					NoteSessionViewModel.Submit( args.Cards.Select( item => (Cards.CardViewModel)item ) );
				}
				catch {
					// Marks the args canceled before rethrowing so whoever raised the upload sees
					// it did not happen, whatever Submit threw.
					args.IsCanceled = true;
					throw;
				}
			}
			else
				args.IsCanceled = true;
		}

		private string EstimateMaterialName( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			// The material is named after the first card only; an empty Cards sequence makes First
			// throw.
			var card = (Cards.CardViewModel)args.Cards.First();
			return card.CardName;
		}

		private async Task UploadMaterialToDefaultAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			if ( NoteSessionViewModel.Header.IsTutor ) {
				await this.WithLoadingAsync(
					async cancellationToken => {
						var conversion = new ConversionNoteToPdfData( NoteSessionViewModel.Note );
						foreach ( var card in args.Cards ) {
							// Stops between cards once canceled, so the PDF is never built from
							// part of the selection.
							if ( card.CancelIfRequested( cancellationToken ) )
								return;

							await conversion.BuildAsync( (Cards.CardViewModel)card, cancellationToken );
						}

						// Covers a cancel that arrives after the last card, before Finish commits
						// the conversion.
						cancellationToken.ThrowIfCancellationRequested();
						conversion.Finish();

						var pdf = SeriesPdfNoteSerializer.SectionGenerator.GenerateSection( conversion );

						// The certificate is added to disposables so it is released with the view
						// model, not at the end of this call.
						var certificate = disposables.Add( await Client.CertificateProvider.GetAsync( cancellationToken ) );
						await tutor.UploadMaterialPdfNoteAsync( args.BlockId, courseId, settings.LocalAccountId, certificate, EstimateMaterialName( args ), pdf );

						// The upload has finished by this point; leaving through
						// NavigationException hands the tutor page event up past WithLoadingAsync
						// instead of returning normally.
						throw new NavigationException( NavigationKind.NavigateEventMessage ) {
							NavigateEvent = new Desktop.TutorPageNavigateEvent {
								ProfileId = settings.LocalAccountId,
								CourseId = courseId
							}
						};
					}
				);
			}
			else
				this.NavigateToSelectNote( SelectNotePageMode.BlockId, args.BlockId, EstimateMaterialName( args ), args.Cards );
		}

		private async Task UploadMaterialWithDestinationSelectionAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			if ( NoteSessionViewModel.Header.IsTutor ) {
				try {
					await this.WithLoadingAsync(
						async cancellationToken => {
							var destination = new TutorDestinationSelectDialogViewModel();
							await ShowSelectingBlockDialogAsync( destination, cancellationToken );
							// The material goes to the chosen profile, yet the navigation
							// afterwards still uses the local account; a selection without a
							// source profile ends the upload quietly.
							var profileId = destination.SelectedItem.SourceProfileId;
							if ( !profileId.HasValue )
								return;

							var conversion = new ConversionNoteToPdfData( NoteSessionViewModel.Note );
							foreach ( var card in args.Cards ) {
								if ( card.CancelIfRequested( cancellationToken ) )
									return;

								await conversion.BuildAsync( (Cards.CardViewModel)card, cancellationToken );
							}

							cancellationToken.ThrowIfCancellationRequested();
							conversion.Finish();

							var pdf = SeriesPdfNoteSerializer.SectionGenerator.GenerateSection( conversion );

							var certificate = disposables.Add( await Client.CertificateProvider.GetAsync( cancellationToken ) );
							await tutor.UploadMaterialPdfNoteAsync( args.BlockId, courseId, profileId.Value, certificate, EstimateMaterialName( args ), pdf );

							throw new NavigationException( NavigationKind.NavigateEventMessage ) {
								NavigateEvent = new Desktop.TutorPageNavigateEvent {
									ProfileId = settings.LocalAccountId,
									CourseId = courseId
								}
							};
						}
					);
				}
				catch ( NavigationException ) {
					// Rethrown ahead of the general handler below so the navigation raised after a
					// successful upload is not reported as an error.
					throw;
				}
				catch ( TutorException e ) when ( e.ReasonCode == TutorExceptionReasonCode.ArchiveUnavilable ) {
					this.Message( TextCardUserMessage.TutorArchiveConflict );
				}
				catch ( TutorException e ) when ( e.ReasonCode == TutorExceptionReasonCode.IllegalBlockId ) {
					this.Message( TextCardUserMessage.TutorBlockIdIllegal );
				}
				catch ( Exception e ) {
					this.ReportException( e, Desktop.Pages.PageId.Desktop );
				}
			}
			else
				this.NavigateToSelectNote( SelectNotePageMode.SelectingDestination, null, EstimateMaterialName( args ), args.Cards );
		}

		private async Task UploadUnusableMaterialToDestinationAsync( IEnumerable<StorageFile> files )
		{
			// OfType also drops null entries; items whose Item is null are skipped, so the card
			// list may end up shorter than the list of picked files.
			var folder = await files.OfType<StorageFile>().CreateRootFolderAsync();
			await this.UploadMaterialWithDestinationSelectionAsync( new QuataTix.ViewModels.Desktop.CardsUploadingArgs( await (
				from item in folder.GetFilesAndPackagesAsync()
				where item.Item != null
				select CardViewModel.NewCard( item.Item ) as ICardViewModel ).ToArrayAsync() ) );
		}

		private async Task UploadMaterialAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			// Manual output mode lets the user choose the destination; any other mode uploads
			// straight to the default one.
			if ( settings.DesktopNoteOutputMode == DesktopNoteOutputMode.Manual )
				await UploadMaterialWithDestinationSelectionAsync( args );
			else
				await UploadMaterialToDefaultAsync( args );
		}

		#endregion

		#region Desktop 右クリックメニュー

		private async Task ShowSubmissionTimelineDialogAsync()
		{
			// The key is passed to ShowSubmissionDialogAsync, which does not read it; both menu
			// entries open the same dialog.
			await ShowSubmissionDialogAsync( "寺子屋" );
		}

		private async Task ShowShareTimelineDialogAsync()
		{
			await ShowSubmissionDialogAsync( "持ち込み" );
		}

		private async Task ShowSubmissionDialogAsync( string key )
		{
			// Pending edits are saved first so the dialog works on the current content of the
			// note.
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new TeraServiceSubmitDialog();

			await dialog.ShowAsync();
		}

		private async Task ShowSelectSubmissionDialogAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new SelectSubmitDialog();
			dialog.Title = "提出方法選択";

			await dialog.ShowAsync();

			if ( dialog.SelectedSubmitMethod == ServiceSubmissionMethod.Tutor ) {
				this.NavigateToSelectNote( SelectNotePageMode.Tutor, args.BlockId, null, args.Cards );
			}
			else {
				this.Navigate
					.SubmissionPage()
					.WithNavigationTransition( new Windows.UI.Xaml.Media.Animation.SlideNavigationTransitionInfo { Effect = Windows.UI.Xaml.Media.Animation.SlideNavigationTransitionEffect.FromRight } )
					.With( c => c.Cards = (Cards.CardViewModel[])args.Cards );
			}
		}

		private async Task ShowMaterialBoxDialogAsync()
		{
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new MaterialBoxDialog();

			if ( dialog.DataContext is MaterialBoxDialogViewModel dialogViewModel ) {
				switch ( NoteSessionViewModel.Header.NoteMemoryIsolator ) {
					case NoteMemoryIsolator.Internal:
						dialogViewModel.Page.MaterialBoxPageKind = MaterialBoxPageKinds.InternalNote;
						break;
					case NoteMemoryIsolator.Share:
					case NoteMemoryIsolator.Remote:
						dialogViewModel.Page.MaterialBoxPageKind = MaterialBoxPageKinds.Timeline;
						break;
					case NoteMemoryIsolator.Tutor:
						dialogViewModel.Page.MaterialBoxPageKind = MaterialBoxPageKinds.Course;
						break;
					case NoteMemoryIsolator.Archive:
					default:
						// Archive notes and any unknown isolator have no material box page, so the
						// dialog is not shown for them.
						throw new ArgumentOutOfRangeException();
				}
				// The page kind is set only when the DataContext is a MaterialBoxDialogViewModel;
				// otherwise the dialog opens with its defaults.
				dialogViewModel.Page.AllowRegisteringCard = true;
			}

			await dialog.ShowAsync();
		}

		private async Task ShowDirectSubmissionPreviewDialogAsync()
		{
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new FilePrintDialog();
			dialog.NavigationKind = NoteSessionViewModel.Header.IsTutor
				? NavigationKind.Tutor
				: NavigationKind.Submit;

			await dialog.ShowAsync();
		}

		#endregion

		#region TutorPage 右クリックメニュー

		private async Task PickMultipleFilesAsync()
		{
			var picker = new FileOpenPicker {
				ViewMode = PickerViewMode.List,
				SuggestedStartLocation = PickerLocationId.DocumentsLibrary
			};
			// The wildcard accepts every file type, since each picked file becomes a card through
			// NewCard.
			picker.FileTypeFilter.Add( "*" );

			var files = await picker.PickMultipleFilesAsync();
			// Cancelling the picker yields an empty list, which skips the upload.
			if ( files.Count > 0 )
				await this.UploadUnusableMaterialToDestinationAsync( files );

		}

		#endregion

		#region NotePage 右クリックメニュー

		private async Task<StorageFile> DravoNiaCameraCaptureAsync()
		{
			var dialog = new CameraCaptureDialog();

			// The captured photo is mirrored before use; a dismissed dialog returns null, and the
			// caller then adds no card.
			if ( await dialog.ShowAsync() is StorageFile file )
				return await file.CreateMirroredImageAsync();

			return null;
		}

		private async Task CameraCaptureAsync()
		{
			Cards.Sanitizer.TrimBlankSurfaceEdges( NoteSessionViewModel.Cards );

			var file = await DravoNiaCameraCaptureAsync();
			if ( file == null )
				return;

			// Adds the card only when creation produced a CardViewModel and was not cancelled.
			if ( await CardViewModel.NewCardAsync( file, NoteSessionViewModel.CardCollection.ConstraintSizePack.TotalSize ) is CardViewModel card && !card.CancelIfRequested( default ) )
				NoteSessionViewModel.Cards.AddCard( card );
		}

		#endregion
	}
}
