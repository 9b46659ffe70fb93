/*
 * Handles card navigation and card-level commands in the edit dialog. When the current position of
 * CardSeriesView changes, FinishMoveCurrentAsync hands state from the card at _unloadingPosition
 * over to the newly current card: event subscriptions, edit mode, playback and the toolbar's
 * title-format selections. It then ends editing on the old card. StopAudioAsync reacts to the
 * audio recorder's state by advancing a playing slideshow or pausing the card. The copy and add
 * methods duplicate a card through _noteSessionViewModel, insert the copy right after its source
 * in the same group and make it current.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using QuataTix.Data.Models;
using QuataTix.Logic.Serializations;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Notes;
using QuataTix.Logic.ViewModels.Setting;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;

namespace QuataTix.Logic.ViewModels.Edit
{
  /// <summary>
  /// 編集画面のViewModel。
  /// </summary>
  public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel
  {
    /// <summary>
    /// Because this is async void, every exception is caught inside. Cancellation is dropped
    /// silently; other errors go to the exception handling service, and the dialog goes back when
    /// that service returns true.
    /// </summary>
    private async void FinishMoveCurrentAsync()
    {
      // A null token means the dialog supplies no cancellation, so nothing is done.
      using (var cancel = this.TryGetDialogCancellationToken())
      {
        if (cancel == null)
        {
          return;
        }

        try
        {
          // Read before the semaphore wait, so this call keeps the previous position even if the
          // field changes while it waits.
          var loadingPosition = this._unloadingPosition;
          // The progress state stays active for the whole handover. The semaphore serialises this
          // work with other holders of _semaphoreContext, and the wait can throw
          // OperationCanceledException, which the outer catch absorbs.
          using (var showProgress = this._showProgressState.BeginProcessing())
          using (var semaphore = this._semaphoreContext.GetToken())
          using (await ConcurrentRestrictor.WaitAsync(semaphore.Semaphore, cancel.Token))
          {
            if (this.IsEnabled && this.CardSeriesView != null)
            {
              using (var moveCurrent = this._moveCurrentState.BeginProcessing())
              {
                var position = this.CardSeriesView.CurrentPosition;

                CardViewModel count = null;
                // The previous card is used only for a valid index that differs from the current
                // one. For example, loadingPosition 2 and position 2 leave count null, so there is
                // nothing to hand over; -1 also means no previous card.
                if (0 <= loadingPosition && position != loadingPosition)
                {
                  count = this.CardSeriesView[loadingPosition] as CardViewModel;
                }

                CardViewModel nextItem = null;
                if (0 <= position)
                {
                  nextItem = this.CardSeriesView[position] as CardViewModel;
                }

                // Captured before Pause below, so it reflects whether the old card was playing in
                // a slideshow when the move happened; it decides whether the new card continues
                // the slideshow.
                bool revivePlayingCard = count != null && count.IsPlaying && count.InSlideshow;

                if (count != null && nextItem != null)
                {
                  // Edit mode carries over. Focus is requested only when the new card is also
                  // editing its title and the old card's title box had focus.
                  nextItem.EditMode = count.EditMode;
                  if (nextItem.IsTitleEditing && count.HasTitleInputBoxFocus)
                  {
                    nextItem.IsFocusRequested = true;
                  }
                }

                if (count != null)
                {
                  // These handlers are detached so the old card no longer drives auto-hide, play
                  // button, thumbnail or seek slider visibility.
                  count.IsPlayingChanged -= this.HandleAutoHideControlEvent;
                  count.DrawnChanged -= this.loading_DrawnChanged;
                  count.NarrationFileChanged -= this.PlayButton_OnVisibilitySourceChanged;
                  count.NarrationFileChanged -= this.SeekSlider_OnVisibilitySourceChanged;
                  count.EditModeChanged -= this.PlayButton_OnVisibilitySourceChanged;
                  count.EditModeChanged -= this.Thumbnails_OnVisibilitySourceChanged;
                  count.EditModeChanged -= this.SeekSlider_OnVisibilitySourceChanged;
                  count.Pause();
                  count.PlayEndedCommand = null;
                  count.IsFocusRequested = false;
                  // Stays true until the old card is finished further below, after EndEditAsync.
                  count.KeepCurrentSeconds = true;
                }

                if (nextItem != null)
                {
                  var item = nextItem;
                  // The new card rewinds to InSeconds. KeepCurrentSeconds is held true while
                  // SelectedCard is assigned and reset in finally even if the setter throws; a
                  // setter exception is reported but does not stop the handover.
                  item.CurrentSeconds = item.InSeconds;
                  item.KeepCurrentSeconds = true;
                  try
                  {
                    this.SelectedCard = nextItem;
                  }
                  catch (Exception ex)
                  {
                    this._exceptionHandlingService.HandleException(ex);
                  }
                  finally
                  {
                    item.KeepCurrentSeconds = false;
                  }

                  nextItem.PlayEndedCommand = this.PlayEndedCommand;

                  // Each remove-then-add pair avoids stacking a second subscription when the card
                  // was already subscribed once.
                  nextItem.IsPlayingChanged -= this.HandleAutoHideControlEvent;
                  nextItem.IsPlayingChanged += this.HandleAutoHideControlEvent;

                  nextItem.DrawnChanged -= this.loading_DrawnChanged;
                  nextItem.DrawnChanged += this.loading_DrawnChanged;

                  nextItem.NarrationFileChanged -= this.PlayButton_OnVisibilitySourceChanged;
                  nextItem.NarrationFileChanged += this.PlayButton_OnVisibilitySourceChanged;

                  nextItem.EditModeChanged -= this.PlayButton_OnVisibilitySourceChanged;
                  nextItem.EditModeChanged += this.PlayButton_OnVisibilitySourceChanged;

                  nextItem.EditModeChanged -= this.Thumbnails_OnVisibilitySourceChanged;
                  nextItem.EditModeChanged += this.Thumbnails_OnVisibilitySourceChanged;

                  nextItem.EditModeChanged -= this.SeekSlider_OnVisibilitySourceChanged;
                  nextItem.EditModeChanged += this.SeekSlider_OnVisibilitySourceChanged;

                  nextItem.NarrationFileChanged -= this.SeekSlider_OnVisibilitySourceChanged;
                  nextItem.NarrationFileChanged += this.SeekSlider_OnVisibilitySourceChanged;

                  // Raised explicitly because both values depend on which card is now current.
                  this.OnPropertyChanged("IsVisiblePlayButton");
                  this.OnPropertyChanged("IsVisibleSeekSlider");

                  if (revivePlayingCard)
                  {
                    nextItem.Slideshow();
                  }

                  nextItem.Activate();
                  // Toolbar selections are read from SelectedCard, not nextItem. Background is
                  // synced only for cards implementing IBackgroundHolder.
                  this.SelectVerticalAlignment(this.SelectedCard.TitleGadget.VerticalAlignment);
                  this.SelectHorizontalAlignment(this.SelectedCard.TitleGadget.TextAlignment);
                  this.SelectFontSize(this.SelectedCard.TitleGadget.FontSize);
                  this.SelectForeground(this.SelectedCard.TitleGadget.Forecolor);
                  this.SelectDurationSeconds(this.SelectedCard.DurationSeconds);
                  if (this.SelectedCard is IBackgroundHolder)
                  {
                    this.SelectBackground(this.SelectedCard.Backcolor);
                  }
                }

                if (count != null)
                {
                  // The old card's editing ends only after the new card is fully set up. Then it
                  // is deactivated, its annotation shown again and its time released.
                  await this.EndEditAsync(count, cancel.Token);

                  count.Deactivate();
                  count.IsVisibleAnnotation = true;
                  count.KeepCurrentSeconds = false;
                }

                // No card at either position, so the selection is cleared.
                if (nextItem == null && count == null)
                {
                  this.SelectedCard = null;
                }

                // Runs on every path that passed the IsEnabled check.
                this.UpdateCollectionProperties();
                count = null;
                nextItem = null;
              }
            }
          }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
          if (this._exceptionHandlingService.HandleException(ex))
          {
            this.GoBack();
          }
        }
      }
    }

    /// <summary>
    /// 音声記録を終了。
    /// </summary>
    /// <returns></returns>
    private async Task StopAudioAsync()
    {
      // Once recording has ended, a card playing in a slideshow advances to the next position with
      // animation suspended. At the last card, or if the move is refused, it pauses and the
      // controls are shown. Example: Count 5 and CurrentPosition 4 give 5, and 5 <= 5, so playback
      // pauses.
      if (this.AudioRecorder.State.IsEnded)
      {
        if (this.SelectedCard != null && this.CardSeriesView != null && this.SelectedCard.IsPlaying && this.SelectedCard.InSlideshow)
        {
          this.IsAnimationSuspended = true;
          try
          {
            var count = this.CardSeriesView.CurrentPosition + 1;
            if (this.CardSeriesView.Count <= count)
            {
              this.SelectedCard.Pause();
              this.IsVisibleControl.Value = true;
            }
            else if (!this.CardSeriesView.MoveCurrentToPosition(count))
            {
              this.SelectedCard?.Pause();
              this.IsVisibleControl.Value = true;
            }
          }
          finally
          {
            // Reset in finally so animation resumes even if the move throws.
            this.IsAnimationSuspended = false;
          }
        }
        else if (this.SelectedCard != null)
        {
          // Outside a slideshow the card just pauses and the controls reappear; the return below
          // skips stopping the recorder.
          this.SelectedCard.Pause();
          this.IsVisibleControl.Value = true;
        }

        return;
      }
      else
      {
        // While recording has not ended, the card is paused first; the recorder is stopped only if
        // it has started.
        this.SelectedCard?.Pause();
      }

      if (this.AudioRecorder.State.IsStarted)
      {
        await this.AudioRecorder.StopAsync();
      }
    }

    /// <summary>
    /// 編集中のカードを、削除する。
    /// </summary>
    private async Task DeleteEditingCardAsync()
    {
      if (this.SelectedCard != null)
      {
        // The deletion runs as DeleteSelectedCardAsync passed to SubmitAsync.
        await this.SubmitAsync(this.DeleteSelectedCardAsync);
      }
    }

    /// <summary>
    /// 編集中カードの複製。
    /// </summary>
    private async Task CopyEditingCardAsync()
    {
      if (this.SelectedCard != null)
      {
        // Delegates to the overload taking a card; it is a no-op when nothing is selected.
        await this.CopyEditingCardAsync(this.SelectedCard);
      }
    }

    /// <summary>
    /// 指定したカードの後ろに、作業中のカードを挿入して次へ移動する。
    /// </summary>
    private async Task AddCardAfterTheSelectedCardAsync()
    {
      if (this.SelectedCard != null)
      {
        using (var cancel = this.TryGetDialogCancellationToken())
        {
          if (cancel != null)
          {
            // Pending changes are saved before the copy is made. Both steps are skipped when the
            // dialog supplies no cancellation token.
            await this.SaveChangedAsync(this.SelectedCard, cancellationToken: cancel.Token);
            await this.CopyCardAsync(this.SelectedCard);
          }
        }
      }
    }

    /// <summary>
    /// 指定したカードの後の扉文字に、作業中のカードを挿入して次へ移動する。
    /// </summary>
    /// <param name="template"></param>
    /// <returns></returns>
    private async Task AddCardOverGroupAsync(CardViewModel template)
    {
      if (template != null && this.CardSeriesView != null)
      {
        // Same placement as CopyCardAsync, but true is passed to the session's copy and nothing is
        // returned; a card found in no group adds nothing.
        var groupLocation = CollectionViewHelper.GroupLocationFromItem(this.CardSeriesView, template);
        if (groupLocation != null)
        {
          //元になるカードのコピー。
          var item = await this._noteSessionViewModel.CopyCardAsync(template, true);
          if (!template.IsFolded)
          {
            // Desktop position is adjusted relative to the source only when the source is not
            // folded.
            CardFrameAutoLayout.SetDesktopPositionOnRight(template, item);
            CardFrameAutoLayout.AvoidDesktopPosition(template, item);
          }
          var group = (ICollectionViewGroup)this.CardSeriesView.CollectionGroups[groupLocation.GroupIndex];
          // An index past the end appends. In a group of 3 with the source at index 2, 3 >= 3
          // appends; with the source at 0, the copy is inserted at 1.
          if (groupLocation.GroupItemIndex + 1 >= group.GroupItems.Count)
          {
            group.GroupItems.Add(item);
          }
          else
          {
            group.GroupItems.Insert(groupLocation.GroupItemIndex + 1, item);
          }
          // Making the copy current moves navigation onto it.
          this.CardSeriesView.MoveCurrentTo(item);
        }
      }
    }

    /// <summary>
    /// 指定したカードの後ろに作業中のカードを追加する。
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    private async Task<CardViewModel> CopyCardAsync(CardViewModel card)
    {
      // Returns null when the card or view is missing or the card lies in no group.
      if (card != null && this.CardSeriesView != null)
      {
        var groupLocation = CollectionViewHelper.GroupLocationFromItem(this.CardSeriesView, card);
        if (groupLocation != null)
        {
          //元になるカードのコピー。
          var item = await this._noteSessionViewModel.CopyCardAsync(card);
          if (!card.IsFolded)
          {
            CardFrameAutoLayout.SetDesktopPositionOnRight(card, item);
            CardFrameAutoLayout.AvoidDesktopPosition(card, item);
          }
          var group = (ICollectionViewGroup)this.CardSeriesView.CollectionGroups[groupLocation.GroupIndex];
          // Same append-or-insert rule as in AddCardOverGroupAsync, so the copy always directly
          // follows its source.
          if (groupLocation.GroupItemIndex + 1 >= group.GroupItems.Count)
          {
            group.GroupItems.Add(item);
          }
          else
          {
            group.GroupItems.Insert(groupLocation.GroupItemIndex + 1, item);
          }
          this.CardSeriesView.MoveCurrentTo(item);
          return item;
        }
      }
      return null;
    }
  }
}
