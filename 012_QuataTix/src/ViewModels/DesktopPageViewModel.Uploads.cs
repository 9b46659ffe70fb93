/*
 * Turns cards or local files into submissions, distributions or materials by asking the user
 * through dialogs and then handing the result to NoteSessionViewModel. Each card handler takes a
 * CardsUploadingArgs, and on cancellation or on any exception it sets IsCanceled so the caller
 * learns that nothing was uploaded; exceptions are then rethrown. The handlers share one instance
 * of _queryMaterialNameDialogViewModel, so its Message, Title and Text carry over between calls
 * unless they are set again. The long-running work is wrapped in a progress-bar scope that is
 * closed before any dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Desktop;
using QuataTix.ViewModels.SelectNote;
using Prism.Windows.Mvvm;
using Windows.Storage;

namespace QuataTix.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModelBase,
        IDesktopPageViewModel,
        ICurrentNoteProxy,
        QuataTix.Services.Print.IPrintCallback
    {
        #region UploadAsSubmission

        /// <summary>
        /// Sends cards either to the whole class or to chosen users. Only a teacher on a server
        /// that supports multi-submission is offered the choice of send mode; everyone else always
        /// goes down the individual path.
        /// </summary>
        private async Task UploadAsSubmission(CardsUploadingArgs args)
        {
            // A note that is not opened cancels at once, before any dialog or server call.
            if (!IsOpened)
            {
                args.IsCanceled = true;
                return;
            }
            try
            {
                bool submitToAll;
                var capabilities = _userSessionService.ServerCapabilities;
                if (capabilities.IsMultiSubmissionSupported
                    && CurrentRole == Role.Teacher)
                {
                    var result = await _selectSendModeDialogViewModel.ShowSelectSendModeDialogAsync();
                    if (result.IsCancelled)
                    {
                        args.IsCanceled = true;
                        return;
                    }
                    // The dialog's Data is true when the teacher picks the whole class, which
                    // selects ShareWithAll below.
                    submitToAll = result.Data;
                }
                else
                {
                    // マルチ提出がサポートされていないので個別提出とする
                    submitToAll = false;
                }

                if (submitToAll)
                {
                    // 学級全体へ
                    NoteSessionViewModel.ShareWithAll(args.Cards.Select(item => (CardViewModel)item));
                }
                else
                {
                    // どこへ提出するかを指定する
                    // 初期値として"自分"を設定
                    var signedInUser = _userSessionService.SignedInUser;
                    var personalUser = signedInUser.PersonalUser;

                    IEnumerable<long> targetUserIds;
                    List<RemoteUser> safeTeachers;
                    List<RemoteUser> safeStudents;
                    // The progress scope covers only the loading of recipients and ends before the
                    // send-to dialog is shown, so the bar is not left running while the user
                    // chooses.
                    using (ShowProgressBarState.BeginProcessing())
                    {
                        // Recipient ids saved for this signed-in user and course are restored to
                        // become the initial selection in the dialog.
                        targetUserIds = _userSettingsRepository.RestoreSendTo(
                            _userSessionService.SignedInUser,
                            NoteSessionViewModel.Header.RemoteCourseId);

                        // Course data is refreshed first, and only then are the other teachers and
                        // students read from the session.
                        await NoteSessionViewModel.UpdateCourseDataAsync(CancellationToken.None);
                        var teachers = await NoteSessionViewModel.GetOtherTeacherListAsync();
                        var students = await NoteSessionViewModel.GetOtherStudentListAsync();

                        // Both lists are sorted with RemoteUserComparer and materialized with
                        // ToList, so the dialog receives fixed, ordered lists.
                        var comparer = new RemoteUserComparer();
                        safeTeachers = teachers.OrderBy(item => item, comparer).ToList();
                        safeStudents = students.OrderBy(item => item, comparer).ToList();
                    }

                    var result = await _sendToDialogViewModel.ShowDialogAsync(
                        personalUser,
                        safeTeachers,
                        safeStudents,
                        targetUserIds);
                    if (result.IsCancelled)
                    {
                        args.IsCanceled = true;
                        return;
                    }
                    var selectedUsers = result.Data;

                    // A null selection is treated the same as pressing cancel.
                    if (selectedUsers == null)
                    {
                        args.IsCanceled = true;
                        return;
                    }

                    using (ShowProgressBarState.BeginProcessing())
                    {
                        // The chosen ids are stored per user and course before sharing, so the
                        // next submission in this course starts with the same recipients.
                        _userSettingsRepository.SaveSendTo(
                            _userSessionService.SignedInUser,
                            NoteSessionViewModel.Header.RemoteCourseId,
                            selectedUsers.Select(entry => entry.Id));

                        NoteSessionViewModel.Share(
                            args.Cards.Select(item => (CardViewModel)item),
                            selectedUsers);
                    }
                }
            }
            catch
            {
                // Any failure marks the upload as canceled for the caller, and throw rethrows the
                // exception with its original stack.
                args.IsCanceled = true;
                throw;
            }
        }
        #endregion UploadAsSubmission

        #region UploadAsDistribute

        /// <summary>
        /// Distributes cards after a confirmation dialog, and cancels if the note is not opened.
        /// </summary>
        private async Task UploadAsDistribute(CardsUploadingArgs args)
        {
            if (!IsOpened)
            {
                args.IsCanceled = true;
                return;
            }
            try
            {
                var commands = new List<ResourceDialogCommand>();
                commands.Add(new ResourceDialogCommand()
                {
                    Id = false,//キャンセルの時もid指定しないとfalseになる仕様
                    Label = new ResourceStringResolver("Code_Cancel"),
                    CommandType = DialogCommandType.Cancel
                });
                commands.Add(new ResourceDialogCommand()
                {
                    Id = true,
                    Label = new ResourceStringResolver("Code_Send")
                });

                // The result is the Id of the pressed command: null when the dialog closes without
                // a command, false for Cancel and true for Send.
                var row = await this._messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDistribute"), commands);
                if (row == null)
                {
                    args.IsCanceled = true;
                    return;
                }
                // Only an explicit true from the Send command continues; a false result cancels
                // the same way a null one does.
                if ((bool)row == false)
                {
                    args.IsCanceled = true;
                    return;
                }
                // This handler takes its progress state from _viewSwitch, while the other handlers
                // use this.ShowProgressBarState.
                using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
                {
                    this.NoteSessionViewModel.Distribute(args.Cards.Select(item => (CardViewModel)item));
                }
            }
            catch
            {
                args.IsCanceled = true;
                throw;
            }
        }
        #endregion UploadAsDistribute

        #region UploadAsMaterial

        /// <summary>
        /// Uploads cards as a material under a name the user confirms, starting from the name
        /// suggested by EstimateMaterialName. Unlike submission and distribution, it does not check
        /// IsOpened.
        /// </summary>
        private async Task UploadAsMaterial(CardsUploadingArgs args)
        {
            try
            {
                var title = EstimateMaterialName(args);

                this._queryMaterialNameDialogViewModel.Message = this._resourceLoader.GetString("Code_QueryMaterialNameMessage");
                this._queryMaterialNameDialogViewModel.Title = this._resourceLoader.GetString("Code_QueryMaterialNameTitle");
                // The dialog returns false when the user cancels, and in that case nothing is
                // uploaded.
                if (!await this._queryMaterialNameDialogViewModel.ShowDialogAsync(title))
                {
                    args.IsCanceled = true;
                    return;
                }

                using (this.ShowProgressBarState.BeginProcessing())
                {
                    // Text is read only after the dialog has been confirmed, and holds the name as
                    // the user left it, which may differ from the suggested title.
                    var name = this._queryMaterialNameDialogViewModel.Text;

                    this.NoteSessionViewModel.UploadMaterial(name, args.Cards.Select(item => (CardViewModel)item));
                }
            }
            catch
            {
                args.IsCanceled = true;
                throw;
            }
        }
        #endregion UploadAsMaterial

        #region MaterialBoxFolders

        /// <summary>
        /// Like UploadAsMaterial, but the user first picks a material box folder, then names the
        /// material, and the upload goes into that folder.
        /// </summary>
        private async Task UploadAsFolderSelect(CardsUploadingArgs args)
        {
            try
            {
                // The same name dialog view model is passed to the folder dialog, and the
                // per-folder callback does nothing.
                var result = await _selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(this.NoteSessionViewModel.Session,
                    new List<long>(),//このnoteから保存するのは空のフォルダから
                    this._resourceLoader.GetString("Code_SaveMaterialSubmitText"),
                    this._queryMaterialNameDialogViewModel,
                    (folder, boxFolder) => { });
                if (result.IsCancelled)
                {
                    args.IsCanceled = true;
                    return;
                }
                MaterialBoxFolder selected = result.Data;

                var title = EstimateMaterialName(args);

                this._queryMaterialNameDialogViewModel.Message = this._resourceLoader.GetString("Code_QueryMaterialNameMessage");
                // Title is cleared because the shared dialog instance may still hold the title set
                // by UploadAsMaterial.
                this._queryMaterialNameDialogViewModel.Title = null;
                if (!await this._queryMaterialNameDialogViewModel.ShowDialogAsync(title))
                {
                    args.IsCanceled = true;
                    return;
                }

                using (this.ShowProgressBarState.BeginProcessing())
                {
                    var name = this._queryMaterialNameDialogViewModel.Text;

                    this.NoteSessionViewModel.UploadMaterial(name, args.Cards.Select(item => (CardViewModel)item), selected);
                }
            }
            catch
            {
                args.IsCanceled = true;
                throw;
            }
        }
        #endregion MaterialBoxFolders

        #region UploadLocalFiles

        /// <summary>
        /// Uploads local files into a folder the user picks. There is no naming step and no args
        /// object, so a null or empty file list, or a cancelled folder dialog, simply returns.
        /// </summary>
        public async Task UploadLocalFilesAsync(IEnumerable<StorageFile> files)
        {
            if (files == null || !files.Any())
            {
                return;
            }
            var result = await _selectMaterialBoxFolderDialogViewModel.ShowDialogAsync(this.NoteSessionViewModel.Session,
                new List<long>(),//このnoteから保存するのは空のフォルダから
                this._resourceLoader.GetString("Code_SaveMaterialSubmitText"),
                this._queryMaterialNameDialogViewModel,
                (folder, boxFolder) => { });
            if (result.IsCancelled)
            {
                return;
            }
            MaterialBoxFolder selected = result.Data;

            using (this.ShowProgressBarState.BeginProcessing())
            {
                // The files are passed on together with the chosen folder while the progress bar
                // is shown.
                this.NoteSessionViewModel.UploadUnusableMaterials(files, selected);
            }
        }
        #endregion UploadLocalFiles
    }
}
