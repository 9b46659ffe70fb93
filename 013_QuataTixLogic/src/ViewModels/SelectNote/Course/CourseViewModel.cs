/*
 * Represents one course as a list item. Its text depends on how the list is grouped, and its
 * checked state is asked of the current note on every read. Clicking it hands the course to the
 * select function. IsSelected is separate from the checked state and reports each change to the
 * shared changed-event source.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class CourseViewModel : BindableBase, IListItemViewModel
    {
        private readonly LocalCourseGroupBy _groupBy;
        private readonly LocalCourseView _course;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<LocalCourseView, Task> _selectFunc;
        private readonly bool _hasNext;
        private readonly IBooleanViewModel _isSelecting;
        private readonly IChangedEventSource _changedEventSource;
        private bool _isSelected;

        public CourseViewModel(ISafeCommandFactory safeCommandFactory, ProcessState processState, LocalCourseGroupBy groupBy, LocalCourseView course, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool hasNext, IBooleanViewModel isSelecting, IChangedEventSource changedEventSource)
        {
            _groupBy = groupBy;
            _course = course;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _hasNext = hasNext;
            _isSelecting = isSelecting;
            _changedEventSource = changedEventSource;
            // The click runs SelectAsync through the command factory, with the ProcessState shared
            // by the other items built alongside this one.
            ClickCommand = safeCommandFactory.FromAsyncHandler(processState, SelectAsync);
        }

        private async Task SelectAsync()
        {
            // Passes the stored course itself and does nothing else, so any effect of selecting
            // comes from the function the factory was given.
            await _selectFunc(this.Course);
        }

        public string ItemText
        {
            get
            {
                // Any grouping other than Subject falls back to the subject name, the same as
                // UserGroup.
                switch (_groupBy)
                {
                    // Each grouping shows the other name: grouped by user group, an item shows its
                    // subject; grouped by subject, it shows the user group name.
                    case LocalCourseGroupBy.UserGroup:
                        return this.Course.SubjectName;
                    case LocalCourseGroupBy.Subject:
                        return this.Course.UserGroupName;
                }
                return this.Course.SubjectName;
            }
        }

        public string ItemSubText
        {
            get
            {
                return string.Empty;
            }
        }

        public bool IsCommand
        {
            get
            {
                return false;
            }
        }

        public bool IsItemChecked
        {
            get
            {
                // Computed from the current note on each read; this class raises no change
                // notification for it.
                return _currentNote.IsCurrentCourse(this.Course.LocalCourseId);
            }
        }

        public ICommand ClickCommand { get; private set; }

        public bool HasNext
        {
            get { return _hasNext; }
        }

        public IBooleanViewModel IsSelecting
        {
            get { return _isSelecting; }
        }

        public bool CanSelecting
        {
            get { return true; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // NotifyChanged fires only when the value actually changes, so setting the same value
            // twice notifies once.
            set { if (this.SetProperty(ref _isSelected, value)) { _changedEventSource.NotifyChanged(); } }
        }

        public LocalCourseView Course { get { return _course; } }
    }
}
