/*
 * Wraps the free course as a course group holding exactly one entry, so it fits beside other
 * groups wherever ICourseGroupViewModel lists are shown. The constructor passes every argument
 * unchanged to a single FreeCourseViewModel, and the group title is always an empty string.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using DravoNia.UI.Commands;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.ViewModels.Notes;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class FreeCourseGroupViewModel : ICourseGroupViewModel
    {
        public FreeCourseGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<LocalCourseView, System.Threading.Tasks.Task> selectFunc, bool hasNext)
        {
            // The list is built once here, and the setter is private, so the group's contents
            // never change after construction.
            this.Courses = new List<ICourseViewModel>
                                {
                                    new FreeCourseViewModel(resourceLoader, safeCommandFactory, processState, currentNote, selectFunc, hasNext)
                                };
        }

        public string Title
        {
            get { return string.Empty; }
        }

        public System.Collections.Generic.IReadOnlyCollection<ICourseViewModel> Courses { get; private set; }
    }
}
