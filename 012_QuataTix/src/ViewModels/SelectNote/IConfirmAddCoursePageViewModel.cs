/*
 * Page content for confirming a course join: group and subject names, a submit command with its
 * label, and an optional comment flagged by HasComment.
 */
using System.Windows.Input;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels.SelectNote
{
    public interface IConfirmAddCoursePageViewModel : IPageContentViewModel
    {
        string UserGroupName { get; }
        string SubjectName { get; }

        // グループの参加
        ICommand SubmitCommand { get; }

        string SubmitLabel { get; }

        string Comment { get; }

        bool HasComment { get; }
    }
}
