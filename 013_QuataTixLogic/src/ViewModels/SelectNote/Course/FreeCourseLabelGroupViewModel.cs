/*
 * Presents a course group with an empty title and exactly one course, a FreeCourseLabelViewModel
 * built from all of the constructor's arguments. The list is created once in the constructor and
 * the private setter is not used anywhere else here, so Courses holds that single item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Views;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class FreeCourseLabelGroupViewModel : ICourseGroupViewModel
    {
        public FreeCourseLabelGroupViewModel(
            IResourceLoader resourceLoader,
            DravoNia.UI.Commands.ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc,
            bool hasNext)
        {
            Courses = new List<ICourseViewModel>
            {
                new FreeCourseLabelViewModel(
                    resourceLoader,
                    safeCommandFactory,
                    processState,
                    currentNote,
                    selectFunc, 
                    hasNext)
            };
        }

        public string Title
        {
            // Returns an empty string rather than null, so callers can read the title without a
            // null check.
            get { return System.String.Empty; }
        }


        public IReadOnlyCollection<ICourseViewModel> Courses
        {
            get; private set;
        }
    }
}
