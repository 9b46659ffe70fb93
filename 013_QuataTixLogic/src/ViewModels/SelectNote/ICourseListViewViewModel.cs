/*
 * Describes what a course list view binds to: the read-only course groups, a title, a loading
 * state and an empty flag.
 */
using System.Collections.Generic;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.SelectNote.Course;
using DravoNia.Foundation;
 
namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface ICourseListViewViewModel
    {
        IReadOnlyList<ICourseGroupViewModel> CourseGroups { get; }
        ProcessState LoadingState { get; }
        string Title { get; }
        BooleanViewModel IsEmpty { get; }
    }
}
