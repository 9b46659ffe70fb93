/*
 * Handles the edit dialog's save of the current card, closing by pinch, turning screen sharing on
 * and off, and reacting to a screen lock. Pinch-out stores the gesture's scale and pivot before
 * submitting the edit, so the closing animation can use them. Starting screen sharing pauses the
 * selected card, rewinds it if needed, and shows a cancellable waiting dialog with upload
 * progress. A screen lock cancels popups, stops any recording and aborts the web and map browser
 * dialogs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Converters;
using QuataTix.Events.Print;
using QuataTix.Models.Publishes;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.UI;
using DravoNia.UI.Lite;
using QuataTix.ViewModels;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.CourseManagement;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using QuataTix.Views;
using DravoNiaDX;
using Microsoft.Graphics.Canvas;
using Prism.Events;
using DravoNia.UI.DX;

// ReSharper disable FunctionComplexityOverflow

namespace QuataTix.ViewModels.Edit
{
	/// <summary>
	/// 編集ダイアログのViewModelです。
	/// </summary>
	public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel
	{
		private async Task UpdateNoteSessionAsync()
		{
			// 表示中のセッション更新
			if (this._noteSessionViewModel != null)
			{
				await this._noteSessionViewModel.OnDirtyAsync();
			}
		}

		/// <summary>
		/// Only cards whose content is a drawing are saved, and CancellationToken.None means the
		/// save cannot be cancelled from here.
		/// </summary>
		private async Task SaveSelectedCardAsync()
		{
			// The dirty flag is cleared even when no card ends up being saved.
			this._drawnDitryHandler.ClearDirty(); // キャンバスに描いた絵の保存が始まるため。
			// 現在選択しているカードの変更を保存する
			if (this.SelectedCard?.IsContentDrawing == true)
			{
				await this.SaveChangedAsync(this.SelectedCard, /*forceUpdateTemporaryFile*/false, CancellationToken.None);
			}
		}

		private async Task PinchOutAsync(DXPinchOutCommandArgs arg)
		{
			// 縮小して閉じるアニメーション用の変形を保持する
			this._transitionScaleX = arg.ScaleX;
			this._transitionScaleY = arg.ScaleY;
			this._transitionPivot = arg.Pivot;
			await this.SubmitEditAsync();
		}

		private async Task BeginScreenSharingAsync()
		{
			// Throws before the online check, so nothing changes when there is no monitor.
			if (this._opMonitor == null) throw new InvalidOperationException();
			{
				this._networkStatusMonitor.EnsureOnline(); // オフラインエラーと通知

				// タイトル動画ならば停止
				// OPのBGMやナレーションが再生中ならば停止
				if (this.SelectedCard != null)
				{
					this.SelectedCard.Pause();

					// OPの再生位置を継続させない
					if (this.SelectedCard.CurrentSeconds < this.SelectedCard.InSeconds ||
					    this.SelectedCard.OutSeconds <= this.SelectedCard.CurrentSeconds)
					{
						// With InSeconds 5 and OutSeconds 20, a position of 3 or 25 resets to 5,
						// while 12 is kept.
						this.SelectedCard.CurrentSeconds = this.SelectedCard.InSeconds;
					}
				}

				// 進行状況を表示するダイアログの用意
				using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, true, true))
				{
					// 表示しているビューにより操作を不能とする
					waitingDialog.Message = this._resourceLoader.GetString("Code_StartScreenSharing");
					// The finally block clears this property whether StartSharingAsync completes,
					// is cancelled or throws.
					this.ScreenSharingStartingDialog = waitingDialog;
					try
					{
						// 開始
						await this._opMonitor.StartSharingAsync(waitingDialog.CancellationToken, new Progress<UploadProgressInfo>(info =>
						{
							// Progress<T> posts this callback to the synchronization context
							// captured when it was created.
							waitingDialog.ProgressPercentage = info.TotalProgressPercentage;
						}));
					}
					finally
					{
						this.ScreenSharingStartingDialog = null;

						// コントロールを表示する
						this.IsVisibleControl.Value = true;
					}
				}
			}
		}

		/// <summary>
		/// Toggles sharing: ending is synchronous, while starting is awaited.
		/// </summary>
		private async Task RootScreenSharingAsync()
		{
			if (this.IsScreenSharing.Value)
			{
				EndScreenSharing();
			}
			else
			{
				await this.BeginScreenSharingAsync();
			}
		}

		/// <summary>
		/// As an async void handler, exceptions after the first await are not returned to the
		/// raiser; an unlock event does nothing.
		/// </summary>
		private async void _courseManagementToolPanelViewModel_ScreenLockChanged(object sender, ScreenLockChangedEventArgs e)
		{
			if (e.IsLocked)
			{
				// The processing scope stays open across all the awaits below.
				using (this._processState.BeginProcessing())
				{
					this._systemPopupCancellationTokenContext.Cancel();
					// 録音中なら停止してから終了
					if (this.AudioRecorder.State.IsStarted)
					{
						this.SelectedCard?.Pause();
						await this.AudioRecorder.StopAsync();
					}
					else
					{
						this.SelectedCard?.Pause();
					}

					// The web dialog is aborted first, and the map dialog only after that abort
					// finishes.
					await this._webCardBrowserDialogViewModel.AbortDialogAsync();
					await this._mapCardBrowserDialogViewModel.AbortDialogAsync();
				}
			}
		}
	}
}
