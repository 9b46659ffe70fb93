/*
 * List page content for courses, with an IsEditing flag, delete and end-edit commands, and a flag
 * for whether adding a course is supported.
 */
using QuataTix.ViewModels.Common;
using System.Windows.Input;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public interface IOwnCourseListViewViewModel : IListPageContentViewModel
    {
        bool IsEditing { get; }

        // コース削除を開始する。
        ICommand BeginDeleteCommand { get; }

        // コース削除を終了する。
        ICommand EndEditCommand { get; }

        bool IsCourseAddingSupported { get; }
    }
}
