/*
 * A dialog view model that joins the current user to a group identified by a typed code.
 * ShowDialogAsync resets the text and captures the session to use. Submitting looks the group up
 * by code and asks the user to confirm with the group's name in the title. Only after confirmation
 * does it join, then it reports the join. Both commands share one process state, while
 * ShowProgressState separately marks the remote calls.
 */
namespace QuataTix.Logic.ViewModels.SelectNote
{
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Services;
    using QuataTix.Logic.Services.Sessions;
    using QuataTix.Logic.ViewModels.Controls;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System;
    using System.Collections.Generic;

    public sealed class JoinUserGroupDialogViewModel : DialogSource, IQueryTextDialogViewModel
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly IResourceLoader _resourceLoader;
        private IUserSession _userSession;
        private string _text;
        
        public JoinUserGroupDialogViewModel(
            ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService,
            IResourceLoader resourceLoader)
        {
            this._messageDialogService = messageDialogService;
            this._resourceLoader = resourceLoader;
            this.ShowProgressState = new ProcessState();
            // Cancel and Submit are built on this shared state, which is distinct from
            // ShowProgressState. Command gating and the progress display are therefore tracked
            // apart.
            var currentState = new ProcessState();
            this.CancelCommand = safeCommandFactory.FromSyncHandler(currentState, this.Cancel);
            this.SubmitCommand = safeCommandFactory.FromAsyncHandler(currentState, this.JoinUserGroupAsync);
        }

        public async Task<bool> ShowDialogAsync(IUserSession userSession)
        {
            // The initializer runs through the base ShowDialogAsync. Each showing therefore clears
            // any earlier code and uses the session given for that call.
            var ret = await base.ShowDialogAsync(() =>
            {
                this.Text = string.Empty;
                this._userSession = userSession;
            });

            return ret;
        }

        private async Task JoinUserGroupAsync()
        {
            await SubmitAsync(this.JoinUserGroupAsync);
        }

        public ICommand SubmitCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public string Title { get; private set; }
        public string Message { get { return this._resourceLoader.GetString("Code_TypeGroupCode"); } }
        public string Text { get { return this._text; } set { this.SetProperty(ref this._text, value); } }
        public string InitialText { get { return string.Empty; } }
        /// <summary>
        /// These fixed values fill the shared query-text contract for this dialog. The text must
        /// change from InitialText, it is not a remote file name, and MaxLength is 0.
        /// </summary>
        public bool ShouldChanged { get { return true; } }
        public bool ForRemoteFileName { get { return false; } }
        public int MaxLength { get { return 0; } }
        public IProcessState ShowProgressState { get; private set; }

        private async Task JoinUserGroupAsync(System.Threading.CancellationToken ct)
        {
            var code = this.Text;
            Models.Remote.RemoteUserGroup group;
            // Only the lookup is wrapped in progress, so the indicator is cleared before the
            // confirmation dialog opens.
            using (this.ShowProgressState.BeginProcessing())
            {
                group = await _userSession.GetUserGroupByCodeAsync(code, ct);
            }
            var buttons = new List<QuataTix.Logic.Services.ResourceDialogCommand>();
            buttons.Add(new QuataTix.Logic.Services.ResourceDialogCommand() { Id = false, Label = new QuataTix.Logic.Services.ResourceStringResolver("Code_Cancel"), CommandType = QuataTix.Logic.Services.DialogCommandType.Cancel });
            buttons.Add(new QuataTix.Logic.Services.ResourceDialogCommand() { Id = true, Label = new QuataTix.Logic.Services.ResourceStringResolver("Code_Ok") });
            var ret = await this._messageDialogService.ShowResourceAsync(
                new QuataTix.Logic.Services.ResourceStringResolver("Code_ConfirmJoinUserGroupMessage"),
                new QuataTix.Logic.Services.ResourceStringResolver("Code_ConfirmJoinUserGroupTitleFormat", new[] { group.GroupName }), buttons);
            // Both a dismissed dialog (null) and the Cancel button (false) throw
            // OperationCanceledException. That stops the submission before the join call runs.
            if (ret == null || !(bool)ret)
            {
                throw new OperationCanceledException();
            }

            // The join uses the GroupId returned by the lookup, not the typed code.
            using (this.ShowProgressState.BeginProcessing())
            {
                await _userSession.JoinUserGroupAsync(group.GroupId, ct);
            }

            // The success message is shown without a button list, and it formats the joined
            // group's name into the resource string.
            await this._messageDialogService.ShowResourceAsync(
                new QuataTix.Logic.Services.ResourceStringResolver(
                    "Code_JoinUserGroupFormat",
                    new[]
                        {
                            group.GroupName
                        }));
        }
    }
}
