using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Tests.UI;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    public class AddCourseDialogTests
    {
        private readonly RecordingService _handler = new RecordingService();
        private readonly List<string> _calls = new List<string>();
        private readonly RemoteUserGroup _group = new RemoteUserGroup(7, "3-A");

        // Every message is answered with the given choice.
        private static IMessageDialogService Answer(bool choice) =>
            Fake.Of<IMessageDialogService>(("ShowResourceAsync", _ => Task.FromResult<object>(choice)));

        // The group list loads, and a course is submitted, through the UI thread's dispatcher, which
        // runs on Windows only: the page's own rules are tested here, without its rows (the test is
        // async so that the load the page posts fails apart from it).
        [Fact]
        public async Task NewGroupsAreCreatedOnlyOutsideDeletion()
        {
            var factory = new SafeCommandFactory(_handler);
            var dialog = new AddCourseDialogViewModel(new KeyResources(), factory, Answer(true), Fake.Of<INetworkStatusMonitor>(), new DialogViewModel(factory), new BooleanViewModel());
            _ = dialog.ShowAsync(Fake.Of<IUserSession>(), CurrentNoteProxy.NotOpened);
            var page = (ISelectUserGroupPageViewModel)dialog.Content1;

            Assert.True(page.HeaderButtonClickCommand.CanExecute(null));

            page.BeginDeleteCommand.Execute(null);
            Assert.Equal(CompatListViewSelectionMode.SingleSelectDelete, page.ViewMode.Mode.SelectionMode);
            Assert.True(page.IsEditing);
            Assert.False(page.HeaderButtonClickCommand.CanExecute(null));

            page.EndEditCommand.Execute(null);
            Assert.Equal(CompatListViewSelectionMode.ItemClick, page.ViewMode.Mode.SelectionMode);
            Assert.True(page.HeaderButtonClickCommand.CanExecute(null));
            Assert.Empty(_handler.Handled);
        }

        [Theory]
        [InlineData(true, "find AB12|join 7")]
        [InlineData(false, "find AB12")]
        public async Task AGroupCodeJoinsTheGroupItFindsOnceConfirmed(bool confirmed, string calls)
        {
            var session = Fake.Of<IUserSession>(
                ("GetUserGroupByCodeAsync", a => { _calls.Add("find " + a[0]); return Task.FromResult(_group); }),
                ("JoinUserGroupAsync", a => { _calls.Add("join " + a[0]); return Task.CompletedTask; }));
            var dialog = new JoinUserGroupDialogViewModel(new SafeCommandFactory(_handler), Answer(confirmed), new KeyResources());

            var shown = dialog.ShowDialogAsync(session);
            dialog.Text = "AB12";
            await ((IAsyncCommand)dialog.SubmitCommand).ExecuteAsync();
            if (!confirmed) dialog.CancelCommand.Execute(null);

            Assert.Equal(confirmed, await shown);
            Assert.Equal(calls.Split('|'), _calls);
            // a refused confirmation ends the submit as cancelled
            Assert.All(_handler.Handled, e => Assert.IsType<OperationCanceledException>(e));
        }
    }
}
