/*
 * Runs the folder picker's add-subfolder command against a fake note session and a real name
 * dialog, answering the dialog as a user would. The calls list records the server add and the box
 * callback in order, and the picked result is read after the picker is submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Tests.Foundation;
using QuataTix.Tests.UI;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The folder picker that the material box's move and copy open, as its buttons run it. (The material box dialog itself is made with
    // pen settings whose colours are a Windows Runtime class, so its own folder commands are not run here.)
    public class MaterialBoxEditTests
    {
        [Fact]
        public async Task PickerNewFolderAsksTheNameAddsItToTheOpenFolderTellsTheBoxAndIsPicked()
        {
            // Folder tokens are the ids given here, so home is "50" and the made folder "80".
            var home = MaterialBoxFolder.CreateHomeFolder("Home", 50);
            var made = home.CreateSubFolder("Archive", 80);
            var calls = new List<string>();
            var teacher = Fake.Of<ISignedInUser>(("get_PersonalUser", _ => new RemoteUser(SignInId.Parse("taro@school.example"), 7, "Taro", "Yamada", "ja", Role.Teacher)));
            var session = Fake.Of<INoteSession>(
                ("get_SignedInUser", _ => teacher),
                ("GetMaterialBoxRootAsync", _ => Task.FromResult(new MaterialBoxRoot(home, new List<MaterialBoxFolder>()))),
                ("AddMaterialBoxFolderAsync", a => { calls.Add("add " + ((MaterialBoxFolder)a[0]).Token + " " + a[1]); return Task.FromResult(made); }));
            var errors = new RecordingService();
            var name = new QueryTextDialogViewModel(new SafeCommandFactory(errors));
            var picker = new SelectMaterialBoxFolderDialogViewModel(new KeyResources(("Code_DefaultFolderName", "New folder")), new SafeCommandFactory(errors),
                Fake.Of<IWindowInformationService>(), Fake.Of<INetworkStatusMonitor>(("get_IsAvailable", _ => true)), null);

            // The returned task completes only when the picker is submitted; the callback records
            // the parent and the new folder.
            var picked = picker.ShowDialogAsync(session, new List<long>(), "Move here", name, (parent, added) => calls.Add("told " + parent.Token + " " + added.Token));
            Assert.Equal("Move here", picker.SubmitText);
            Assert.True(picker.MaterialBoxViewModel.CanEditCurrentFolderItems);

            // Not awaited yet, since the command waits for the name dialog to be answered.
            var adding = ((IAsyncCommand)picker.MaterialBoxViewModel.AddSubfolderCommand).ExecuteAsync();
            await Wait.Until(() => name.IsEnabled);
            Assert.Equal("Code_NewFolderNameMessage", name.Message);
            // The default name is resolved through the resource loader.
            Assert.Equal("New folder", name.Text);
            name.Text = "Archive";
            name.SubmitCommand.Execute(null);
            await adding;
            // The server is asked first; then the box is told of the folder under its parent.
            Assert.Equal(new[] { "add 50 Archive", "told 50 80" }, calls);
            // Depth 2 shows the picker has opened the new folder inside home, so that folder is
            // what the submit returns.
            Assert.Equal(2, picker.MaterialBoxViewModel.StackDepth);

            picker.SubmitCommand.Execute(null);
            var result = await picked;
            Assert.False(result.IsCancelled);
            Assert.Same(made, result.Data);
            Assert.Empty(errors.Handled);
        }
    }
}
