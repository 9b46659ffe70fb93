/*
 * Handles what happens when card playback ends, switches editing from one card of the series view
 * to another, and inserts copies of cards. PlayEndedAsync either moves the view to the next card
 * while a slideshow plays or pauses and shows the controls. UnloadEdit compares
 * `_unloadingPosition` with the view's current position. It moves editing state and event
 * subscriptions from the card it leaves to the card it enters, serialised by a semaphore.
 * BackwardCard and ForwardCard duplicate the selected card, differing in whether they save first
 * and in the copy flag. Both place the copy directly after its source in the same group and make
 * it current.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel
        : DialogSource<EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, QuataTix.Services.Print.IPrintCallback
    {
        /// <summary>
        /// Does nothing without a selected card, and otherwise looks at the recorder state to
        /// decide between advancing the slideshow and pausing.
        /// </summary>
        async Task PlayEndedAsync()
        {
            if (this.SelectedCard == null) return;

            if (this.AudioRecorder.State.IsEnded)
            {
                if (this.CardSeriesView != null && this.SelectedCard.IsPlaying && this.SelectedCard.InSlideshow)
                {
                    // The animation stays suspended only while the view moves, and the finally
                    // block clears it even on the early return below.
                    this.IsAnimationSuspended = true;
                    try
                    {
                        // For example, with CurrentPosition 4 and Count 5, newIndex is 5, which is
                        // not below Count. The last card therefore pauses and shows the controls
                        // instead of wrapping to the first card.
                        var newIndex = this.CardSeriesView.CurrentPosition + 1;

                        if (newIndex >= this.CardSeriesView.Count)
                        {
                            this.SelectedCard.Pause();
                            this.IsVisibleControl.Value = true;
                        }
                        else if (this.CardSeriesView.MoveCurrentToPosition(newIndex) == false)
                        {
                            this.SelectedCard?.Pause();
                            this.IsVisibleControl.Value = true;
                        }
                        // A successful move skips the pause further down, so the card that is left
                        // still reports IsPlaying and InSlideshow. UnloadEdit reads exactly that
                        // state from the card it leaves to start Slideshow on the next one.
                        return;
                    }
                    finally { this.IsAnimationSuspended = false; }
                }

                this.SelectedCard.Pause();
                this.IsVisibleControl.Value = true;
            }
            else
            {
                // If the recorder has not ended, the card is paused and a recording that has
                // started is stopped.
                this.SelectedCard.Pause();

                if (this.AudioRecorder.State.IsStarted) await this.AudioRecorder.StopAsync();
            }
        }
        /// <summary>
        /// Because it is async void, every failure has to be caught inside. If no dialog
        /// cancellation token provider is available, it returns without doing anything.
        /// </summary>
        async void UnloadEdit()
        {
            var cancellationTokenProvider = TryGetDialogCancellationToken();
            if (cancellationTokenProvider == null) return;

            using (cancellationTokenProvider)
            {
                try
                {
                    // The previous position is read before waiting on the semaphore, while the
                    // current position is read from the view once the lock is held.
                    var oldPosition = _unloadingPosition;

                    // A processing state, a semaphore token and a cancellable wait hold this body
                    // to one run at a time. A cancelled wait throws OperationCanceledException,
                    // which is swallowed at the end.
                    using (_showProgressState.BeginProcessing())
                    using (var lockerToken = _semaphoreContext.GetToken())
                    using (await ConcurrentRestrictor.WaitAsync(lockerToken.Semaphore, cancellationTokenProvider.Token))
                    {
                        if (!(this.IsEnabled && this.CardSeriesView != null)) return;

                        using (_moveCurrentState.BeginProcessing())
                        {
                            var current = this.CardSeriesView.CurrentPosition;

                            CardViewModel editEndCard = null;
                            // A card to leave exists only when the old position is valid and
                            // differs from the current one. An old position of -1, or an unchanged
                            // position, gives null, so no teardown happens.
                            if (oldPosition >= 0 && current != oldPosition) editEndCard = this.CardSeriesView[oldPosition] as CardViewModel;

                            CardViewModel editStartCard = null;
                            if (current >= 0) editStartCard = this.CardSeriesView[current] as CardViewModel;

                            var playing = editEndCard != null && editEndCard.IsPlaying && editEndCard.InSlideshow;

                            // Carries the edit mode over to the new card, and asks it for focus
                            // when title editing continues from a focused title input box.
                            if (editEndCard != null && editStartCard != null)
                            {
                                editStartCard.EditMode = editEndCard.EditMode;

                                if (editStartCard.IsTitleEditing && editEndCard.HasTitleInputBoxFocus) editStartCard.IsFocusRequested = true;
                            }

                            if (editEndCard != null)
                            {
                                // Detaches every handler so that the card being left no longer
                                // drives the dialog's visibility and auto-hide logic.
                                editEndCard.IsPlayingChanged -= HandleAutoHideControlEvent;

                                editEndCard.DrawnChanged -= loading_DrawnChanged;
                                editEndCard.NarrationFileChanged -= PlayButton_OnVisibilitySourceChanged;
                                editEndCard.NarrationFileChanged -= SeekSlider_OnVisibilitySourceChanged;
                                editEndCard.EditModeChanged -= PlayButton_OnVisibilitySourceChanged;
                                editEndCard.EditModeChanged -= Thumbnails_OnVisibilitySourceChanged;
                                editEndCard.EditModeChanged -= SeekSlider_OnVisibilitySourceChanged;

                                editEndCard.Pause();
                                editEndCard.PlayEndedCommand = null;

                                editEndCard.IsFocusRequested = false;
                                // KeepCurrentSeconds stays true on the card being left until after
                                // EndEditAsync and Deactivate, where it is reset.
                                editEndCard.KeepCurrentSeconds = true;
                            }

                            if (editStartCard != null)
                            {
                                // The new card's position is reset to its InSeconds.
                                // KeepCurrentSeconds is held true only while SelectedCard is
                                // assigned, and an exception from that assignment is handled
                                // without stopping the rest.
                                editStartCard.CurrentSeconds = editStartCard.InSeconds;
                                editStartCard.KeepCurrentSeconds = true;
                                try
                                {
                                    // 編集対象カードを変更する。
                                    try { this.SelectedCard = editStartCard; }
                                    catch (Exception ex) { _exceptionHandlingService.HandleException(ex);
                                    }

                                }
                                finally { editStartCard.KeepCurrentSeconds = false; }

                                editStartCard.PlayEndedCommand = this.PlayEndedCommand;

                                // Each pair removes a handler before adding it, so a card that is
                                // already subscribed never receives a duplicate subscription.
                                editStartCard.IsPlayingChanged -= HandleAutoHideControlEvent;
                                editStartCard.IsPlayingChanged += HandleAutoHideControlEvent;

                                editStartCard.DrawnChanged -= loading_DrawnChanged;
                                editStartCard.DrawnChanged += loading_DrawnChanged;
                                editStartCard.NarrationFileChanged -= PlayButton_OnVisibilitySourceChanged;
                                editStartCard.NarrationFileChanged += PlayButton_OnVisibilitySourceChanged;
                                editStartCard.EditModeChanged -= PlayButton_OnVisibilitySourceChanged;
                                editStartCard.EditModeChanged += PlayButton_OnVisibilitySourceChanged;
                                editStartCard.EditModeChanged -= Thumbnails_OnVisibilitySourceChanged;
                                editStartCard.EditModeChanged += Thumbnails_OnVisibilitySourceChanged;
                                editStartCard.EditModeChanged -= SeekSlider_OnVisibilitySourceChanged;
                                editStartCard.EditModeChanged += SeekSlider_OnVisibilitySourceChanged;
                                editStartCard.NarrationFileChanged -= SeekSlider_OnVisibilitySourceChanged;
                                editStartCard.NarrationFileChanged += SeekSlider_OnVisibilitySourceChanged;

                                // 表示ソース確認
                                OnPropertyChanged(nameof(IsVisiblePlayButton));
                                OnPropertyChanged(nameof(IsVisibleSeekSlider));

                                // Continues the slideshow on the new card when the card being left
                                // was playing in slideshow mode.
                                if (playing) editStartCard.Slideshow();

                                editStartCard.Activate();

                                // スライダー、チェックボックス設定 (1)
                                SelectVerticalAlignment(this.SelectedCard.TitleGadget.VerticalAlignment);
                                SelectHorizontalAlignment(this.SelectedCard.TitleGadget.TextAlignment);
                                SelectFontSize(this.SelectedCard.TitleGadget.FontSize);
                                SelectForeground(this.SelectedCard.TitleGadget.Forecolor);
                                SelectDurationSeconds(this.SelectedCard.DurationSeconds);
                                // スライダー、チェックボックス設定 (2)
                                if (this.SelectedCard is IBackgroundHolder) SelectBackground(this.SelectedCard.Backcolor);
                            }

                            if (editEndCard != null)
                            {
                                // The edit of the card being left is finished only after the new
                                // card is selected and activated, and the card is then deactivated
                                // and shows its annotation again.
                                await EndEditAsync(editEndCard, cancellationTokenProvider.Token);
                                editEndCard.Deactivate();

                                editEndCard.IsVisibleAnnotation = true;
                                editEndCard.KeepCurrentSeconds = false;
                            }

                            // When neither card resolves, the selection is cleared before the
                            // collection properties are refreshed.
                            if (editStartCard == null && editEndCard == null) this.SelectedCard = null;
                            UpdateCollectionProperties();

                            editEndCard = editStartCard = null;
                        }
                    }
                }
                catch (OperationCanceledException) { }
                catch (Exception ex) { if (_exceptionHandlingService.HandleException(ex)) OnGoBack(); }
            }
        }
        /// <summary>
        /// Does nothing without a selected card, and otherwise submits the dialog with
        /// CopyAndReturnAsync.
        /// </summary>
        private async Task SubmitSelectedCardAsync()
        {
            if (this.SelectedCard == null) return;

            await SubmitAsync(CopyAndReturnAsync);
        }
        /// <summary>
        /// Saves the selected card's changes with the flag false, then inserts a copy made with the
        /// copy flag false. It returns early if no cancellation token provider exists.
        /// </summary>
        private async Task BackwardCard()
        {
            if (this.SelectedCard == null) return;

            using (var cancellationTokenProvider = TryGetDialogCancellationToken())
            {
                if (cancellationTokenProvider == null) return;

                await SaveChangedAsync(this.SelectedCard, false, cancellationTokenProvider.Token);
                await CopyCardAsync(this.SelectedCard);
            }
        }
        /// <summary>
        /// Unlike BackwardCard, it does not save first and copies with the flag true.
        /// </summary>
        private async Task ForwardCard()
        {
            if (this.SelectedCard != null)
            {
                await CopyEditingCardAsync(this.SelectedCard);
            }
        }
        /// <summary>
        /// Returns null when the card or view is missing or the card is not found in any group.
        /// Desktop placement to the right of the source, avoiding overlap, is applied only when the
        /// source is not folded.
        /// </summary>
        private async Task<CardViewModel> CopyCardAsync(CardViewModel card)
        {
            if (card == null || this.CardSeriesView == null) return null;

            var location = CollectionViewHelper.GroupLocationFromItem(this.CardSeriesView, card);
            if (location == null) return null;

            var newCard = await _noteSessionViewModel.CopyCardAsync(card, false);

            if (!card.IsFolded)
            {
                CardFrameAutoLayout.SetDesktopPositionOnRight(card, newCard);
                CardFrameAutoLayout.AvoidDesktopPosition(card, newCard);
            }

            var group = (ICollectionViewGroup)this.CardSeriesView.CollectionGroups[location.GroupIndex];

            // Inserts the copy right after the source. In a three-item group, a source at index 2
            // gives 3, which is at least Count, so the copy is added at the end; a source at index
            // 0 puts the copy at index 1.
            if (location.GroupItemIndex + 1 >= group.GroupItems.Count) group.GroupItems.Add(newCard);
            else group.GroupItems.Insert(location.GroupItemIndex + 1, newCard);

            this.CardSeriesView.MoveCurrentTo(newCard);

            return newCard;
        }
        /// <summary>
        /// Follows the same lookup, placement and insertion steps as CopyCardAsync, but passes true
        /// to the session copy and returns nothing.
        /// </summary>
        private async Task CopyEditingCardAsync(CardViewModel template)
        {
            if (template == null || this.CardSeriesView == null) return;

            var location = CollectionViewHelper.GroupLocationFromItem(this.CardSeriesView, template);
            if (location == null) return;

            var newCard = await _noteSessionViewModel.CopyCardAsync(template, true);

            if (!template.IsFolded)
            {
                CardFrameAutoLayout.SetDesktopPositionOnRight(template, newCard);
                CardFrameAutoLayout.AvoidDesktopPosition(template, newCard);
            }

            var group = (ICollectionViewGroup)this.CardSeriesView.CollectionGroups[location.GroupIndex];

            // The same arithmetic as in CopyCardAsync decides between appending the copy and
            // inserting it after the source.
            if (location.GroupItemIndex + 1 >= group.GroupItems.Count) group.GroupItems.Add(newCard);
            else group.GroupItems.Insert(location.GroupItemIndex + 1, newCard);

            // Making the copy current changes the view's current position, and UnloadEdit reads
            // that position.
            this.CardSeriesView.MoveCurrentTo(newCard);
        }
    }
}
