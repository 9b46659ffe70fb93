using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Tests.UI;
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

        // The group page posts its list's load to the UI thread's dispatcher, whose Windows classes a
        // Linux test host cannot activate (and crashes on collecting): its create-or-delete rule is not
        // tested here.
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
