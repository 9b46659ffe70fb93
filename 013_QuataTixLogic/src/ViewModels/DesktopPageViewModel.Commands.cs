/*
 * Covers three jobs for the desktop page: building print and handout pages, tearing down state
 * when the page is navigated away from, and closing or saving the open note when asked to by note
 * id, course id or unconditionally. Both print builders compute an image size, capture the desktop
 * at that size through CaptureDesktopAsync, and hand the image to PrintElementFactory. Navigation
 * away either only saves, on suspension, or saves, closes the note and releases subscriptions,
 * then saves drawing settings in both cases. The close helpers check IsOpened and raise Closed
 * only after CloseNoteAsync has finished.
 */
using DravoNia.UI;
using QuataTix.Logic.Estimations;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Events.Commandbars;
using QuataTix.Logic.Events.Drawing;
using QuataTix.Logic.Events.Notes;
using QuataTix.Logic.Events.Session;
using QuataTix.Logic.Finalizing;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.BackgroundTasks;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Notes;
using QuataTix.Logic.Models.PenManagement;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Extending;
using QuataTix.Logic.Services.Printing;
using QuataTix.Logic.Shell;
using QuataTix.Logic.ViewModels.Course;
using QuataTix.Logic.ViewModels.Desktop;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.Edit.Parts;
using QuataTix.Logic.ViewModels.Menu;
using QuataTix.Logic.ViewModels.Menu.Buttons;
using QuataTix.Logic.ViewModels.Menu.Buttons.Events;
using QuataTix.Logic.ViewModels.Menu.Parts;
using QuataTix.Logic.ViewModels.Menu.Tools;
using QuataTix.Logic.ViewModels.Menu.Tools.Colors;
using QuataTix.Logic.ViewModels.Menu.Tools.Colors.Events;
using QuataTix.Logic.ViewModels.Menu.Tools.Pens;
using QuataTix.Logic.ViewModels.Menu.Tools.Pens.Events;
using QuataTix.Logic.ViewModels.Menu.Tools.Properties;
using QuataTix.Logic.ViewModels.PenManagement;
using QuataTix.Logic.ViewModels.PenManagement.ColorPicker;
using QuataTix.Logic.ViewModels.PenManagement.PenPartsSelect;
using QuataTix.Logic.ViewModels.Presentation;
using QuataTix.Logic.ViewModels.Presentation.Bookmark;
using QuataTix.Logic.ViewModels.Presentation.NotebookTransition;
using QuataTix.Logic.ViewModels.Presentation.Slides.Events;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Logic.ViewModels.SelectNote.AttachNotesDialog;
using QuataTix.Logic.ViewModels.Synchronization;
using QuataTix.Logic.ViewModels.Tasks;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Globalization;
using Windows.Graphics.Display;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.Devices.Input;
using QuataTix.Logic.ViewModels.Desktop.Tray;
using Windows.UI.Xaml.Input;
using QuataTix.Logic.Foundation.Events;
using QuataTix.Logic.UI;
using QuataTix.Logic.Dialog;
using Faye.Client;
using QuataTix.Logic.Models.Request;
using QuataTix.Logic.Models.Request.Components;
using QuataTix.Logic.Models.Talk;
using DravoNia.Logging;
using QuataTix.Logic.Models.Request.Tools;
using QuataTix.Logic.ViewModels.Subscription;
using QuataTix.Logic.ViewModels.Subscription.Purchase;
using DravoNiaPdf;
using QuataTix.Logic.Pdf;
using QuataTix.Logic.Shell.Jaldavel;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Utility;
using Windows.Devices.Geolocation;
using Microsoft.Practices.Prism.StoreApps;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using System.Runtime.CompilerServices;
using DravoNia.UI.Desktop;
using QuataTix.Logic.ViewModels.Forums;
using QuataTix.Logic.Services.Print;
using Windows.Foundation.Metadata;
using QuataTix.Logic.Services.Notes;
using QuataTix.Logic.ViewModels.Notes;
using QuataTix.Logic.ViewModels.IMEAssist;
using DravoNia.AppSecure;
using Windows.UI.Popups;
using DravoNia;
using DravoNia.Foundation;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel : Microsoft.Practices.Prism.Mvvm.ViewModel, IDesktopPageViewModel, SelectNote.ICurrentNoteProxy, Services.Print.IPrintCallback
    {
        #region Upload

        private async Task UploadMaterialToDefaultAsync(CardsUploadingArgs args)
        {
            await Task.Yield();
        }
        #endregion

        #region Destination

        private async Task UploadMaterialWithDestinationSelectionAsync(CardsUploadingArgs args)
        {
            await Task.Yield();
        }
        #endregion

        private async Task UploadMaterialAsync(CardsUploadingArgs args)
        {
            await Task.Yield();
        }
        #region Submission

        private async Task ShowSubmissionTimelineDialogAsync()
        {
            await Task.Yield();
        }

        private async Task ShowShareTimelineDialogAsync()
        {
            await Task.Yield();
        }

        private async Task ShowSubmissionDialogAsync(string key)
        {
            await Task.Yield();
        }

        private async Task ShowSelectSubmissionDialogAsync(CardsUploadingArgs args)
        {
            await Task.Yield();
        }


        private async Task ShowMaterialBoxDialogAsync()
        {
            await Task.Yield();
        }

        #endregion

        #region Material

        /// <summary>
        /// ファイルピッカーの表示。
        /// </summary>
        private async Task PickFileAsync()
        {
            await Task.Yield();
        }
        #endregion

        #region Drawn Card

        private async Task AddDrawnCardAsync()
        {
            await Task.Yield();
        }

        private async Task AddTitleCardAsync(TextCardTemplate textCardTemplate)
        {
            await Task.Yield();
        }

        private async Task AddWebPageCardAsync()
        {
            await Task.Yield();
        }

        private async Task AddMapCardAsync()
        {
            await Task.Yield();
        }
        #endregion

        #region Printing

        private async Task<UIElement> CreatePrintPageAsync(PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            // The render size is taken from the page description, so the captured image is sized
            // for the printable page rather than for the screen.
            var imageRenderSize = PrintSpecification.GetImageRenderSize(desc);
            // The cancellation token and layout flag are passed straight through; the capture is
            // the only awaited step, so cancellation can only be observed here.
            var image = await this.CaptureDesktopAsync(imageRenderSize, isContentLayoutAdjusting, cancellationToken);
            var printContent = PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, image);
            return printContent;
        }

        private async Task<UIElement> CreateHandOutPageAsync(PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            // Unlike CreatePrintPageAsync, the size starts from the large thumbnail area and is
            // fitted against the imageable rectangle, so handout images are sized like thumbnails
            // rather than like full pages.
            var area = ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Large);
            var imageRenderSize = Math2D.FitWithinArea(area, new Size(desc.ImageableRect.Width, desc.ImageableRect.Height));
            var image = await this.CaptureDesktopAsync(imageRenderSize, isContentLayoutAdjusting, cancellationToken);
            // The same factory builds full pages and handouts; only the size of the captured image
            // differs between them.
            var printContent = PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, image);
            return printContent;
        }
        #endregion

        #region Desktop Capture

        private async Task CaptureAsync()
        {
            await Task.Yield();

        }
        #endregion

        #region Navigation

        protected override async void OnNavigatedFrom(Dictionary<string, object> viewModelState, bool suspending)
        {
            // Screen sharing is switched off first, before any await, on both the suspending and
            // the leaving path.
            this._isScreenSharing.Value = false;

            // サスペンド（アプリケーションの中断）の場合は、ローカルノートの保存のみ行います。
            // cf.サスペンド時にノートを閉じると、公開停止処理が走ってしまいます。
            if (suspending)
            {
                try
                {
                    // Exceptions are logged and swallowed so that suspension still reaches
                    // SaveDrawingSettings and the base call below.
                    await this.SaveDirtyAsync(true);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            else
            {
                // Set before the first await, so it is already true while the save and close below
                // are running.
                this.IsDeparted = true;
                try
                {
                    // ノートに対してどこかの段階で DirtyState は更新されている
                    await this.SaveDirtyAsync(true);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    // SAVE に失敗してもノートを閉じる
                }
                // Closing waits for the save attempt to finish, so any dirty state is written
                // before the note is closed.
                await this.CloseNoteAsync();

                // Any select-note dialog is aborted only after the note itself has been closed.
                await this._selectNoteDialogViewModel.AbortDialogAsync();

                // Each subscription token is disposed through ?. and then set to null, so a later
                // pass finds null and does not dispose the same token again.
                this._genericSignOutTaskEventSubscriptionToken?.Dispose();
                this._genericSignOutTaskEventSubscriptionToken = null;

                this._resetTaskEventSubscriptionToken?.Dispose();
                this._resetTaskEventSubscriptionToken = null;

                this._serverSettingChangedEventSubscriptionToken?.Dispose();
                this._serverSettingChangedEventSubscriptionToken = null;

                // The print callback period is released in the same dispose-then-null way as the
                // subscription tokens.
                this._printCallbackPeriod?.Dispose();
                this._printCallbackPeriod = null;

                // The helper view models and services are unsubscribed or deactivated here so they
                // stop receiving events once the page has gone.
                this._notificationAcceralator.Deactivate();
                this._printProgressViewViewModel.Unsubscribe();
                this._serverCapabilitiesViewModel.Unsubscribe();
                // The course panel's session is reset before the field is cleared, so the panel is
                // not left holding the old session.
                this._courseManagementToolPanelViewModel.ResetUserSession();
                this._userSession = null;
                // Removing this handler stops note version conflict notifications from reaching
                // this view model after it has left the page.
                this._backgroundTaskMonitorService.NoteVersionConflictNotified -= _backgroundTaskMonitorService_NoteVersionConflictNotified;
                this._backgroundTaskMonitorViewModel.Unsubscribe();
                this._trajectoryPointerViewViewModel.Unsubscribe();
            }

            // Reached on both paths, after all awaits, with the base call kept last.
            this.SaveDrawingSettings();
            base.OnNavigatedFrom(viewModelState, suspending);
        }
        #endregion

        #region Event

        /// <summary>
        /// Both the cleared event and the open-note request lead back to the menu.
        /// </summary>
        private void DesktopPageViewModel_Cleared()
        {
            this.GoToMenu();
        }

        private void DesktopPageViewModel_OpenNoteRequested()
        {
            this.GoToMenu();
        }
        #endregion

        #region On Note Closed

        /// <summary>
        /// Does nothing unless a note is open and its LocalNoteId equals noteId; for example, with
        /// note A open and noteId B, it returns without closing anything.
        /// </summary>
        public async Task CloseIfOpenedAsync(Guid noteId)
        {
            // 画面上に開かれているものにだけ実行
            if (this.IsOpened)
            {
                // 対象のノートは編集対象とは異なる
                if (this.NoteSessionViewModel.Header.LocalNoteId != noteId)
                {
                    return;
                }
                await this.CloseNoteAsync();
                // Closed is raised only after CloseNoteAsync completes, and the ?. skips it when
                // there are no subscribers.
                this.Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same flow as the note-id overload, but the match is on the header's LocalCourseId, so
        /// any note belonging to that course is closed.
        /// </summary>
        public async Task CloseIfCourseOpenedAsync(Guid courseId)
        {
            // 画面上に開かれているものにだけ実行
            if (this.IsOpened)
            {

                if (this.NoteSessionViewModel.Header.LocalCourseId != courseId)
                {
                    return;
                }
                await this.CloseNoteAsync();
                this.Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Closes whichever note is open, with no id check; it is a no-op when nothing is open.
        /// </summary>
        public async Task CloseIfOpenedAsync()
        {
            // 画面上に開かれているものにだけ実行
            if (this.IsOpened)
            {

                await this.CloseNoteAsync();
                this.Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Saves rather than closes and raises no Closed event; with an empty noteIds, or one that
        /// does not contain the open note, nothing happens.
        /// </summary>
        public async Task SaveIfOpenedAsync(IEnumerable<Guid> noteIds)
        {
            if (this.IsOpened)
            {
                if (noteIds.Contains(this.NoteSessionViewModel.Header.LocalNoteId))
                {
                    // It passes false here, where the navigation path passes true to the same
                    // save.
                    await this.SaveDirtyAsync(false);
                }
            }
        }
        #endregion
    }
}
