/*
 * Defines the list row that leads to the other-courses list. Its click command awaits the injected
 * navigate callback instead of selecting a course. The row is shown as checked when a note is open
 * that is neither archived nor owned.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseLabelViewModel : IListItemViewModel
    {
        private readonly IResourceLoader _resourceLoader;

        private readonly ICurrentNoteProxy _currentNote;

        private readonly Func<Task> _navigateFunc;

        public OtherCourseLabelViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            ProcessState processState, ICurrentNoteProxy currentNote, Func<Task> navigateFunc, IBooleanViewModel isSelecting)
        {
            IsSelecting = isSelecting;
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _navigateFunc = navigateFunc;
            // The command is bound to the caller's processState and runs _navigateFunc with no
            // argument.
            ClickCommand = safeCommandFactory.FromAsyncHandler(processState, SelectAsync);
        }

        private async Task SelectAsync()
        {
            await _navigateFunc();
        }

        #region ListItemViewModel

        public ICommand ClickCommand { get; private set; }

        public string ItemText
        {
            get { return _resourceLoader.GetString("Code_OtherCourses"); }
        }

        public string ItemSubText { get; private set; }

        public bool IsCommand
        {
            get { return false; }
        }

        public bool IsItemChecked
        {
            get
            {
                // When no note is open the row is unchecked, and GetView is only reached after
                // this test passes.
                if (!_currentNote.IsOpened)
                {
                    return false;
                }
                var note = _currentNote.GetView();
                // For example, an open note with IsArchive false and IsOwn false gives true, while
                // an owned note or an archived note gives false.
                return !note.IsArchive && !note.IsOwn;
            }
        }

        public bool HasNext
        {
            // The row always reports a next level, matching its navigation role.
            get { return true; }
        }

        public IBooleanViewModel IsSelecting { get; private set; }

        public bool CanSelecting
        {
            get { return false; }
        }

        public bool IsSelected { get; set; }

        #endregion
    }
}
