/*
 * Holds the edit dialog's commands and bindable properties, the helpers that put new cards next to
 * the selected card, the print callbacks and next/previous navigation over CardSeriesView. The
 * helpers find the selected card's group and position in CardSeriesView and insert cards there.
 * The list overload instead rebuilds groups in the ObservableCollection of CardGroupViewModel
 * behind the view, with connection editing suspended while it does so. OnBeginPrinting creates a
 * renderer host and OnEndPrinting drops it, so the two calls bracket a print session. The get-only
 * commands can only be assigned in a constructor or initializer.
 */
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
        : DialogSource<EditDialogResult>,
        IEditDialogViewModel,
        IZoomInOutDialogSource,
        IContentViewData,
        IKnownScreenRect,
        IPrintCallback
    {
        #region Properties

        #region CopyCommand

        public ICommand CopySelectedCardCommand { get; }

        public ICommand CopyCardSeriesCommand { get; }

        public ICommand CopyEditingCardCommand { get; }

        private void AddToCurrentSeries(IList<CardViewModel> adding)
        {
            // An empty list returns at once; without this check, adding[0] below would throw.
            if (adding.Count <= 0)
                return;
            var current = SelectedCard;
            if (current == null)
                return;

            // loc holds the group index and the index within that group, and is null when the
            // selected card is not found in the view.
            var loc = CollectionViewHelper.GroupLocationFromItem(CardSeriesView, current);
            if (loc == null)
                return;

            // Groups are changed in the source collection, not in the view; if Source holds some
            // other type, the method does nothing.
            var modelCollection = _cardSeries.Source as ObservableCollection<CardGroupViewModel>;
            if (modelCollection == null)
                return;

            var group = modelCollection[loc.GroupIndex];
            // Connection editing on the group stays suspended while cards move; the finally block
            // clears the flag even when an exception is thrown.
            group.IsEditConnectionSuspending = true;
            try
            {
                var card = group[loc.GroupItemIndex];
                // The view's group position must point at the same card in the source collection,
                // or UnexpectedException stops the edit.
                if (card != current)
                    throw new UnexpectedException();

                // Folded branch: the new cards join the current group right after the current
                // card, and no new groups are made.
                if (card.IsFolded)
                {
                    var endpoint = card.GetOwnedConnection();
                    if (endpoint != null)
                    {
                        // The old outgoing connection keeps its kind on the new last link. For
                        // example, current→X as a different group becomes current→adding[0] in the
                        // same group and adding[last]→X as a different group.
                        var option = endpoint.AsDifferentGroup ? ConnectingOption.AsDifferentGroup : ConnectingOption.AsSameGroup;
                        card.TryConnectTo(adding[0], ConnectingOption.AsSameGroup, false);
                        adding[adding.Count - 1].TryConnectTo(endpoint.Destination, option, false);
                    }
                    else
                    {
                        card.TryConnectTo(adding[0], ConnectingOption.AsSameGroup, false);
                    }
                    // Cards go to loc.GroupItemIndex+1+i. With the current card at 2 in a group of
                    // 4: i=0 inserts at 3, then i=1 has index 4 equal to Count and appends, and
                    // i=2 appends.
                    for (int i = 0; i < adding.Count; i++)
                    {
                        var index = loc.GroupItemIndex + 1 + i;
                        if (group.Count <= index)
                        {
                            group.Add(adding[i]);
                        }
                        else
                        {
                            group.Insert(index, adding[i]);
                        }
                    }
                }
                else
                {
                    // Unfolded branch: Skip(1) leaves out the current card, and ToList fixes the
                    // trailing cards before they are removed from the group. The new cards then
                    // form their own group after the current one.
                    var toRemove = card.EnumerateUntilEndOfGroup().Skip(1).ToList();

                    var connection = card.GetOwnedConnection();
                    if (connection != null)
                    {
                        // With an outgoing connection, adding[0] is placed to the right of the
                        // card, moved clear of other positions, and interrupted into that
                        // connection; otherwise it is connected as a different group.
                        CardFrameAutoLayout.SetDesktopPositionOnRight(card, adding[0]);
                        CardFrameAutoLayout.AvoidDesktopPosition(card, adding[0]);
                        adding[0].TryInterruptInto(connection, true);
                    }
                    else
                    {
                        CardFrameAutoLayout.SetDesktopPositionOnRight(card, adding[0]);
                        card.TryConnectTo(adding[0], ConnectingOption.AsDifferentGroup, false);
                    }

                    if (toRemove.Count > 0)
                    {
                        foreach (var removed in toRemove)
                        {
                            group.Remove(removed);
                        }
                        // The detached trailing cards become a new group headed by toRemove[0],
                        // inserted directly after the current group.
                        var folder = new CardGroupViewModel(toRemove[0])
                        {
                            IsEditConnectionSuspending = true
                        };
                        try
                        {
                            if (modelCollection.Count <= (loc.GroupIndex + 1))
                            {
                                modelCollection.Add(folder);
                            }
                            else
                            {
                                modelCollection.Insert(loc.GroupIndex + 1, folder);
                            }
                            foreach (var removed in toRemove.Skip(1))
                            {
                                folder.Add(removed);
                            }
                        }
                        finally
                        {
                            folder.IsEditConnectionSuspending = false;
                        }
                    }

                    // The added group is also inserted at GroupIndex+1, so it goes in front of the
                    // detached group. With groups [G0,G1] and the current card in G0, the order
                    // becomes [G0,F,G1] and then [G0,A,F,G1].
                    var adder = new CardGroupViewModel(adding[0])
                    {
                        IsEditConnectionSuspending = true
                    };
                    try
                    {
                        if (modelCollection.Count <= (loc.GroupIndex + 1))
                        {
                            modelCollection.Add(adder);
                        }
                        else
                        {
                            modelCollection.Insert(loc.GroupIndex + 1, adder);
                        }
                        foreach (var add in adding.Skip(1))
                        {
                            adder.Add(add);
                        }
                    }
                    finally
                    {
                        adder.IsEditConnectionSuspending = false;
                    }
                }
            }
            finally
            {
                group.IsEditConnectionSuspending = false;
            }
        }

        /// <summary>
        /// The single-card overload edits the view's groups directly rather than the source
        /// collection, then makes the new card current.
        /// </summary>
        private void AddToCurrentSeries(CardViewModel card)
        {
            if (card == null)
                return;

            var current = SelectedCard;
            if (current == null)
                return;

            var loc = CollectionViewHelper.GroupLocationFromItem(CardSeriesView, current);
            if (loc == null)
                return;

            // A folded current card gets no desktop repositioning; only unfolded cards are placed
            // to the right and kept clear.
            if (current.IsFolded == false)
            {
                CardFrameAutoLayout.SetDesktopPositionOnRight(current, card);
                CardFrameAutoLayout.AvoidDesktopPosition(current, card);
            }

            var group = (ICollectionViewGroup)CardSeriesView.CollectionGroups[loc.GroupIndex];

            // If the current card is last in its group, the new card is appended; otherwise it is
            // inserted right after it.
            if (loc.GroupItemIndex + 1 >= group.GroupItems.Count)
            {
                group.GroupItems.Add(card);
            }
            else
            {
                group.GroupItems.Insert(loc.GroupItemIndex + 1, card);
            }

            CardSeriesView.MoveCurrentTo(card);
        }

        /// <summary>
        /// Inserts the card before the selected card, at the selected card's index, which pushes
        /// the selected card down by one.
        /// </summary>
        private void InsertToCurrentSeries(CardViewModel card)
        {
            if (card == null)
                return;

            var current = SelectedCard;
            if (current == null)
                return;

            var loc = CollectionViewHelper.GroupLocationFromItem(CardSeriesView, current);
            if (loc == null)
                return;

            if (current.IsFolded == false)
            {
                CardFrameAutoLayout.SetDesktopPositionOnOver(current, card);
                CardFrameAutoLayout.AvoidDesktopPosition(current, card);
            }

            var group = (ICollectionViewGroup)CardSeriesView.CollectionGroups[loc.GroupIndex];
            group.GroupItems.Insert(loc.GroupItemIndex, card);

            // The selected card is made current again after the insert moved its position, so the
            // selection does not shift to the new card.
            CardSeriesView.MoveCurrentTo(current);
        }

        #endregion

        #region AddCommand

        public ICommand CameraCommand { get; }

        public ICommand AddTitleCardCommand { get; }

        public ICommand AddDrawnCardCommand { get; }

        public ICommand AddWebCardCommand { get; }

        public ICommand AddMapCardCommand { get; }

        public ICommand PickFileCommand { get; }

        #endregion

        #region RemoveCommand

        public ICommand RemoveSelectedCardCommand { get; }

        #endregion

        #region SubProperies

        public ProcessState SubDialogState { get; }

        #endregion

        #region IsScreenSharingProperty

        public BooleanViewModel IsScreenSharing => _isScreenSharing;

        #endregion

        #region ToggleScreenSharingCommand

        public ICommand ToggleScreenSharingCommand { get; }

        #endregion

        #region CurrentRoleProperty

        /// <summary>
        /// Read through the signed-in user's personal record on every access; nothing is cached.
        /// </summary>
        public Role CurrentRole => _userSessionService.SignedInUser.PersonalUser.Role;

        #endregion

        #region ServerCapabilitiesProperty

        public IServerCapabilitiesViewModel ServerCapabilities { get; }

        #endregion

        #region ScreenSharingSyncStateProperty

        public ScreenSharingSyncState ScreenSharingSyncState => _screenSharingStatusViewViewModel.SyncState;

        #endregion

        #region ScreenSharingStatusViewViewModelProperty

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel => _screenSharingStatusViewViewModel;

        #endregion

        #region SelectMaterialBoxFolderDialogViewModelProprty

        public ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel => _selectMaterialBoxFolderDialogViewModel;

        #endregion

        #region BackgroundTaskMonitorViewModelProperty

        public IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel => _backgroundTaskMonitorViewModel;

        #endregion

        #region QueryMaterialNameDialogViewModelProperty

        public IQueryTextDialogViewModel QueryMaterialNameDialogViewModel => _queryMaterialNameDialogViewModel;

        #endregion

        #endregion

        #region OnBeginPrinting()

        /// <summary>
        /// Opens a print session; the host lives until OnEndPrinting sets it to null.
        /// </summary>
        public void OnBeginPrinting()
        {
            _printingImgeRendererHost = new DXImageRendererHost();
        }

        #endregion

        #region QueryTargetInformation()

        public PrintTargetInformaion QueryTargetInformation()
        {
            // Count() counts every item in the view across groups; the pair gives the print page
            // total and the current position.
            var total = CardSeriesView.Count();
            var current = CardSeriesView.CurrentPosition;

            return new PrintTargetInformaion(total, current);
        }

        #endregion

        #region OnEndPrinting()

        public void OnEndPrinting()
        {
            _printingImgeRendererHost = null;
        }
        
        #endregion

        #region OnPrintEvent(PrintTaskEventPayload)

        /// <summary>
        /// Only the Previewing state acts: the selected card is paused and IsVisibleControl is set
        /// to true. Other states, or no selection, do nothing.
        /// </summary>
        private void OnPrintEvent(PrintTaskEventPayload payload)
        {
            if (payload.State == PrintTaskState.Previewing)
            {
                var card = SelectedCard;
                if (card != null)
                {
                    card.Pause();
                    IsVisibleControl.Value = true;
                }
            }
        }

        #endregion

        #region PrintCommand

        public ICommand PrintCommand { get; }

        #endregion
        #region ExportProgressDialog

        /// <summary>
        /// SetProperty raises a change notification only when the new dialog differs from the
        /// stored one.
        /// </summary>
        public IWaitingDialogViewModel ExportProgressDialog
        {
            get { return _exportProgressDialog; }
            private set { SetProperty(ref _exportProgressDialog, value); }
        }

        #endregion

        #region SaveAsPdfCommand

        public ICommand SaveAsPdfCommand { get; }

        #endregion

        #region SaveAsMovieCommand

        public ICommand SaveAsMovieCommand { get; }

        #endregion
        #region ContentSizeProperty

        /// <summary>
        /// With no card selected this gives Size.Empty; otherwise it gives the selected card's
        /// content size.
        /// </summary>
        public Windows.Foundation.Size ContentSize
        {
            get
            {
                var selected = SelectedCard;
                if (selected == null)
                    return Windows.Foundation.Size.Empty;
                return selected.ContentSize;
            }
        }

        #endregion
        #region IZoomInOutDialogSource members

        /// <summary>
        /// IsShown and IsVisible are derived from this state, so the setter notifies them too, but
        /// only when the value really changed.
        /// </summary>
        private VisibleState VisibleState
        {
            get { return _visibleState; }
            set
            {
                if (SetProperty(ref _visibleState, value))
                {
                    OnPropertyChanged(nameof(IsShown));
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// Any state other than Hidden counts as visible, while only Shown counts as shown.
        /// </summary>
        public bool IsShown => _visibleState == VisibleState.Shown;
        public bool IsVisible => _visibleState != VisibleState.Hidden;

        #endregion

        #region IKnownScreenRect members

        /// <summary>
        /// Returns Rect.Empty when there is no screen-rect source or no selection; otherwise it
        /// passes the transition scale, the pivot and the inverse of IsEnabled.
        /// </summary>
        public Rect GetScreenRect()
        {
            if (_knownCardScreenRect == null)
                return Rect.Empty;
            var card = SelectedCard;
            if (card == null)
                return Rect.Empty;
            return _knownCardScreenRect.GetScreenRect(card, _transitionScaleX, _transitionScaleY, _transitionPivot, !IsEnabled);
        }

        #endregion

        #region GoBackForPinchOut Command

        public ICommand GoBackForPinchOutCommad { get; }

        #endregion

        #region Selecting next or prev string

        /// <summary>
        /// With Count 5 and position 4, 4+1 &gt;= 5 gives false; a null view also gives false.
        /// </summary>
        public bool CanMoveNext
        {
            get
            {
                if (CardSeriesView == null)
                    return false;
                if (CardSeriesView.CurrentPosition + 1 >= CardSeriesView.Count())
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Uses the same bound as CanMoveNext, so it does nothing at the last item.
        /// </summary>
        private void MoveNext()
        {
            if (CardSeriesView == null)
                return;

            var next = CardSeriesView.CurrentPosition + 1;
            if (next >= CardSeriesView.Count())
                return;

            CardSeriesView.MoveCurrentToPosition(next);
        }

        public ICommand MoveNextCommand { get; }

        /// <summary>
        /// False at position 0 and also at -1, when no item is current.
        /// </summary>
        public bool CanMovePrev
        {
            get
            {
                if (CardSeriesView == null)
                    return false;
                if (CardSeriesView.CurrentPosition - 1 < 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Mirrors CanMovePrev; a position below zero is never passed to MoveCurrentToPosition.
        /// </summary>
        private void MovePrev()
        {
            if (CardSeriesView == null)
                return;

            var prev = CardSeriesView.CurrentPosition - 1;
            if (prev < 0)
                return;

            CardSeriesView.MoveCurrentToPosition(prev);
        }

        public ICommand MovePrevCommand { get; }

        #endregion
    }
}
