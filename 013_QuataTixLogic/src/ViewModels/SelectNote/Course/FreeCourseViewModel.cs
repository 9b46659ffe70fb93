/*
 * Represents the free course as one clickable entry in course selection. The constructor builds
 * the course view itself, and the click command, made by the safe command factory and tied to the
 * shared ProcessState, passes that view to the caller's selectFunc. Name and IsOpen are computed
 * on each read, from the resource loader and the current-note proxy.
 */
using System;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI.Commands;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.ViewModels.Notes;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class FreeCourseViewModel : ICourseViewModel, IClickableViewData
    {
        private readonly LocalCourseView _course;
        private readonly IResourceLoader _resourceLoader;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<LocalCourseView, System.Threading.Tasks.Task> _selectFunc;
        private readonly bool _hasNext;

        public FreeCourseViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<LocalCourseView, System.Threading.Tasks.Task> selectFunc, bool hasNext)
        {
			// Built here rather than passed in, so each instance holds its own free course view.
			_course = LocalDatabaseQueryExtension.CreateFreeCourseView();
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _hasNext = hasNext;

            this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, SelectAsync);
        }

        private async System.Threading.Tasks.Task SelectAsync()
        {
            await _selectFunc.Invoke(_course);
        }

        public string Name
        {
            get { return _resourceLoader.GetString("Code_FreeCourse"); }
        }

        public bool IsOpen
        {
            // Not cached: each read asks the proxy again, so the value follows the current course
            // whenever a binding re-reads it.
            get { return _currentNote.IsCurrentCourse(_course.LocalCourseId); }
        }

        public ICommand ClickCommand { get; private set; }

        public bool HasNext
        {
            get { return _hasNext; }
        }
    }
}
