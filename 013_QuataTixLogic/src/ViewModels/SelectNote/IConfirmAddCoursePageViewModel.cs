/*
 * Confirmation page for adding a course: group and subject names, a submit command with its label,
 * and an optional comment flagged by HasComment.
 */
using QuataTix.Logic.ViewModels.Common;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface IConfirmAddCoursePageViewModel : IPageContentViewModel
    {
        string UserGroupName { get; }
        string SubjectName { get; }
        ICommand SubmitCommand { get; }
        string SubmitLabel { get; }
        string Comment { get; }
        bool HasComment { get; }
    }
}
