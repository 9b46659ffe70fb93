/*
 * Tests build the course group, archive year and note list view models with a SafeCommandFactory
 * whose handler records the exceptions it handles, and with a fake current-note proxy that reports
 * _currentCourse and _currentNote as current. Texts flattens each group into its header followed
 * by its item texts, so whole lists are compared in a single assertion. A click is made by running
 * an item's ClickCommand as an IAsyncCommand, and the callbacks given to the factories record what
 * was chosen. The last test checks that the note list first shows the listed notes and then
 * replaces them when the delayed update finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
    public class SelectionListTests
    {
        /// <summary>
        /// Any exception a command or collection hands to the handler is recorded here; the last
        /// test asserts that none was.
        /// </summary>
        private readonly RecordingService _handler = new RecordingService();
        private readonly Guid _currentCourse = Guid.NewGuid();
        private readonly Guid _currentNote = Guid.NewGuid();

        /// <summary>
        /// Only the two ids made for this test instance count as current, which decides each item's
        /// checked state.
        /// </summary>
        private ICurrentNoteProxy CurrentNote() => Fake.Of<ICurrentNoteProxy>(
            ("IsCurrentCourse", a => (Guid)a[0] == _currentCourse),
            ("IsCurrentNote", a => (Guid)a[0] == _currentNote));

        private static LocalCourseView Course(Guid id, string subject, string group) =>
            new LocalCourseView { LocalCourseId = id, SubjectName = subject, UserGroupName = group };

        /// <summary>
        /// Example: a group with header "Subjects" and items "3-A", "3-B" becomes ["Subjects",
        /// "3-A", "3-B"].
        /// </summary>
        private static string[][] Texts(IEnumerable<IListItemGroupViewModel> groups) =>
            groups.Select(g => new[] { g.HeaderText }.Concat(g.Items.Select(i => i.ItemText)).ToArray()).ToArray();

        [Fact]
        public async Task CourseGroupShowsEachCourseByItsGroupingAndSelectsTheClickedOne()
        {
            // The first course is the current one, so it is the only checked item.
            var courses = new List<LocalCourseView> { Course(_currentCourse, "Math", "3-A"), Course(Guid.NewGuid(), "Art", "3-B") };
            var selected = new List<LocalCourseView>();
            Func<LocalCourseView, Task> select = c => { selected.Add(c); return Task.CompletedTask; };
            var factory = new SafeCommandFactory(_handler);

            // Grouped by subject, items show the user group name; grouped by user group they show
            // the subject, as the assertion below shows. Only the first group passes true, and
            // only its items have HasNext.
            var bySubject = CourseGroupViewModelFactory.CreateCourseGroupViewModel(factory, new ProcessState(), new LocalCourseGroupView(LocalCourseGroupBy.Subject, "Subjects", courses), CurrentNote(), select, true, ChangedEventSources.Empty);
            var byGroup = CourseGroupViewModelFactory.CreateCourseGroupViewModel(factory, new ProcessState(), new LocalCourseGroupView(LocalCourseGroupBy.UserGroup, "Classes", courses), CurrentNote(), select, false, ChangedEventSources.Empty);
            // A null course list gives a group with its header and no items.
            var empty = CourseGroupViewModelFactory.CreateCourseGroupViewModel(factory, new ProcessState(), new LocalCourseGroupView(LocalCourseGroupBy.Subject, "None", null), CurrentNote(), select, true, ChangedEventSources.Empty);

            Assert.Equal(new[] { new[] { "Subjects", "3-A", "3-B" }, new[] { "Classes", "Math", "Art" }, new[] { "None" } }, Texts(new[] { bySubject, byGroup, empty }));
            Assert.Equal(new[] { true, false }, bySubject.Items.Select(i => i.IsItemChecked));
            Assert.All(bySubject.Items, i => Assert.True(i.HasNext));
            Assert.All(byGroup.Items, i => Assert.False(i.HasNext));
            Assert.False(bySubject.HasCommand);

            // The last item of the user group grouping is the Art course, the one expected in
            // selected.
            await ((IAsyncCommand)byGroup.Items.Last().ClickCommand).ExecuteAsync();
            Assert.Same(courses[1], Assert.Single(selected));
        }

        [Theory]
        [InlineData(Role.Teacher, "Code_AddCourse", "Code_OtherCourses|Code_ArchiveCourses")]
        [InlineData(Role.Student, "Code_JoinUserGroup", "Code_ArchiveCourses")]
        public async Task FixedCourseEntriesDependOnRole(Role role, string command, string others)
        {
            var factory = new SafeCommandFactory(_handler);
            var runs = new List<string>();
            // The two callbacks stand for adding a course and joining a user group; the role
            // decides which one the single item runs.
            var extension = CourseGroupViewModelFactory.CreateCouserExtensionGroupViewModel(new KeyResources(), factory, new ProcessState(),
                () => { runs.Add("add"); return Task.CompletedTask; }, () => { runs.Add("join"); return Task.CompletedTask; }, role);
            var other = CourseGroupViewModelFactory.CreateOtherCourseGroupViewModel(new KeyResources(), factory, new ProcessState(), CurrentNote(), () => Task.CompletedTask, () => Task.CompletedTask, role);

            // Both groups have an empty header; a teacher gets one more entry in the other group
            // than a student.
            Assert.Equal(new[] { new[] { "", command }, new[] { "" }.Concat(others.Split('|')).ToArray() }, Texts(new[] { extension, other }));
            Assert.True(extension.HasCommand);
            Assert.False(other.HasCommand);
            await ((IAsyncCommand)extension.Items.Single().ClickCommand).ExecuteAsync();
            Assert.Equal(new[] { role == Role.Teacher ? "add" : "join" }, runs);
        }

        [Fact]
        public void ArchiveYearsKeepTheirOrder()
        {
            // The years are given unsorted and must come out in the same order, each put through
            // the format resource.
            var years = CourseGroupViewModelFactory.CreateArchiveYearGroupViewModel(new KeyResources(("Code_ArchiveYearFormat", "Year {0}")), new SafeCommandFactory(_handler), new ProcessState(), CurrentNote(), new[] { "2019", "2017", "2018" }, _ => Task.CompletedTask);
            Assert.Equal(new[] { "Year 2019", "Year 2017", "Year 2018" }, years.Items.Select(i => i.ItemText));
        }

        [Fact]
        public async Task NotesListCachedThenUpdatedAndOpenTheClickedNote()
        {
            var courseId = Guid.NewGuid();
            LocalCourseNotesView Notes(params (Guid Id, string Name)[] notes) =>
                new LocalCourseNotesView { Notes = notes.Select(n => new LocalNote { LocalId = n.Id, Name = n.Name, LocalCourseId = courseId }).ToList() };
            var other = Guid.NewGuid();
            var updated = new TaskCompletionSource<LocalCourseNotesView>();
            var asked = new List<Guid>();
            // The list call returns at once; the update call waits until the test completes the
            // updated task.
            var session = Fake.Of<IUserSession>(
                ("ListCourseNotesAsync", a => { asked.Add((Guid)a[0]); return Task.FromResult(Notes((_currentNote, "Lesson 1"), (other, "Lesson 2"))); }),
                ("TryUpdateAndListCourseNotesAsync", _ => updated.Task));
            var opened = new List<Guid>();
            var notes = new NoteViewModelCollection(new SafeCommandFactory(_handler), new ChangedEventSource(), new ProcessState(), new ProcessState(), session, courseId,
                new BooleanViewModel(), CurrentNote(), opened.Add, null);

            // The collection fills asynchronously, so the test waits for the count instead of
            // reading it straight away.
            await Wait.Until(() => notes.Count == 2);
            Assert.Equal(new[] { "Lesson 1", "Lesson 2" }, notes.Select(n => n.Title));
            Assert.Equal(new[] { true, false }, notes.Select(n => n.IsItemChecked));
            Assert.Equal(courseId, Assert.Single(asked));
            await ((IAsyncCommand)notes[1].ClickCommand).ExecuteAsync();
            Assert.Equal(other, Assert.Single(opened));

            // The update replaces the whole list; the current note is no longer in it, so no item
            // is checked.
            updated.SetResult(Notes((other, "Lesson 2b")));
            await Wait.Until(() => notes.Count == 1);
            Assert.Equal("Lesson 2b", notes[0].Title);
            Assert.False(notes[0].IsItemChecked);
            // Disposing must not push any exception to the handler.
            await notes.DisposeAsync();
            Assert.Empty(_handler.Handled);
        }
    }
}
