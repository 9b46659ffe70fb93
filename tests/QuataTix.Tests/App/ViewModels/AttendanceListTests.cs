/*
 * Tests AttendanceListDialogViewModel, which loads a course's users through an
 * ICourseUserGroupWatcher when shown, orders them, counts attendees and then follows
 * UserStatusChangedEvent on the Prism aggregator until hidden. The first test traces the load, two
 * status changes and the hide; the second shows that a throwing GetCapabilities leaves the
 * capability flags false rather than failing the load. ShowDialogAsync finishes only after
 * HideCommand runs, so each test starts it, checks state, then hides and awaits it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.UI;
using Prism.Events;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using QuataTix.Tests.Foundation;
using QuataTix.ViewModels.CourseManagement;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    public class AttendanceListTests
    {
        /// <summary>
        /// The sign-in text is used both for the SignInId and as the third constructor argument;
        /// sortKey defaults to null.
        /// </summary>
        private static RemoteUser Person(long id, string signIn, Role role, string sortKey = null) =>
            new RemoteUser(new SignInId(signIn, "school"), id, signIn, "", "en", role, sortKey);

        /// <summary>
        /// The API version is given to ServerCapabilities; version 6 turns IsCourseAddingSupported
        /// on below.
        /// </summary>
        private static ISignedInUser User(long apiVersion) => Fake.Of<ISignedInUser>(("GetCapabilities", _ => new ServerCapabilities(apiVersion)));

        [Fact]
        public async Task AttendanceListOrdersUsersCountsAttendeesAndFollowsStatusChanges()
        {
            // Two entries share id 10, and only the first (s9, Good) is kept: the list ends with
            // s9 and holds 4 users.
            var statuses = new List<UserStatusInfo>
            {
                new UserStatusInfo(10, Person(10, "s9", Role.Student), RemoteUserStatus.Good),
                new UserStatusInfo(11, Person(11, "t1", Role.Teacher), RemoteUserStatus.LoggedOut),
                new UserStatusInfo(12, Person(12, "s1", Role.Student, "b"), RemoteUserStatus.InvalidCourse),
                new UserStatusInfo(13, Person(13, "s5", Role.Student, "a"), RemoteUserStatus.Good),
                new UserStatusInfo(10, Person(10, "s0", Role.Student), RemoteUserStatus.LoggedOut),
            };
            var watcher = Fake.Of<ICourseUserGroupWatcher>(
                ("get_Course", _ => new LocalCourseView { UserGroupName = "3-A" }),
                ("get_SignedInUser", _ => User(6)),
                ("ListUserStatusAsync", _ => Task.FromResult(statuses)));
            var aggregator = new EventAggregator();
            var dialog = new AttendanceListDialogViewModel(aggregator, new SafeCommandFactory(null), new KeyResources());

            var shown = dialog.ShowDialogAsync(watcher);
            await Wait.Until(() => dialog.Users != null);
            Assert.Equal("3-A", dialog.UserGroupName);
            Assert.True(dialog.IsCourseAddingSupported);
            // Teacher 11 comes first, then students with sort keys in key order ("a" for 13, "b"
            // for 12), and student 10 without a key comes last.
            Assert.Equal(new long[] { 11, 13, 12, 10 }, dialog.Users.Select(u => u.Id));
            Assert.Equal("s9", dialog.Users.Last().User.SignInId.LocalPart);
            Assert.Equal(4, dialog.UserCount);
            // Attendees are users whose status is Good: 10 and 13.
            Assert.Equal(2, dialog.AttendanceCount);

            // the app's UI thread takes one change at a time; the test's context may run two posts at once, so each is awaited
            // (a change ends by notifying AttendanceCount)
            var changes = 0;
            // An AttendanceCount notification marks the end of each applied change.
            dialog.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(dialog.AttendanceCount)) changes++; };
            var changed = aggregator.GetEvent<UserStatusChangedEvent>();
            // A change for a listed id with no user object only updates the status: 12 becomes
            // Good and keeps its user s1.
            changed.Publish(new UserStatusInfo(12, null, RemoteUserStatus.Good));
            await Wait.Until(() => changes == 1);
            // An unlisted id with a user is added, and teacher 14 sorts ahead of teacher 11.
            changed.Publish(new UserStatusInfo(14, Person(14, "t0", Role.Teacher), RemoteUserStatus.Good));
            await Wait.Until(() => changes == 2);
            Assert.Equal(new long[] { 14, 11, 13, 12, 10 }, dialog.Users.Select(u => u.Id));
            Assert.Equal("s1", dialog.Users.Single(u => u.Id == 12).User.SignInId.LocalPart);
            // 10, 12, 13 and 14 are now Good, so 4.
            Assert.Equal(4, dialog.AttendanceCount);

            dialog.HideCommand.Execute(null);
            await shown;
            // HideCommand ends ShowDialogAsync; HideDialogAsync then clears Users.
            await dialog.HideDialogAsync();
            Assert.Null(dialog.Users);
            changed.Publish(new UserStatusInfo(15, Person(15, "s2", Role.Student), RemoteUserStatus.Good));
            await Task.Delay(50);
            // Once hidden, a published change no longer adds a user, and UserCount reads 0 with no
            // list.
            Assert.Equal(0, dialog.UserCount);
        }

        [Fact]
        public async Task UnreadableCapabilitiesCountAsUnsupported()
        {
            var watcher = Fake.Of<ICourseUserGroupWatcher>(
                ("get_Course", _ => new LocalCourseView()),
                ("get_SignedInUser", _ => Fake.Of<ISignedInUser>(("GetCapabilities", _ => throw new InvalidOperationException()))),
                ("ListUserStatusAsync", _ => Task.FromResult(new List<UserStatusInfo>())));
            var dialog = new AttendanceListDialogViewModel(new EventAggregator(), new SafeCommandFactory(null), new KeyResources());

            var shown = dialog.ShowDialogAsync(watcher);
            await Wait.Until(() => dialog.Users != null);
            Assert.False(dialog.IsCourseAddingSupported);
            Assert.False(dialog.IsAttendingSelfStudySupported);
            // An empty status list still loads, giving an empty list and a count of 0.
            Assert.Equal(0, dialog.UserCount);
            dialog.HideCommand.Execute(null);
            await shown;
        }
    }
}
