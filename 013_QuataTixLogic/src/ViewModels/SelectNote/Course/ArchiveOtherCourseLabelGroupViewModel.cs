/*
 * Untitled course group holding a single archive-other-course label for one year. It passes the
 * services straight through and wraps the caller's synchronous navigation callback so that it
 * returns a task.
 */
namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using DravoNia.UI.Commands;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;

    public sealed class ArchiveOtherCourseLabelGroupViewModel : ICourseGroupViewModel
    {
        private readonly List<ICourseViewModel> _courses;

        public ArchiveOtherCourseLabelGroupViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            ICurrentNoteProxy currentNote,
            string year,
            Action<string> navigateAction)
        {
            // The label takes a task-returning callback. The lambda runs navigateAction with the
            // year it receives and returns an already-completed true. Because the lambda is not
            // async, an exception from navigateAction is thrown directly instead of being stored
            // in the task.
            var archiveOtherCourse =
                new ArchiveOtherCourseLabelViewModel(
                    resourceLoader, safeCommandFactory, processState, currentNote, year,
                    y => { navigateAction(y); return Task.FromResult(true); });
            _courses = new List<ICourseViewModel> { archiveOtherCourse };
        }

        public string Title => string.Empty;

        public IReadOnlyCollection<ICourseViewModel> Courses => _courses;
    }
}
