/*
 * Adds map and web-page cards through the note session, prepares a submit that asks for the
 * selected card to be copied, tracks the dialog's visibility transitions and asks an OK/Cancel
 * question before saving. Both add methods follow the same order: await the session's card
 * creation, insert the card into the current series, then save dirty state with isConfirmed false.
 * Visibility changes adjust the selected card's preview or zoom. Because that handler is async
 * void, a failure there is passed to the exception service and then the dialog is aborted.
 */
#pragma warning disable 1591, 1572, 1573

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.Views;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel {
        /// <summary>
        /// The card is inserted only after the session finishes creating it, so SaveDirtyAsync sees
        /// it as part of the series.
        /// </summary>
        public async Task AddMapCardAsync(IMapView view, CancellationToken token) {
            var card = await this._noteSessionViewModel.AddMapAsync(view, null, token);
            this.InsertToCurrentSeries(card);
            await this.SaveDirtyAsync(isConfirmed: false).ConfigureAwait(true);
        }

        public async Task AddWebPageCardAsync(IWebViewCapture capture, CancellationToken token) {
            var card = await this._noteSessionViewModel.CaptureWebPageAsync(capture, null, token);
            this.InsertToCurrentSeries(card);
            await this.SaveDirtyAsync(isConfirmed: false).ConfigureAwait(true);
        }

        /// <summary>
        /// PrepareSubmitAsync completes before the result is built, and the result asks the caller
        /// to copy SelectedCard, which can be null here.
        /// </summary>
        public async Task<EditDialogResult> CopyAndReturnAsync(CancellationToken cancellationToken) {
            await this.PrepareSubmitAsync(cancellationToken).ConfigureAwait(true);
            return EditDialogResult.RequestCopyCards(this.SelectedCard);
        }

        /// <summary>
        /// Callers cannot await this method, so every exception is caught inside it, and nothing
        /// changes when the new state equals the current one.
        /// </summary>
        public async void UpdateVisibleStateAsync(VisibleState state, bool isClipped) {
            try {
                if(this.VisibleState != state) {
                    // OnShown fires only on the change into Shown from another state.
                    if(this.VisibleState != VisibleState.Shown && state == VisibleState.Shown) {
                        this.OnShown();
                    }

                    if(state == VisibleState.Hiding) {
                        // Ensure final result zoom position is embedded.
                        var card = this.SelectedCard;
                        if(card != null) {
                            // Example: if the view is clipped or the scale is 3.0, OnPreviewHiding
                            // runs; at scale 1.5 the zoom resets to centre (0.5, 0.5) at scale
                            // 1.0; at scale 1.0 or below nothing is requested.
                            if(isClipped || card.CurrentZoom.Scale > 2.0) {
                                card.OnPreviewHiding();
                            } else if(card.CurrentZoom.Scale > 1.0) {
                                card.RequestZoom(new DXZoom { Center = new Point(0.5, 0.5), Scale = 1.0, });
                            }
                        }
                    } else if(state == VisibleState.Showing || state == VisibleState.Shown) {
                        this.SelectedCard?.OnPreviewShowing();
                    }
                    // The state is stored after the card hooks run, so the checks above compare
                    // against the previous state.
                    this.VisibleState = state;
                }
                // The normal path returns here, so the abort below runs only after an exception.
                return;
            } catch(Exception ex) {
                this._exceptionHandlingService.HandleException(ex);
            }

            await this.AbortDialogAsync();
        }

        /// <summary>
        /// The result is true only when the user picks OK (Id true); Cancel yields false.
        /// </summary>
        public async Task<bool> ShowSaveAlert(string resourceId) {
            var options = new List<ResourceDialogCommand>();
            options.Add(new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Cancel") });
            options.Add(new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_Ok") });

            var cmd = await this._messageDialogService.ShowResourceAsync(new ResourceStringResolver(resourceId), options);
            return (bool)cmd;
        }
    }
}
