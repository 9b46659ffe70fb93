/*
 * Untitled course group holding one archive year view model per supplied year, in enumeration
 * order. Every entry shares the same services and navigation callback.
 */
namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    using System;
    using System.Collections.Generic;
    using DravoNia.Foundation;
    using DravoNia.UI.Commands;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;

    public sealed class ArchiveYearGroupViewModel : ICourseGroupViewModel
    {
        private readonly List<ICourseViewModel> _courses;

        public ArchiveYearGroupViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            ICurrentNoteProxy currentNote,
            IEnumerable<string> years,
            Action<string> navigateAction)
        {
            _courses = new List<ICourseViewModel>();
            // The years are enumerated once, here. An empty sequence gives an empty group, and
            // duplicate years produce duplicate entries because nothing filters them.
            foreach (var year in years)
            {
                _courses.Add(
                    new ArchiveYearViewModel(
                        resourceLoader, safeCommandFactory, processState, currentNote, year, navigateAction));
            }
        }

        public string Title => string.Empty;

        public IReadOnlyCollection<ICourseViewModel> Courses => _courses;
    }
}
