/*
 * A list-item view model for one locally stored note. Its click command renames the note through a
 * supplied dialog function or opens it through a supplied callback, depending on a shared renaming
 * flag. A completed rename replaces the held note and raises change notifications so bound titles
 * refresh. Selection changes are forwarded to a shared change source.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Exceptions;
using Prism.Mvvm;

namespace QuataTix.ViewModels.SelectNote.Note
{
    public sealed class NoteViewModel : BindableBase, INoteViewModel
    {
        private readonly ChangedEventSource _changedEventSource;
        private readonly Action<Guid> _openAction;
        private readonly Func<Models.Local.Entities.LocalNote, Task<DialogResult<Models.Local.Entities.LocalNote>>> _renameFunc;
        /// <summary>
        /// Shared flag that is read on every click, so flipping it switches items between renaming
        /// and opening without rebuilding them.
        /// </summary>
        private readonly BooleanViewModel _isRenaming;
        private bool _isSelected;
        private Models.Local.Entities.LocalNote _note;

        public NoteViewModel(
            ISafeCommandFactory safeCommandFactory,
            ChangedEventSource changedEventSource,
            ProcessState processState,
            Models.Local.Entities.LocalNote note,
            BooleanViewModel isRenaming,
            bool isItemChecked,
            Action<Guid> openAction,
            Func<Models.Local.Entities.LocalNote, Task<DialogResult<Models.Local.Entities.LocalNote>>> renameFunc)
        {
            _changedEventSource = changedEventSource;
            _note = note;
            _openAction = openAction;
            _renameFunc = renameFunc;
            _isRenaming = isRenaming;
            IsItemChecked = isItemChecked;

            // The command is built from the factory with the given process state; the choice
            // between rename and open happens inside ExecuteAsync.
            ClickCommand = safeCommandFactory.FromAsyncHandler(processState, ExecuteAsync);
        }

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
            try
            {
                var result = await _renameFunc(_note);
                // A cancelled dialog leaves the current note and title untouched.
                if (result.IsCancelled) return;

                Note = result.Data;
                OnPropertyChanged(nameof(Title));
            }
            catch (IncompatibleNoteFormatException ex)
            {
                // The format error is rethrown as a rename-specific exception, with the original
                // kept as the inner exception.
                throw new CannotRenameNoteWithNewerFormatException(ex.Message, ex);
            }
            catch (DialogAbortedException)
            {
            }
        }

        private void Open()
        {
            _openAction(_note.LocalId);
        }

        public string Title => _note.Name;

        public Guid Id => _note.LocalId;

        public bool IsItemChecked { get; }

        /// <summary>
        /// Write-only, so that replacing the note always raises Title and Id notifications
        /// together.
        /// </summary>
        private Models.Local.Entities.LocalNote Note
        {
            set
            {
                _note = value;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Id));
            }
        }

        public bool IsEnabled(CompatListViewMode mode) => true;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // SetProperty returns true only when the value actually changes, so repeated
                // assignments of the same value do not notify the change source.
                if (SetProperty(ref _isSelected, value))
                {
                    _changedEventSource?.NotifyChanged();
                }
            }
        }

        public ICommand ClickCommand { get; }
    }
}
