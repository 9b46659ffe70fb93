/*
 * Handles card uploads, distribution and the submission, timeline and history dialogs by turning
 * dialog results into note-session actions. Each handler returns early if the view is not open,
 * shows a dialog, and calls NoteSessionViewModel only when the result is not cancelled, inside a
 * progress-bar scope. Handlers that take CardsUploadingArgs set IsCanceled on every cancel or
 * refusal. They also set it when an exception escapes their try block, then rethrow. Uploads
 * branch on the signed-in user's capabilities: either the user picks a material box folder, or the
 * material goes to the default destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Resources;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.JobSystem;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using QuataTix.Logic.LearningLogv2;
using QuataTix.Logic.MessageConnection;
using QuataTix.Logic.Messages;
using QuataTix.Logic.Messages.Queries;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Revisions.v4;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Dashboard;
using QuataTix.Logic.ViewModels.Desktop;
using QuataTix.Logic.ViewModels.Inbox;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models;
using QuataTix.Logic.Network;
using QuataTix.Logic.ViewModels.Materials;
using QuataTix.Logic.Models.Bookmarks;
using QuataTix.Logic.Network.Http;
using QuataTix.Logic.Messages.Queries.WebApi;
using QuataTix.Logic.Mixins;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Logic.ViewModels.ViewerRecent;
using QuataTix.Logic.ViewModels.ShareScreen;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel
        : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        /// <summary>
        /// A closed view cancels the request before the user or capabilities are read. When folder
        /// selection is not available, only a Teacher role reaches the default upload path.
        /// </summary>
        private async Task UploadMaterialAsync(CardsUploadingArgs args)
        {
            if (!IsOpened)
            {
                args.IsCanceled = true;
                return;
            }

            var signedInUser = _userSessionService.SignedInUser;
            var capabilities = signedInUser.GetCapabilities();
            if (capabilities.IsMaterialBoxUploadDestinationSelectable)
            {
                await UploadMaterialWithDestinationSelectionAsync(args);
            }
            else
            {
                if (signedInUser.PersonalUser.Role != Role.Teacher)
                {
                    // 過去のサーバーは生徒の資料箱アップロードをサポートしていなかったバージョンがあるのでエラーにする
                    throw new NotSupportedServerVersionApiException();
                }
                await UploadMaterialToDefaultAsync(args);
            }
        }

        /// <summary>
        /// The user first picks a material box folder and then confirms a name. Cancelling at
        /// either step sets IsCanceled and stops before anything is uploaded.
        /// </summary>
        private async Task UploadMaterialWithDestinationSelectionAsync(CardsUploadingArgs args)
        {
            try
            {
                // The folder dialog gets an empty list, the name dialog view model and a callback
                // that does nothing. Only the chosen folder in Data is used afterwards.
                var selectMaterialBoxFolderResult =
                    await this._selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(
                        this.NoteSessionViewModel.Session, new List<long>(), this._resourceLoader.GetString("Code_SaveMaterialSubmitText"),
                        this._queryMaterialNameDialogViewModel,
                        (folder, boxFolder) =>
                        {
                        });

                if (selectMaterialBoxFolderResult.IsCancelled)
                {
                    args.IsCanceled = true;
                    return;
                }

                var destFolder = selectMaterialBoxFolderResult.Data;

                // The name dialog view model is shared with UploadMaterialToDefaultAsync. Title is
                // set to null here so a title left over from the default path is not shown.
                var name = this.EstimateMaterialName(args);
                _queryMaterialNameDialogViewModel.Message = _resourceLoader.GetString("Code_QueryMaterialNameMessage");
                _queryMaterialNameDialogViewModel.Title = null;
                var ok = await _queryMaterialNameDialogViewModel.ShowDialogAsync(name);
                if (!ok)
                {
                    // キャンセル
                    args.IsCanceled = true;
                    return;
                }

                // Disposing the scope ends the progress display even if UploadMaterial throws.
                // UploadMaterial is not awaited, so the scope covers only the synchronous part of
                // that call.
                using (this.ShowProgressBarState.BeginProcessing())
                {
                    // Text is read after the dialog returns true, so it holds the name as the user
                    // edited it rather than the estimate.
                    var text = _queryMaterialNameDialogViewModel.Text;
                    // The cast to CardViewModel is deferred by Select. A card of another type
                    // fails only when the sequence is enumerated.
                    this.NoteSessionViewModel.UploadMaterial(text, args.Cards.Select(item => (CardViewModel)item), destFolder);
                }
            }
            catch
            {
                args.IsCanceled = true;
                throw;
            }
        }

        /// <summary>
        /// Works like the folder-selection path but has no folder step. Both Message and Title are
        /// set because the dialog view model is shared with that path.
        /// </summary>
        private async Task UploadMaterialToDefaultAsync(CardsUploadingArgs args)
        {
            try
            {
                var estimatedName = this.EstimateMaterialName(args);
                _queryMaterialNameDialogViewModel.Message = _resourceLoader.GetString("Code_QueryMaterialNameMessage");
                _queryMaterialNameDialogViewModel.Title = _resourceLoader.GetString("Code_QueryMaterialNameTitle");
                var ok = await _queryMaterialNameDialogViewModel.ShowDialogAsync(estimatedName);
                if (!ok)
                {
                    // キャンセル
                    args.IsCanceled = true;
                    return;
                }

                using (this.ShowProgressBarState.BeginProcessing())
                {
                    var text = _queryMaterialNameDialogViewModel.Text;
                    // No folder is passed, so the overload without a destination is used.
                    this.NoteSessionViewModel.UploadMaterial(text, args.Cards.Select(item => (CardViewModel)item));
                }
            }
            catch
            {
                args.IsCanceled = true;
                throw;
            }
        }

        /// <summary>
        /// Annotation drawing settings are saved as soon as the dialog closes, whatever the
        /// outcome. For a teacher, the recent-submitted count is also reset before the cancel
        /// check.
        /// </summary>
        private async Task ShowSubmissionEntryDialogAsync(string key)
        {
            if (!this.IsOpened)
            {
                return;
            }

            var result = await this._submissionDialogViewModel.ShowDialogAsync(this.NoteSessionViewModel.Session);
            this.SaveAnnotationDrawingSettings();

            if (this.CurrentRole == Role.Teacher)
            {
                this.NoteSessionViewModel.ResetRecentSubmittedCount();
            }

            if (result.IsCancelled)
            {
                return;
            }

            using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
            {
                // The chosen document, the HideAuthor choice from the dialog and the caller's key
                // are passed on to AddDocumentAsync.
                await this.NoteSessionViewModel.AddDocumentAsync(result.Data.Data, result.Data.HideAuthor, key);
            }
        }

        /// <summary>
        /// IsQuickSendbackSupported picks which of the two timeline dialogs is shown. Both return a
        /// DialogResult&lt;CardClip&gt;, so the code after the branch is shared.
        /// </summary>
        private async Task ShowTimeLineEntryDialogAsync()
        {
            if (!this.IsOpened)
            {
                return;
            }

            var signedInUser = this._userSessionService.SignedInUser;
            var capabilities = signedInUser.GetCapabilities();

            DialogResult<CardClip> result;
            if (capabilities.IsQuickSendbackSupported)
            {
                result = await this._timeline2DialogViewModel.ShowTimelineDialogAsync(this.NoteSessionViewModel.Session);
            }
            else
            {
                result = await this._shareTimelineDialogViewModel.ShowShareTimelineAsync(this.NoteSessionViewModel.Session);
            }

            // The badge is cleared once the dialog closes, even when the user cancels.
            this.NoteSessionViewModel.ClearTimelineBadge();

            if (result.IsCancelled)
            {
                return;
            }

            using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
            {
                // Documents taken from the timeline are added with the author shown and the fixed
                // key "Share".
                await this.NoteSessionViewModel.AddDocumentAsync(result.Data, false, "Share");
            }
        }

        /// <summary>
        /// Shows the submission history. The unread distributed count is cleared whether or not the
        /// user picks an entry.
        /// </summary>
        private async Task ShowHistoryDialogAsync()
        {
            if (!this.IsOpened)
            {
                return;
            }

            var result = await this._submissionTimelineDialogViewModel.ShowSubmissionTimelineAsync(this.NoteSessionViewModel.Session);
            this.NoteSessionViewModel.ClearUnreadDistributedCount();

            if (result.IsCancelled)
            {
                return;
            }

            using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
            {
                // Unlike the timeline path, the key comes from the session's
                // DistributedCardEntranceSpot.
                await this.NoteSessionViewModel.AddDocumentAsync(result.Data, false, this.NoteSessionViewModel.DistributedCardEntranceSpot);
            }
        }

        /// <summary>
        /// Distributes the cards only after the user confirms. A closed view, a refusal or a
        /// failure sets IsCanceled.
        /// </summary>
        private async Task DistributeAsync(CardsUploadingArgs args)
        {
            if (!this.IsOpened)
            {
                args.IsCanceled = true;
                return;
            }

            try
            {
                List<ResourceDialogCommand> cmds;
                bool? result;
                // Each command's Id is the value ShowResourceAsync hands back: false for Cancel
                // and true for Send.
                cmds = new List<ResourceDialogCommand>
                {
                    new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel"),CommandType = DialogCommandType.Cancel},
                    new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_Send") }
                };
                // The boxed result is cast to bool?, so anything other than a bool or null throws
                // here. The catch then sets IsCanceled and rethrows.
                result = (bool?)await this._messageDialogService.ShowResourceAsync(
                        new ResourceStringResolver("Code_ConfirmDistribute"), cmds);

                // A null result is treated the same as choosing Cancel.
                if (result == null)
                {
                    args.IsCanceled = true;
                    return;
                }

                if (!result.Value)
                {
                    // キャンセル
                    args.IsCanceled = true;
                    return;
                }

                using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
                {
                    // Distribute is not awaited, so the progress scope covers only its synchronous
                    // part. The cast to CardViewModel is deferred in the same way as in the upload
                    // paths.
                    this.NoteSessionViewModel.Distribute(args.Cards.Select(item => (CardViewModel)item));
                }
            }
            catch
            {
                args.IsCanceled = true;
                throw;
            }
        }
    }
}
