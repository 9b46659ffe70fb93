// Another version's members of EditDialogViewModel, moved unchanged from EditDialogViewModel.2.cs and .3.cs;
// out of the build (see README): the built class does the same jobs with AddMapCard/AddWebPageCard/AddDrawnCard/AddTitleCard (.7),
// CreatePreviewPageAsync/CreateAutoModePageAsync (.9), UpdateVisibleStateAsync (.MVVM), UpdateNoteSessionAsync/SaveSelectedCardAsync
// and the screen-sharing monitor's StartSharingAsync (.3).
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Events;
using QuataTix.Events.Print;
using QuataTix.Models.Remote;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.BackgroundTaskMonitor;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.ScreenSharing;
using Prism.Events;
using Prism.Mvvm;
using Prism.Unity.Windows;
using Prism.Windows.Navigation;
using Prism.Windows.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using DravoNiaDX;
using Microsoft.Graphics.Canvas;
using DravoNiaPdf;
using QuataTix.UI.Converters;
using QuataTix.Services.Local;
using QuataTix.Services;
using QuataTix.Models;
using DravoNia.UI.DX;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel
    {
        private async Task AddMapCardAsync()
        {
            var arguments = _container.Resolve<AddMapDialogArguments>();
            var result = await _addMapDialogViewModel.ShowDialogAndGetMapCardAsync(arguments);
            if (result == null)
                return;

            AddToCurrentSeries(result);
        }

        private async Task AddWebCardAsync()
        {
            var result = await _addWebDialogViewModel.ShowDialogAndGetWebCardAsync();
            if (result == null)
                return;

            AddToCurrentSeries(result);
        }

        private async Task AddDrawnCardAsync()
        {
            var arguments = _container.Resolve<AddDrawingDialogArguments>();
            var result = await _addDrawingDialogViewModel.ShowDialogAndGetDrawnCardAsync(arguments);
            if (result == null)
                return;

            AddToCurrentSeries(result);
        }

        private async Task AddTitleCardAsync()
        {
            var card = new CardViewModel(new TitleCardContentViewModel());
            AddToCurrentSeries(card);

            // Title recognition resumes only when the new card actually became the selected one.
            // The short delay yields before resuming, and any content other than a title card is
            // reported as an invalid value.
            if (SelectedCard == card)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(4));
                bool isRecognized;

                if (card.Content is TitleCardContentViewModel titleCard)
                {
                    titleCard.ResumeRecognize(out isRecognized);
                }
                else
                {
                    ThrowOnly.InvalidValue();
                }
            }
        }


        #region GetPrintPageAsync(int, PrintPageDescription, bool, CancellationToken)

        /// <summary>
        /// The page number is used as an index into the view. A card whose content cannot create a
        /// preview generator gives a null page instead of an exception.
        /// </summary>
        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            // This waits for one frame, about 16 ms at 60 fps.
            await Task.Delay(16); // adjusting to frame render.
            // With layout adjusting, the page size is taken from the content area; otherwise it is
            // taken from the imageable area.
            var area = isContentLayoutAdjusting ? PrintPageArea.Content : PrintPageArea.ImageableArea;
            var size = PrintPageSizes.GetDpiSize(desc.PageSize, area, desc.DpiX, desc.DpiY);
            var card = _cardSeries.View[page] as CardViewModel;
            var content = card.Content;

            Func<CancellationToken, Task<IImage>> generator;
            try
            {
                // ImageSource generation not supported.
                generator = content.CreatePrintPreviewGenerator(size);
            }
            catch
            {
                return null;
            }
                        
            // Cancellation is checked before and after rendering, so a cancelled job never returns
            // a page element.
            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            var uiElement = await _printingImgeRendererHost.CreateUIElementAsync(generator, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            return uiElement;
        }

        /// <summary>
        /// This follows the same rules as the preview method, but it uses the print generator and
        /// skips the frame delay.
        /// </summary>
        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            var area = isContentLayoutAdjusting
                ? PrintPageArea.Content
                : PrintPageArea.ImageableArea;
            var size = PrintPageSizes.GetDpiSize(desc.PageSize, area, desc.DpiX, desc.DpiY);

            var card = (CardViewModel)_cardSeries.View[page];
            var content = card.Content;
            Func<CancellationToken, Task<IImage>> generator;
            try
            {
                // ImageSource generation not supported.
                generator = content.CreatePrintGenerator(size);
            }
            catch
            {
                return null;
            }

            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            var uiElement = await _printingImgeRendererHost.CreateUIElementAsync(generator, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            return uiElement;
        }

        #endregion


        /// <summary>
        /// This is async void, so an exception after the first await cannot be caught by the
        /// caller. It records the state first, then reacts to the Initialized and Hidden states,
        /// and always forwards the state to the selected card.
        /// </summary>
        public async void NotifyVisibleState(VisibleState state, bool isClipped)
        {
            VisibleState = state;

            if (state == VisibleState.Initialized)
            {
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.EditDialogRoot);
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.CardSeriesSource);
            }
            else if (state == VisibleState.Hidden)
            {
                // The expression always evaluates to false, so hiding the dialog ends screen
                // sharing.
                IsScreenSharing.Value = false && IsScreenSharing.Value;
                if (_dialogSource != null)
                {
                    // The dispatcher yields to idle before the sub dialog is hidden.
                    await _dispatcher.YieldIdle();
                    await _dialogSource.HideDialogAsync();
                }
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.CardSeriesSource);

                // The notification about the dialog root waits 500 ms of idle after the
                // notification about the card series.
                await _dispatcher.DelayIdle(500);
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.EditDialogRoot);
            }

            SelectedCard?.NotifyVisibleState(state, isClipped);
        }


		private async Task<EditDialogResult> InvokeAsync(CancellationToken cancellationToken)
		{
			try
			{
				// 表示中のセッション更新
				if (this._noteSessionViewModel != null)
				{
					await this._noteSessionViewModel.OnDirtyAsync();
				}

				return EditDialogResult.Default;
			}
			finally
			{
				// ダイアログのキャンセルボタン用のキャンセル
				this._closeTokenSource.Cancel();
				// The token source is cancelled, disposed and nulled even if OnDirtyAsync throws,
				// so any later use of _closeTokenSource in this dialog sees null and fails.
				this._closeTokenSource.Dispose();
				this._closeTokenSource = null;
			}
		}

		private async Task<EditDialogResult> SaveAsync(CancellationToken cancellationToken)
		{
			try
			{
				// The flag is cleared before the save starts, so strokes drawn while the save runs
				// set it again instead of being lost.
				this._drawnDitryHandler.ClearDirty(); // キャンバスに描いた絵の保存が始まるため。
				// 現在選択しているカードの変更を保存する
				if (this.SelectedCard?.IsContentDrawing == true)
				{
					// CancellationToken.None keeps this save from being cut short by the dialog
					// token that is cancelled in the finally block.
					await this.SaveChangedAsync(this.SelectedCard, /*forceUpdateTemporaryFile*/false, CancellationToken.None);
				}

				return EditDialogResult.Default;
			}
			finally
			{
				// ダイアログのキャンセルボタン用のキャンセル
				this._closeTokenSource.Cancel();
				// The token source is cancelled, disposed and nulled even when saving throws.
				this._closeTokenSource.Dispose();
				this._closeTokenSource = null;
			}
		}


		private async Task SaveForCookingAsync(IWebViewCapture capture, CancellationToken token)
		{
			await this.ArchiveAsync(this._opMonitor.Session, capture, token);
		}

		private async Task<TemporaryFile> CookingCorePreparationAsync()
		{
			this._networkStatusMonitor.EnsureOnline();
			return await this._opMonitor.CreatePreProcessedContentAsync();
		}

		private async Task PreviewAsync(IMapView view, CancellationToken token)
		{
			using(await this._processState.BeginProcessingAsync(token))
			{
				this._networkStatusMonitor.EnsureOnline();
				await this._opMonitor.SavePreProcessedContentAsync(view);
			}
		}

    }
}
