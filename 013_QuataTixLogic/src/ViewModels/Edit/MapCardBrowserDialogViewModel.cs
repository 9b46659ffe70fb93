/*
 * Drives a modal dialog for editing a map card. ShowDialogAsync stores the note session, the card
 * and a snapshot delegate and marks the dialog active, and OnReleaseDialogAsync clears them again.
 * Three commands run the handlers: submit passes the map view and card to the session's
 * UpdateMapContentAsync and then refreshes the card, copy hands the view to the snapshot delegate,
 * and cancel closes the dialog, asking for confirmation first when the layout has changed.
 * Handlers check the card for null because the fields are empty outside a showing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.Views;

#endregion

namespace QuataTix.Logic.ViewModels.Edit
{
    public sealed class MapCardBrowserDialogViewModel : DialogSource, IMapCardBrowserDialogViewModel
    {
        #region Services

        /// <summary>
        /// Used only by CancelAsync to ask whether unsaved layout changes may be dropped.
        /// </summary>
        private readonly IMessageDialogService _messageDialogService;

        #endregion

        #region Fields

        private bool _isActive;

        private NoteSessionViewModel _noteSessionViewModel;
        private MapCardViewModel _mapCardViewModel;
        /// <summary>
        /// Supplied on each showing and called by SnapAsync with the dialog's cancellation token.
        /// </summary>
        private Func<IMapView, CancellationToken, Task> _snapFunc;

        #endregion

        #region Constructors

        /// <summary>
        /// All three commands are built from the same editState, so their handlers run under that
        /// shared process state.
        /// </summary>
        public MapCardBrowserDialogViewModel(ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, ProcessState editState)
        {
            _messageDialogService = messageDialogService;

            this.SubmitCommand = safeCommandFactory
                .FromAsyncHandler<MapViewCommandParameter>(
                    editState,
                    async parameter => await this.FinishAsync(parameter)
                );

            this.CopyCommand = safeCommandFactory
                .FromAsyncHandler<MapViewCommandParameter>(
                    editState,
                    async parameter => await this.SnapAsync(parameter)
                );

            this.CancelCommand = safeCommandFactory
                .FromAsyncHandler<object>(
                    editState,
                    this.CancelAsync
                );
        }

        #endregion

        /// <summary>
        /// The argument is only cast with as, so anything that is not an IMapView skips the
        /// confirmation and closes the dialog directly.
        /// </summary>
        private async Task CancelAsync(object args)
        {
            if (this._mapCardViewModel != null)
            {
                var mapView = args as IMapView;

                // Confirmation is needed only when the view is initialized and its current layout
                // is not equal, by !=, to the card's initial layout.
                if (mapView != null && mapView.IsInitialized && mapView.GetCurrentLayout() != this._mapCardViewModel.InitialLayout)
                {
                    var dialogResult = await this._messageDialogService.ShowResourceAsync(
                        new ResourceStringResolver("Code_ConfirmEditCancel"),
                        (new List<ResourceDialogCommand>()
                        {
                            new ResourceDialogCommand()
                            {
                                // The ids are booleans because the result is cast to bool below,
                                // so choosing this button or getting a null result leaves the
                                // dialog open.
                                Id = false,
                                Label = new ResourceStringResolver("Code_Cancel"),
                                CommandType = DialogCommandType.Cancel,
                            },
                            new ResourceDialogCommand()
                            {
                                Id = true,
                                Label = new ResourceStringResolver("Code_Ok"),
                            },
                        }).Cast<IDialogCommand>());

                    if (dialogResult != null && (bool)dialogResult)
                    {
                        this.Cancel();
                    }
                }
                else
                {
                    this.Cancel();
                }
            }
            else
            {
                this.Cancel();
            }
        }

        #region Properties

        public IAsyncCommand<MapViewCommandParameter> SubmitCommand { get; }
        public ICommand CancelCommand { get; }

        #endregion

        #region IMapCardBrowserDialogViewModel

        /// <summary>
        /// The null-conditional lets bindings read this while no card is set, giving null.
        /// </summary>
        public MapLayout InitialLayout => this._mapCardViewModel?.InitialLayout;

        /// <summary>
        /// Unlike InitialLayout this has no null check, so reading it after release throws.
        /// </summary>
        public Guid CardId => this._mapCardViewModel.Id;

        public bool IsActive
        {
            get { return _isActive; }

            private set { this.SetProperty(ref _isActive, value); }
        }

        public IAsyncCommand<MapViewCommandParameter> CopyCommand { get; }

        public Task<bool> ShowDialogAsync(NoteSessionViewModel noteSessionViewModel, MapCardViewModel mapCardViewModel, Func<IMapView, CancellationToken, Task> snapFunc)
        {
            return base.ShowDialogAsync(() =>
            {
                this._noteSessionViewModel = noteSessionViewModel;
                this._mapCardViewModel = mapCardViewModel;
                this._snapFunc = snapFunc;

                // Raised by hand because the getter reads the card field that was just replaced.
                this.OnPropertyChanged(nameof(this.InitialLayout));

                this.IsActive = true;
            });
        }

        /// <summary>
        /// Resetting every field keeps handlers from acting on the previous card after the dialog
        /// closes.
        /// </summary>
        protected override Task OnReleaseDialogAsync()
        {
            this.IsActive = false;
            this._mapCardViewModel = null;
            this._noteSessionViewModel = null;
            this._snapFunc = null;

            return Task.FromResult(0);
        }

        private async Task SnapAsync(MapViewCommandParameter parameter)
        {
            // With no token provider the snapshot is skipped and IsSucceeded stays false; the
            // using block disposes the provider once the delegate finishes.
            var cancellationTokenProvider = this.TryGetDialogCancellationToken();

            if (cancellationTokenProvider != null)
            {
                using (cancellationTokenProvider)
                {
                    var mapView = parameter.MapView;

                    if (mapView.IsInitialized)
                    {
                        await this._snapFunc(mapView, cancellationTokenProvider.Token);

                        // Set only after the delegate completes without throwing; an uninitialized
                        // view leaves it false.
                        parameter.IsSucceeded = true;
                    }
                }
            }
        }

        private async Task FinishAsync(MapViewCommandParameter parameter)
        {
            if (this._mapCardViewModel != null)
            {
                var mapView = parameter.MapView;

                if (mapView.IsInitialized)
                {
                    // SubmitAsync supplies the cancellation token; IsSucceeded is set only after
                    // the update and refresh both complete.
                    await this.SubmitAsync(async cancellationToken =>
                    {
                        await this._noteSessionViewModel.UpdateMapContentAsync(mapView, this._mapCardViewModel, cancellationToken);

                        this._mapCardViewModel.Refresh();

                        parameter.IsSucceeded = true;
                    });
                }
                else
                {
                    // An uninitialized view cannot be saved, so the dialog is closed without
                    // updating the card.
                    this.Cancel();
                }
            }
            else
            {
                this.Cancel();
            }
        }

        #endregion
    }
}
