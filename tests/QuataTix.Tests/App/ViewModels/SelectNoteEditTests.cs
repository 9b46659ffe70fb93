using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;
using QuataTix.ViewModels.SelectNote.Course;
using QuataTix.ViewModels.SelectNote.Note;
using QuataTix.Tests.Foundation;
using QuataTix.Tests.UI;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The note and course deletes take the list's row (a CompatListViewItem, a Windows control that a
    // Linux test host cannot create): they are not tested here.
    public class SelectNoteEditTests
    {
        private readonly RecordingService _handler = new RecordingService();
        private readonly Guid _course = Guid.NewGuid();
        private readonly Guid _first = Guid.NewGuid();
        private readonly Guid _second = Guid.NewGuid();
        private readonly List<string> _calls = new List<string>();

        private NoteListViewViewModel NoteList(Guid copyTarget)
        {
            var notes = new LocalCourseNotesView
            {
                Notes = new List<LocalNote>
                {
                    new LocalNote { LocalId = _first, Name = "Lesson 1", LocalCourseId = _course },
                    new LocalNote { LocalId = _second, Name = "Lesson 2", LocalCourseId = _course },
                },
            };
            var session = Fake.Of<IUserSession>(
                ("ListCourseNotesAsync", _ => Task.FromResult(notes)),
                ("CopyNotesAsync", a => { _calls.Add("copy " + string.Join(",", (IEnumerable<Guid>)a[0]) + " to " + a[1] + " " + a[2]); return Task.CompletedTask; }));
            Func<LocalNote, Task<DialogResult<LocalNote>>> rename = note =>
            {
                _calls.Add("rename " + note.LocalId);
                return Task.FromResult(DialogResults.Submit(new LocalNote { LocalId = note.LocalId, Name = "Renamed", LocalCourseId = _course }));
            };
            return new NoteListViewViewModel(new KeyResources(), new SafeCommandFactory(_handler), Fake.Of<IMessageDialogService>(), new ProcessState(), new ProcessState(),
                session, new LocalCourseView { LocalCourseId = _course, SubjectName = "Math" }, Fake.Of<ICurrentNoteProxy>(), id => _calls.Add("open " + id),
                _ => Task.CompletedTask, rename, () => Task.FromResult(DialogResults.Submit(new LocalCourseView { LocalCourseId = copyTarget })));
        }

        [Theory]
        [InlineData(false, "")]
        [InlineData(true, "Code_DuplicatedNoteSuffix")]
        public async Task CopyingCopiesTheCheckedNotesToThePickedCourse(bool sameCourse, string suffix)
        {
            var target = sameCourse ? _course : Guid.NewGuid();
            var list = NoteList(target);
            await Wait.Until(() => list.Notes.Count == 2);

            list.BeginCopyNoteCommand.Execute(null);
            Assert.Same(CompatListViewMode.MultiSelectCheckLeft, list.ViewMode.Mode);
            Assert.True(list.IsCopying && list.IsEditing);
            Assert.False(list.CopyNotesCommand.CanExecute(null));

            // the list's row, checked, sets its note's IsSelected
            list.Notes[1].IsSelected = true;
            Assert.True(list.CopyNotesCommand.CanExecute(null));
            await ((IAsyncCommand)list.CopyNotesCommand).ExecuteAsync();

            Assert.Equal(new[] { "copy " + _second + " to " + target + " " + suffix }, _calls);
            Assert.False(list.IsEditing);
            Assert.Same(CompatListViewMode.ItemClick, list.ViewMode.Mode);
            Assert.Empty(_handler.Handled);
        }

        [Fact]
        public async Task ATappedNoteIsRenamedWhileRenamingAndOpenedOtherwise()
        {
            var list = NoteList(_course);
            await Wait.Until(() => list.Notes.Count == 2);

            list.BeginRenameNoteCommand.Execute(null);
            Assert.True(list.IsRenaming && list.IsEditing);
            Assert.Same(CompatListViewMode.ItemClick, list.ViewMode.Mode);
            await ((IAsyncCommand)list.Notes[0].ClickCommand).ExecuteAsync();
            Assert.Equal("Renamed", list.Notes[0].Title);

            list.EndEditNoteCommand.Execute(null);
            Assert.False(list.IsEditing);
            await ((IAsyncCommand)list.Notes[0].ClickCommand).ExecuteAsync();
            Assert.Equal(new[] { "rename " + _first, "open " + _first }, _calls);
            Assert.Empty(_handler.Handled);
        }

        [Theory]
        [InlineData(Role.Teacher, true)]
        [InlineData(Role.Student, false)]
        public async Task OnlyATeacherMayEditTheOwnCourses(Role role, bool canEdit)
        {
            var user = new RemoteUser(new SignInId("u1", "school"), 1, "u1", "", "en", role, null);
            var session = Fake.Of<IUserSession>(
                ("get_SignedInUser", _ => Fake.Of<ISignedInUser>(("get_PersonalUser", _ => user), ("GetCapabilities", _ => new ServerCapabilities(6)))),
                ("ListOwnCoursesAsync", _ => Task.FromResult<IReadOnlyCollection<LocalCourseGroupView>>(new List<LocalCourseGroupView>())));
            var factory = new SafeCommandFactory(_handler);
            var dialog = new SelectNoteDialogViewModel(new KeyResources(), factory, Fake.Of<IMessageDialogService>(), Fake.Of<INetworkStatusMonitor>(),
                new ViewSwitch(), new DialogViewModel(factory), new BooleanViewModel());

            var shown = dialog.ShowDialogWithCoursesAsync(session);
            await Wait.Until(() => dialog.Content1 != null);
            Assert.Equal(canEdit, dialog.CanEdit);

            // Delete turns the own course list to its delete mode, in which its rows show Delete for ItemDeleteCommand
            var courses = Assert.IsAssignableFrom<IOwnCourseListViewViewModel>(dialog.Content1);
            courses.BeginDeleteCommand.Execute(null);
            Assert.True(courses.IsEditing);
            Assert.Same(CompatListViewMode.SingleSelectDelete, courses.ViewMode.Mode);
            courses.EndEditCommand.Execute(null);
            Assert.Same(CompatListViewMode.ItemClick, courses.ViewMode.Mode);

            dialog.Cancel();
            Assert.True((await shown).IsCancelled);
        }
    }
}
