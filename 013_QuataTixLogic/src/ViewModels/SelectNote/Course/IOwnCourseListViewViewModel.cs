/*
 * List page for owned courses, with begin-delete, end-edit and delete commands. Flags show delete
 * availability, deletion in progress and course-adding support.
 */
using QuataTix.Logic.ViewModels.Common;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public interface IOwnCourseListViewViewModel : IListPageContentViewModel
    {
        ICommand BeginDeleteCommand { get; }
        ICommand EndEditCommand { get; }
        ICommand DeleteCommand { get; }
        bool CanDelete { get; }
        bool IsDeleting { get; }
        bool IsCourseAddingSupported { get; }
    }
}
