/*
 * Builds the panel on fake sessions and follows its attendance command and screen lock toggle
 * through two phases. First a note-list session's selected course is listed; then a subscribed
 * course session takes over the list and the lock state. Exceptions inside commands are caught by
 * the safe command factory and collected in the recording service, where the test reads them. A
 * second test checks that a subscribe failing partway rolls back the lock it had already read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using Prism.Events;
using QuataTix.Models;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using QuataTix.Tests.Foundation;
using QuataTix.Tests.UI;
using QuataTix.ViewModels.CourseManagement;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The teacher's course tool panel on the desktop: its attendance button opens the list of the course it follows, its toggles ask the course.
    public class CourseToolPanelTests
    {
        /// <summary>
        /// The sign-in name doubles as the given name, and the family name is empty.
        /// </summary>
        private static RemoteUser Person(long id, string signIn, Role role) => new RemoteUser(new SignInId(signIn, "school"), id, signIn, "", "en", role);

        /// <summary>
        /// Answers shared by a note-list watcher and a course session: a course with the given
        /// group name, a user whose capabilities are built with 6, and a status list in which every
        /// user is Good.
        /// </summary>
        private static (string, Func<object[], object>)[] Watching(string group, params RemoteUser[] users) => new (string, Func<object[], object>)[]
        {
            ("get_Course", _ => new LocalCourseView { LocalCourseId = Guid.NewGuid(), UserGroupName = group }),
            ("get_SignedInUser", _ => Fake.Of<ISignedInUser>(("GetCapabilities", _ => new ServerCapabilities(6)))),
            ("ListUserStatusAsync", _ => Task.FromResult(users.Select(u => new UserStatusInfo(u.Id, u, RemoteUserStatus.Good)).ToList())),
        };

        [Fact]
        public async Task AttendanceListOpensForTheSelectedCourseThenTheSubscribedOneAndToggleFailuresRollBack()
        {
            var errors = new RecordingService();
            var panel = new CourseManagementToolPanelViewModel(new EventAggregator(), new SafeCommandFactory(errors), new KeyResources(), new BooleanViewModel());
            var command = (IAsyncCommand)panel.ShowAttendanceListCommand;
            // With no session set, the attendance list cannot be shown.
            Assert.False(panel.CanShowUserAttendanceList);

            // before a note is open, the course picked in the note list is the one listed
            var selected = Fake.Of<ICourseUserGroupWatcher>(Watching("3-A", Person(1, "s1", Role.Student)));
            panel.SetUserSession(Fake.Of<IUserSession>(("get_IsCourseSelected", _ => true), ("get_CourseUserGroupWatcher", _ => selected)));
            Assert.True(panel.CanShowUserAttendanceList);
            // Started but not awaited, because the command completes only after the dialog is
            // hidden; a non-null Users list marks that the listing has loaded.
            var shown = command.ExecuteAsync();
            await Wait.Until(() => panel.AttendanceListDialogViewModel.Users != null);
            Assert.Equal("3-A", panel.AttendanceListDialogViewModel.UserGroupName);
            panel.AttendanceListDialogViewModel.HideCommand.Execute(null);
            await shown;
            // Lets the first dialog finish hiding before the subscribed course opens it again.
            await ((AttendanceListDialogViewModel)panel.AttendanceListDialogViewModel).HideDialogAsync();

            // once the note's course is subscribed, it decides: its list, its lock state, and a failed toggle restores the state
            var unlocks = 0;
            // Adds a locked screen and an unlock that counts its calls and then fails.
            var course = Fake.Of<ICourseSession>(Watching("3-B", Person(2, "s2", Role.Student), Person(3, "s3", Role.Student)).Concat(new (string, Func<object[], object>)[]
            {
                ("TryGetScreenLockStateAsync", _ => Task.FromResult<bool?>(true)),
                ("UnlockScreenAsync", _ => { unlocks++; return Task.FromException(new InvalidOperationException("offline")); }),
            }).ToArray());
            await panel.SubscribeAsync(course, CancellationToken.None);
            Assert.True(panel.InCourse);
            Assert.True(panel.IsScreenLocked);
            // TryGetTunnelEnableAsync has no answer, so the fake returns a completed task with a
            // null bool?, which shows as disabled.
            Assert.False(panel.IsTunnelEnabled);

            shown = command.ExecuteAsync();
            await Wait.Until(() => panel.AttendanceListDialogViewModel.Users != null);
            Assert.Equal("3-B", panel.AttendanceListDialogViewModel.UserGroupName);
            Assert.Equal(2, panel.AttendanceListDialogViewModel.UserCount);
            panel.AttendanceListDialogViewModel.HideCommand.Execute(null);
            await shown;

            await ((IAsyncCommand)panel.ToggleScreenLockCommand).ExecuteAsync();
            Assert.Equal(1, unlocks);
            // The unlock's failure is recorded once, and the lock state returns to true.
            Assert.True(panel.IsScreenLocked);
            Assert.Equal("offline", Assert.Single(errors.Handled).Message);
        }

        [Fact]
        public async Task AFailedSubscribeLeavesTheScreenUnlocked()
        {
            var panel = new CourseManagementToolPanelViewModel(new EventAggregator(), new SafeCommandFactory(new RecordingService()), new KeyResources(), new BooleanViewModel());
            var locks = new List<bool>();
            panel.ScreenLockChanged += (s, e) => locks.Add(e.IsLocked);
            var course = Fake.Of<ICourseSession>(
                ("TryGetScreenLockStateAsync", _ => Task.FromResult<bool?>(true)),
                ("TryGetTunnelEnableAsync", _ => Task.FromException<bool?>(new InvalidOperationException("offline"))));

            // The lock state is read before the tunnel query fails, and the exception reaches the
            // caller.
            await Assert.ThrowsAsync<InvalidOperationException>(() => panel.SubscribeAsync(course, CancellationToken.None));

            Assert.False(panel.InCourse);
            Assert.False(panel.IsScreenLocked);
            // The change event fires twice: locked when the state is read, and unlocked on the
            // rollback.
            Assert.Equal(new[] { true, false }, locks);
        }
    }
}
