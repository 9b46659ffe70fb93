/*
 * Builds a note list view model over a fake session that lists two notes of one course, with
 * rename and open callbacks that log to _calls. It then checks what tapping the first note does.
 * While renaming, the tap runs the rename callback and the row takes the title it returns. Once
 * editing ends, the same tap opens the note instead. An empty Handled list on the recording
 * service shows that nothing was reported to it along the way.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.SelectNote;
using QuataTix.ViewModels.SelectNote.Note;
using QuataTix.Tests.Foundation;
using QuataTix.Tests.UI;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The note and course deletes take the list's row (a CompatListViewItem, a Windows control that a
    // Linux test host cannot create); a note's check and the own course list's loading reach the UI
    // dispatcher, whose Windows activation brings the test host down: they are not tested here.
    public class SelectNoteEditTests
    {
        private readonly RecordingService _handler = new RecordingService();
        private readonly Guid _course = Guid.NewGuid();
        private readonly Guid _first = Guid.NewGuid();
        private readonly Guid _second = Guid.NewGuid();
        /// <summary>
        /// Each rename and open callback appends one entry here, so the final assertion checks both
        /// which note was used and the order of the calls.
        /// </summary>
        private readonly List<string> _calls = new List<string>();

        private NoteListViewViewModel NoteList()
        {
            var notes = new LocalCourseNotesView
            {
                Notes = new List<LocalNote>
                {
                    new LocalNote { LocalId = _first, Name = "Lesson 1", LocalCourseId = _course },
                    new LocalNote { LocalId = _second, Name = "Lesson 2", LocalCourseId = _course },
                },
            };
            // The session fake answers only ListCourseNotesAsync; the view model fills Notes from
            // it asynchronously, which is why the test waits for two rows.
            var session = Fake.Of<IUserSession>(
                ("ListCourseNotesAsync", _ => Task.FromResult(notes)));
            Func<LocalNote, Task<DialogResult<LocalNote>>> rename = note =>
            {
                _calls.Add("rename " + note.LocalId);
                // Submits a copy with the same id and the name Renamed, which the tapped row is
                // then expected to show as its title.
                return Task.FromResult(DialogResults.Submit(new LocalNote { LocalId = note.LocalId, Name = "Renamed", LocalCourseId = _course }));
            };
            return new NoteListViewViewModel(new KeyResources(), new SafeCommandFactory(_handler), Fake.Of<IMessageDialogService>(), new ProcessState(), new ProcessState(),
                session, new LocalCourseView { LocalCourseId = _course, SubjectName = "Math" }, Fake.Of<ICurrentNoteProxy>(), id => _calls.Add("open " + id),
                _ => Task.CompletedTask, rename, () => Task.FromResult(DialogResults.Cancel<LocalCourseView>()));
        }

        [Fact]
        public async Task ATappedNoteIsRenamedWhileRenamingAndOpenedOtherwise()
        {
            var list = NoteList();
            await Wait.Until(() => list.Notes.Count == 2);

            list.BeginRenameNoteCommand.Execute(null);
            Assert.True(list.IsRenaming && list.IsEditing);
            Assert.Same(CompatListViewMode.ItemClick, list.ViewMode.Mode);
            // The click is awaited through IAsyncCommand so that the rename has finished before
            // the title is checked.
            await ((IAsyncCommand)list.Notes[0].ClickCommand).ExecuteAsync();
            Assert.Equal("Renamed", list.Notes[0].Title);

            list.EndEditNoteCommand.Execute(null);
            Assert.False(list.IsEditing);
            await ((IAsyncCommand)list.Notes[0].ClickCommand).ExecuteAsync();
            Assert.Equal(new[] { "rename " + _first, "open " + _first }, _calls);
            Assert.Empty(_handler.Handled);
        }
    }
}
