/*
 * A fixed course group that holds exactly one OtherCourseViewModel and has no title. The
 * constructor hands all its arguments to that single entry, so clicking it runs the given navigate
 * action. OwnCourseGroupCollection adds this group only for teachers.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using DravoNia.UI.Commands;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Local.Views;
using Faye;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Lite;
namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseGroupViewModel : ICourseGroupViewModel
    {
        private readonly List<ICourseViewModel> _courses;
        public OtherCourseGroupViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Action navigateAction)
        {
            var course = new OtherCourseViewModel(
                resourceLoader: resourceLoader, 
                safeCommandFactory : safeCommandFactory, 
                processState : processState, 
                currentNote: currentNote,
                navigateAction:navigateAction);
 
            // The list is built once and never changed, so Courses always returns the same single
            // item.
            _courses = new List<ICourseViewModel> { course };
        }
 
        #region ICourseGroupViewModel
        public string Title
        {
            // Returns an empty string rather than null, so callers can use the title without a
            // null check.
            get { return string.Empty; }
        }
 
        public IReadOnlyCollection<ICourseViewModel> Courses
        {
            get { return _courses; }

        }
        #endregion
    }
}
