/*
 * Builds one selectable list row for the free course, using a course view from
 * LocalDatabaseQueryExtension.CreateFreeCourseView. When the row is clicked, its command passes
 * that course view to the injected select callback. Its checked state asks the current-note proxy
 * whether that course's LocalCourseId is the current course. Its text, sub-text and flags do not
 * depend on the course data.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class FreeCourseLabelViewModel : IListItemViewModel
    {
        private readonly LocalCourseView _course;

        private readonly IResourceLoader _resourceLoader;

        private readonly ICurrentNoteProxy _currentNote;

        private readonly Func<LocalCourseView, Task> _selectFunc;

        private readonly bool _hasNext;

        public FreeCourseLabelViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            ProcessState processState, ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc, bool hasNext,
            IBooleanViewModel isSelecting)
        {
            IsSelecting = isSelecting;
            // The course view is created once per row, so the click and the checked test both use
            // the same LocalCourseId.
            _course = LocalDatabaseQueryExtension.CreateFreeCourseView();
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _hasNext = hasNext;
            // The command wraps SelectAsync and is bound to the shared processState passed in by
            // the caller.
            ClickCommand = safeCommandFactory.FromAsyncHandler(processState, SelectAsync);
        }

        private async Task SelectAsync()
        {
            await _selectFunc(_course);
        }

        #region ListItemViewModel

        public string ItemText
        {
            get { return _resourceLoader.GetString("Code_FreeCourse"); }
        }

        /// <summary>
        /// The constructor does not assign this, so it stays null.
        /// </summary>
        public string ItemSubText { get; private set; }

        public bool IsCommand
        {
            get { return false; }
        }

        public bool IsItemChecked
        {
            // This is read live on every access and not cached, so it follows whichever course is
            // current when read; this class raises no change notification for it.
            get { return _currentNote.IsCurrentCourse(_course.LocalCourseId); }
        }

        public ICommand ClickCommand { get; private set; }

        public bool HasNext
        {
            get { return _hasNext; }
        }

        public IBooleanViewModel IsSelecting { get; private set; }

        public bool CanSelecting
        {
            get { return false; }
        }

        public bool IsSelected { get; set; }

        #endregion
    }
}
