/*
 * Represents one note in the note selection list. Clicking runs ExecuteAsync through a safe
 * command, which either renames or opens the note depending on the shared renaming flag. A
 * successful rename replaces the held LocalNote and raises change notifications for Title and Id.
 * Selection is tracked locally, and each real change to IsSelected is reported to the shared
 * ChangedEventSource.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Local.Entities;

namespace QuataTix.Logic.ViewModels.SelectNote.Note
{
    public sealed class NoteViewModel : BindableBase, INoteViewModel
    {
        readonly Action<Guid> _openAction;
        readonly Func<LocalNote, Task<DialogResult<LocalNote>>> _renameFunc;
        /// <summary>
        /// Both flags come from the caller, so their values are shared with whoever created this
        /// item rather than owned here.
        /// </summary>
        readonly BooleanViewModel _isSelecting;
        readonly BooleanViewModel _isRenaming;
        bool _isSelected;
        readonly ChangedEventSource _changedEventSource;

        public NoteViewModel(ISafeCommandFactory safeCommandFactory, ChangedEventSource changedEventSource, ProcessState processState, LocalNote note, BooleanViewModel isSelecting, BooleanViewModel isRenaming, bool isItemChecked, Action<Guid> openAction, Func<LocalNote, Task<DialogResult<LocalNote>>> renameFunc)
        {
            _changedEventSource = changedEventSource;
            _note = note;
            _openAction = openAction;
            _renameFunc = renameFunc;
            _isSelecting = isSelecting;
            _isRenaming = isRenaming;
            IsItemChecked = isItemChecked;

            ClickCommand = safeCommandFactory.FromAsyncHandler(processState, ExecuteAsync);
        }

        /// <summary>
        /// The renaming flag is read at click time, so flipping it on the shared instance switches
        /// later clicks between rename and open without rebuilding the item.
        /// </summary>
        private async Task ExecuteAsync()
        {
            if (_isRenaming.Value)
            {
                await RenameAsync();
            }
            else
            {
                Open();
            }
        }

        private async Task RenameAsync()
        {
            // A DialogAbortedException from the rename delegate is swallowed, so an aborted dialog
            // ends the command quietly, the same way a cancel does.
            try
            {
                var result = await _renameFunc(_note);
                // A cancelled dialog leaves the current note and its title unchanged.
                if (result.IsCancelled)
                {
                    return;
                }

                Note = result.Data;
                OnPropertyChanged(nameof(Title));                
            }
            catch (DialogAbortedException)
            {
            }
        }

        private void Open()
        {
            // Passes only the note's local id, so the open action must resolve the note itself.
            _openAction(_note.LocalId);
        }

        #region INoteViewModel members
        public string Title
        {
            get { return _note.Name; }
        }

        public Guid Id { get { return _note.LocalId; } }

        public bool IsItemChecked { get; }

        LocalNote _note;

        /// <summary>
        /// A private, setter-only property and the only path that replaces the held note; it raises
        /// Title and Id so that bindings re-read both.
        /// </summary>
        LocalNote Note
        {
            set
            {
                _note = value;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Id));
            }
        }
        #endregion

        #region ISelectableViewModel members
        public IBooleanViewModel IsSelecting { get { return _isSelecting; } }
        public bool CanSelecting { get { return true; } }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // SetProperty returns true only when the value actually changes, so assigning the
                // same value twice notifies the event source once; a null event source is skipped.
                var isChanged = SetProperty(ref _isSelected, value);
                if (isChanged)
                {
                    _changedEventSource?.NotifyChanged();
                }
            }
        }
        #endregion

        #region IClickableViewModel members
        public ICommand ClickCommand { get; }
        #endregion
    }
}
