/*
 * Drives a dialog where the user types a group code to join a user group. ShowDialogAsync resets
 * the entered text and stores the session for that showing. Submitting then looks the group up by
 * code through the session and asks the user to confirm. On confirmation it joins the group and
 * shows a completion message. ShowProgressState is active only during the two remote calls, not
 * while the confirmation prompt is open.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Controls;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.ViewModels.SelectNote
{
    public sealed class JoinUserGroupDialogViewModel : DialogSource, IQueryTextDialogViewModel
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly IResourceLoader _resourceLoader;
        /// <summary>
        /// Set by ShowDialogAsync on each showing and read by JoinUserGroupAsync, so the dialog
        /// must be shown before a submit can run.
        /// </summary>
        private IUserSession _userSession;
        private string _text;

        public JoinUserGroupDialogViewModel(ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, IResourceLoader resourceLoader)
        {
            _messageDialogService = messageDialogService;
            _resourceLoader = resourceLoader;
            ShowProgressState = new ProcessState();
            // Cancel and Submit share this state, which is separate from ShowProgressState, so the
            // two commands are tied to each other rather than to the remote-call progress.
            var internalTextState = new ProcessState();
            CancelCommand = safeCommandFactory.FromSyncHandler(internalTextState, Cancel);
            SubmitCommand = safeCommandFactory.FromAsyncHandler(internalTextState, JoinUserGroupAsync);
        }

        public async Task<bool> ShowDialogAsync(IUserSession userSession)
        {
            // The callback clears the previous entry and binds the session for this showing.
            return await ShowDialogAsync(() =>
                {
                    Text = string.Empty;
                    _userSession = userSession;
                });
        }

        private async Task JoinUserGroupAsync()
        {
            await SubmitAsync(async ct =>
                {
                    // The entered code is read once here, so the lookup uses the text as it was
                    // when Submit ran.
                    var text = Text;

                    RemoteUserGroup userGroup;
                    using (ShowProgressState.BeginProcessing())
                    {
                        userGroup = await _userSession.GetUserGroupByCodeAsync(text, ct);
                    }

                    // Each button's Id becomes the dialog result, with false for Cancel and true
                    // for Ok.
                    var commands = new List<ResourceDialogCommand>();
                    commands.Add(new ResourceDialogCommand
                    {
                        Id = false,
                        Label = new ResourceStringResolver("Code_Cancel"),
                        CommandType = DialogCommandType.Cancel
                    });
                    commands.Add(new ResourceDialogCommand
                    {
                        Id = true,
                        Label = new ResourceStringResolver("Code_Ok"),
                    });

                    var result = await _messageDialogService.ShowResourceAsync(
                        new ResourceStringResolver("Code_ConfirmJoinUserGroupMessage"),
                        new ResourceStringResolver("Code_ConfirmJoinUserGroupTitleFormat", userGroup.GroupName),
                        commands);

                    // Any result other than a boxed true, such as Cancel's false or a null, throws
                    // OperationCanceledException and stops before the group is joined.
                    if (!(result is bool && (bool)result))
                        throw new OperationCanceledException();

                    using (ShowProgressState.BeginProcessing())
                    {
                        // Joining uses the GroupId returned by the lookup, not the typed code.
                        await _userSession.JoinUserGroupAsync(userGroup.GroupId, ct);
                    }

                    // The completion message is formatted with the name of the group that was
                    // joined.
                    await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_JoinUserGroupFormat", userGroup.GroupName));
                });
        }

        #region IQueryTextDialogViewModel メンバ

        public ICommand SubmitCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string Title { get; private set; }

        public string Message
        {
            // The prompt is loaded from resources on every read rather than stored.
            get { return _resourceLoader.GetString("Code_TypeGroupCode"); }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public string InitialText
        {
            get { return string.Empty; }
        }

        public bool ShouldChanged
        {
            get { return true; }
        }

        public bool ForRemoteFileName
        {
            get { return false; }
        }

        public int MaxLength
        {
            get { return 0; }
        }

        public IProcessState ShowProgressState { get; private set; }

        #endregion
    }
}
