/*
 * Untitled course group with exactly one entry: an archive label view model built from the same
 * services and the parameterless navigation callback.
 */
namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    using System;
    using System.Collections.Generic;
    using DravoNia.Foundation;
    using DravoNia.UI.Commands;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;

    public sealed class ArchiveCourseLabelGroupViewModel : ICourseGroupViewModel
    {
        private readonly List<ICourseViewModel> _courses;

        public ArchiveCourseLabelGroupViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            ICurrentNoteProxy currentNote,
            Action navigateAction)
        {
            var archiveCourse =
                new ArchiveCourseLabelViewModel(
                    resourceLoader, safeCommandFactory, processState, currentNote, navigateAction);
            // The private list is filled only here, and Courses exposes it as read-only. So the
            // group always reports a single course.
            _courses = new List<ICourseViewModel> { archiveCourse };
        }

        public string Title => string.Empty;

        public IReadOnlyCollection<ICourseViewModel> Courses => _courses;
    }
}
