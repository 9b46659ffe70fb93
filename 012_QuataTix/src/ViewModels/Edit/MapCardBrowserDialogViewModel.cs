/*
 * Drives a dialog that shows a map card, lets the user copy the map, and lets the user either
 * commit or cancel the current map layout. ShowDialogAsync stores the note session, the card and a
 * snapshot delegate for the lifetime of one showing, and OnReleaseDialogAsync clears them again.
 * The three commands run the private handlers, and every handler receives the map view from the
 * UI. Submitting writes the view's state back through the note session before the card refreshes.
 * Cancelling asks for confirmation only when the layout has moved away from the card's initial
 * layout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Cards.Contents;
using System.Collections.Generic;
using DravoNia.Foundation;
using System.Windows.Input;
using QuataTix.Services;
using QuataTix.ViewModels.Cards;
using QuataTix.Views;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// マップカードの閲覧を行うための <see cref="IDialogSource"/> の実装クラスです。
    /// </summary>
    public sealed class MapCardBrowserDialogViewModel : DialogSource, IMapCardBrowserDialogViewModel
    {
        private readonly IMessageDialogService _messageDialogService;
        private bool _isActive;
        /// <summary>
        /// Set only while a dialog is showing, and null after release; FinishAsync relies on it
        /// being set whenever the card is set.
        /// </summary>
        private NoteSessionViewModel _noteSessionViewModel;
        private MapCardViewModel _mapCardViewModel;
        /// <summary>
        /// The snapshot delegate supplied by the caller of ShowDialogAsync; SnapAsync invokes it
        /// with the map view and the dialog's cancellation token.
        /// </summary>
        private Func<IMapView, CancellationToken, Task> _snapFunc;
        
        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public MapCardBrowserDialogViewModel(
            ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService,
            ProcessState editState)
        {
            _messageDialogService = messageDialogService;

            // All three commands are built on the same editState instance passed into the
            // constructor.
            this.SubmitCommand = safeCommandFactory.FromAsyncHandler<MapViewCommandParameter>(editState, this.FinishAsync);
            this.CopyCommand = safeCommandFactory.FromAsyncHandler<MapViewCommandParameter>(editState, this.SnapAsync);
            this.CancelCommand = safeCommandFactory.FromAsyncHandler<object>(editState, this.CancelAsync);
        }

        /// <summary>
        /// The parameter is typed object, so a non-map argument or a null argument skips the
        /// confirmation and cancels straight away.
        /// </summary>
        private async Task CancelAsync(object args)
        {
            if (_mapCardViewModel != null)
            {
                var mapView = args as IMapView;
                if (mapView != null && mapView.IsInitialized)
                {
                    // A prompt is needed only when the card is set, the view is initialized and
                    // its current layout differs (by !=) from the card's initial layout; an
                    // unchanged layout cancels silently.
                    if (mapView.GetCurrentLayout() != _mapCardViewModel.InitialLayout)
                    {
                        // 確認が入る変更がされていた場合：確認メッセージを表示して、OKならキャンセル。
                        var commands = new List<ResourceDialogCommand>()
                        {
                            new ResourceDialogCommand()
                            {
                                // The command ids are booleans, so the dialog result can be cast
                                // back to bool: false is the Cancel-type button and true is OK.
                                Id = false,
                                Label = new ResourceStringResolver("Code_Cancel"),
                                CommandType = DialogCommandType.Cancel,
                            },
                            new ResourceDialogCommand()
                            {
                                Id = true,
                                Label = new ResourceStringResolver("Code_Ok"),
                            },
                        };
                        var commandId = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmEditCancel"), commands);
                        // A null result, such as a dismissal without pressing a button, is treated
                        // the same as pressing Cancel, and the dialog stays open.
                        if (commandId == null || (bool)commandId == false)
                        {
                            // 確認にNo
                            return;
                        }
                    }
                }
            }

            this.Cancel();
        }

        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> を表示します。
        /// </summary>
        /// <returns>
        /// この非同期操作のオブジェクト。
        /// 表示上の結果としてユーザーが確定操作を行った場合は true
        /// 取消操作を行った場合は false が結果となります。
        /// </returns>
        public Task<bool> ShowDialogAsync(NoteSessionViewModel noteSessionViewModel, MapCardViewModel mapCardViewModel, Func<IMapView, CancellationToken, Task> snapFunc)
        {
            // The initializer passed to the base ShowDialogAsync stores this showing's state; the
            // returned task yields true when the dialog was confirmed and false when it was
            // cancelled.
            return this.ShowDialogAsync(() =>
            {
                _noteSessionViewModel = noteSessionViewModel;
                _mapCardViewModel = mapCardViewModel;
                _snapFunc = snapFunc;

                // InitialLayout is computed from _mapCardViewModel, so bindings must be told it
                // changed once the card is assigned.
                this.OnPropertyChanged(nameof(this.InitialLayout));
                this.IsActive = true;
            });
        }

        /// <summary>
        /// Clears the per-showing references so nothing from one showing leaks into the next; after
        /// this InitialLayout returns null and CardId would throw.
        /// </summary>
        protected override Task OnReleaseDialogAsync()
        {
            this.IsActive = false;
            _mapCardViewModel = null;
            _noteSessionViewModel = null;
            _snapFunc = null;

            return Task.FromResult(0);
        }

        /// <summary>
        /// Copies the map through the caller's delegate; IsSucceeded stays false if there is no
        /// cancellation source, if the view is uninitialized, or if the delegate throws.
        /// </summary>
        private async Task SnapAsync(MapViewCommandParameter parameter)
        {
            using (var cancellationSource = this.TryGetDialogCancellationToken())
            {
                // A null source means no dialog token is available, so no snapshot is taken.
                if (cancellationSource != null)
                {
                    var mapView = parameter.MapView;
                    if (mapView.IsInitialized)
                    {
                        await _snapFunc(mapView, cancellationSource.Token);
                        // This is set only after the awaited snapshot completes, so the UI sees
                        // success only for a finished copy.
                        parameter.IsSucceeded = true;
                    }
                }
            }
        }
      
        /// <summary>
        /// 地図の表示内容を更新後に <see cref="MapCardBrowserDialogViewModel"/> を確定します。
        /// </summary>
        /// <param name="parameter">対象のマップコントロールのインスタンスを含むパラメーター。</param>
        /// <returns>
        /// この非同期操作のためのオブジェクト。
        /// </returns>
        private async Task FinishAsync(MapViewCommandParameter parameter)
        {
            // Without a card there is nothing to write back to, so the dialog is cancelled instead
            // of submitted.
            if (_mapCardViewModel == null)
            {
                this.Cancel();
                return;
            }

            var mapView = parameter.MapView;
            // An uninitialized view has no layout worth saving, so the dialog is cancelled as
            // well.
            if (!mapView.IsInitialized)
            {
                this.Cancel();
                return;
            }

            await this.SubmitAsync(async (cancellationToken) =>
            {
                // The map content is updated first and the card is refreshed afterwards, so the
                // refreshed card reflects the saved view; if the update throws, neither the
                // refresh nor the success flag happens.
                await _noteSessionViewModel.UpdateMapContentAsync(mapView, _mapCardViewModel, cancellationToken);
                _mapCardViewModel.Refresh();
                parameter.IsSucceeded = true;
            });
        }

        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> の値を確定するためのコマンドと振る舞いを取得します。
        /// パラメーターとしてActivatable用のIMapViewインスタンスが渡されます。
        /// </summary>
        public IAsyncCommand<MapViewCommandParameter> SubmitCommand { get; }

        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> を取消すためのコマンドと振る舞いを取得します。
        /// パラメーターにはActivatable用のIMapViewインスタンスが渡されます。
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> の初期レイアウトを取得します。
        /// </summary>
        public MapLayout InitialLayout
            => _mapCardViewModel?.InitialLayout;

        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> の対象となっているカードのIDを取得します。
        /// </summary>
        public Guid CardId
            => _mapCardViewModel.Id;

        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> がアクティブな状態かどうかを取得します。
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            // SetProperty raises change notification; the value is true from the showing
            // initializer until release.
            private set { this.SetProperty(ref _isActive, value); }
        }

        /// <summary>
        /// <see cref="MapCardBrowserDialogViewModel"/> の地図をコピーするためのコマンドと振る舞いを取得します。
        /// パラメーターとしてActivatable用のIMapViewインスタンスが渡されます。
        /// </summary>
        public IAsyncCommand<MapViewCommandParameter> CopyCommand { get; }
    }

    /// <summary>
    /// <see cref="MapCardBrowserDialogViewModel"/> のコマンドに渡されるパラメーター
    /// </summary>
    public class MapViewCommandParameter
    {
        /// <summary>
        /// Carries the map view to the command and returns IsSucceeded to the caller, which starts
        /// out false until a handler sets it.
        /// </summary>
        public MapViewCommandParameter(IMapView mapView)
        {
            this.MapView = mapView;
        }

        /// <summary>
        /// 処理に成功したかどうかを取得または設定します。
        /// </summary>
        public bool IsSucceeded { get; set; }

        /// <summary>
        /// 対象のマップコントロールのインスタンスを取得します。
        /// </summary>
        public IMapView MapView { get; }
    }
}
