/*
 * Loads material box folders and the share timeline through the ISupportIncrementalLoading calls a
 * list makes, over fake course and note sessions. The course session records in _asked each folder
 * token it is asked to list. The tests can therefore show when a listing happens, and that a
 * backed-off or cancelled load does not reach the server. The tests cover the home folder's
 * built-in folders, exclusions and sorted insertion, an empty folder, a failed listing, and the
 * timeline paged to its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.DataExchange;
using Windows.UI.Xaml.Data;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The material box and the share timeline load their pages when their list asks them, as ISupportIncrementalLoading.
    // The listing is answered at the course session: the user context behind it posts to the UI dispatcher as it starts, which does not run here.
    public class MaterialBoxLoadingTests
    {
        /// <summary>
        /// The user's 31 and 32 reappear as the group ids of the school and teacher shared folders
        /// in the home listing.
        /// </summary>
        static readonly ISignedInUser Teacher = new PersonalSignedInUser(new SignedInToken(new ServerInformation(new Uri("https://school.example/")), "t", 12), "School",
            new RemoteUser(SignInId.Parse("taro@school.example"), 7, "Taro", "Yamada", "ja", Role.Teacher), SecretText.FromClearText("pw"), 31, 32);

        /// <summary>
        /// An instance field, so each test starts with an empty list, as xUnit makes a new instance
        /// per test.
        /// </summary>
        readonly List<string> _asked = new List<string>();

        static INetworkStatusMonitor Online => Fake.Of<INetworkStatusMonitor>(("get_IsAvailable", _ => true));

        /// <summary>
        /// Contents with no files and one subfolder per name and id, created under the given
        /// folder.
        /// </summary>
        static MaterialBoxContents Folders(MaterialBoxFolder folder, params (string Name, long Id)[] subfolders) =>
            new MaterialBoxContents(new List<IMaterialBoxFile>(), subfolders.Select(f => folder.CreateSubFolder(f.Name, f.Id)).ToList());

        // The note's session as the program builds it, on a course session that answers the material box root and each folder's listing.
        INoteSession Session(MaterialBoxRoot root, Func<MaterialBoxFolder, MaterialBoxContents> answer)
        {
            var course = Fake.Of<ICourseSession>(
                ("get_Course", _ => new LocalCourseView { LocalCourseId = Guid.NewGuid(), RemoteCourseId = 40 }),
                ("get_SignedInUser", _ => Teacher),
                ("GetMaterialBoxRootAsync", _ => Task.FromResult(root)),
                ("TryGetMaterialBoxContentsAsync", a =>
                {
                    var folder = (MaterialBoxFolder)a[0];
                    _asked.Add(folder.Token);
                    return Task.FromResult(answer(folder));
                }));
            // The note session wraps the course session, with a user context that answers every
            // call with a default.
            return new NoteSession(Fake.Of<IUserContext>(), course, new LocalNoteView { LocalNoteId = Guid.NewGuid() }, new CardClip());
        }

        static MaterialBoxViewModel MaterialBox() =>
            new MaterialBoxViewModel(new KeyResources(("Code_PrivateFolderNameFormat", "{0}'s folder")), new SafeCommandFactory(null),
                Fake.Of<IWindowInformationService>(), Online, null, false);

        static async Task<uint> LoadAsync(IMaterialBoxItemCollection contents) =>
            (await ((ISupportIncrementalLoading)contents).LoadMoreItemsAsync(20).AsTask()).Count;

        [Fact]
        public async Task HomeFolderLoadsItsVirtualClassAndRemoteFoldersInOnePage()
        {
            var home = MaterialBoxFolder.CreateHomeFolder("Home", 50);
            var root = new MaterialBoxRoot(home, new List<MaterialBoxFolder> { MaterialBoxFolder.CreateSharedInClassFolder("3-A", 60) });
            var session = Session(root, folder => Folders(folder, ("Maps", 71), ("Old", 72), ("Tests", 73)));
            var box = MaterialBox();

            // Folder 72 is excluded, so "Old" is left out of the listing.
            await box.LoadHomeFolderAsync(session, new List<long> { 72 }, CancellationToken.None);
            var contents = box.FrontContents;
            Assert.Same(contents, box.Content1);
            Assert.True(contents.HasMoreItems);
            // Loading the home folder only prepares its contents; nothing is listed until the list
            // pulls a page.
            Assert.Empty(_asked);

            // The six items are the private, school shared and teacher shared folders, the class
            // folder 3-A, then Maps and Tests: three remote folders minus the excluded one.
            Assert.Equal(6u, await LoadAsync(contents));
            Assert.Equal(new[] { "50" }, _asked);
            Assert.Equal(new[] { "Yamada Taro's folder", "Code_SchoolSharedFolder", "Code_TeacherSharedFolder", "3-A", "Maps", "Tests" },
                contents.Select(i => ((MaterialBoxFolderViewModel)i).Folder.Name));
            Assert.Equal(new long[] { 0, 31, 32, 60, 71, 73 }, contents.Select(i => ((MaterialBoxFolderViewModel)i).Folder.DocumentGroupId));
            Assert.Equal(MaterialBoxFolderType.SharedInCourseSubFolder, ((MaterialBoxFolderViewModel)contents.Last()).Folder.FolderType);
            Assert.False(contents.HasMoreItems);
            Assert.False(contents.IsVisibleEmptyMessage);

            // a folder made after loading takes its place among the subfolders by name
            box.FrontContents.InsertSubfolder(home.CreateSubFolder("Notes", 74));
            // Past the four built-in folders, Notes falls between Maps and Tests.
            Assert.Equal(new[] { "Maps", "Notes", "Tests" }, contents.Skip(4).Select(i => ((MaterialBoxFolderViewModel)i).Folder.Name));
        }

        [Fact]
        public async Task AFolderTheServerCannotListIsEmptyAndAFailedOneAsksAgainAfterABackoffUntilCancelled()
        {
            var home = MaterialBoxFolder.CreateHomeFolder("Home", 50);
            // Only folder 80 can be listed, and it is empty; every other listing throws.
            var session = Session(new MaterialBoxRoot(home, new List<MaterialBoxFolder>()), folder => folder.Token == "80" ? Folders(folder) : throw new InvalidOperationException());
            var box = MaterialBox();
            await box.LoadHomeFolderAsync(session, new List<long>(), CancellationToken.None);

            // an empty subfolder shows the empty message
            box.NavigateTo(home.CreateSubFolder("Gone", 80));
            var gone = box.FrontContents;
            // Navigating shows the new folder's contents in the second content slot.
            Assert.Same(gone, box.Content2);
            Assert.Equal(0u, await LoadAsync(gone));
            Assert.True(gone.IsVisibleEmptyMessage);
            Assert.False(gone.HasMoreItems);

            // a failed listing adds nothing and keeps the list asking
            box.GoToBackCommand.Execute(null);
            var contents = box.FrontContents;
            Assert.Equal(0u, await LoadAsync(contents));
            // Home is listed only now, after 80. Its failure adds nothing and leaves HasMoreItems
            // true.
            Assert.Equal(new[] { "80", "50" }, _asked);
            Assert.True(contents.HasMoreItems);
            Assert.False(contents.IsVisibleEmptyMessage);

            // the next ask waits out a backoff first; cancelled then, the list is told there is nothing more and the server is not asked again
            var retry = LoadAsync(contents);
            await Task.Delay(100);
            // The retry is still waiting after 100 ms because of the backoff.
            Assert.False(retry.IsCompleted);
            contents.Cancel();
            Assert.Equal(0u, await retry);
            Assert.False(contents.HasMoreItems);
            // No third request reached the server.
            Assert.Equal(2, _asked.Count);
        }

        [Fact]
        public async Task ShareTimelinePagesUntilTheOldestAndStopsWhenCancelled()
        {
            // The first page's flag is false and the second's true, and paging is expected to stop
            // after the true one.
            var pages = new Queue<RemoteTimeline>(new[] { new RemoteTimeline(false, new List<IRemoteActivity>()), new RemoteTimeline(true, new List<IRemoteActivity>()) });
            var asked = new List<long>();
            var session = Fake.Of<INoteSession>(("ListShareTimelineAsync", a => { asked.Add((long)a[0]); return Task.FromResult(pages.Dequeue()); }));
            var timeline = (ISupportIncrementalLoading)new ShareTimelineCollection(new KeyResources(), new SafeCommandFactory(null), Online, null, session, null);

            Assert.True(timeline.HasMoreItems);
            Assert.Equal(0u, (await timeline.LoadMoreItemsAsync(20).AsTask()).Count);
            Assert.True(timeline.HasMoreItems);
            await timeline.LoadMoreItemsAsync(20).AsTask();
            Assert.False(timeline.HasMoreItems);
            // Both requests passed 0 as their first argument.
            Assert.Equal(new long[] { 0, 0 }, asked);

            var cancelled = new ShareTimelineCollection(new KeyResources(), new SafeCommandFactory(null), Online, null, session, null);
            cancelled.Cancel();
            Assert.Equal(0u, (await cancelled.LoadMoreItemsAsync(20).AsTask()).Count);
            Assert.False(cancelled.HasMoreItems);
            // Cancelled before its first load, the second collection returns no items, reports
            // nothing more and never asks the session.
            Assert.Equal(2, asked.Count);
        }
    }
}
