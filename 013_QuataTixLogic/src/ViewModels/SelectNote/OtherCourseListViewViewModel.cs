/*
 * Backs the course list view for other courses. It creates its own loading ProcessState and
 * isEmpty flag and shares them with the OtherCourseGroupCollection it constructs. The view reads
 * those same two objects back through LoadingState and IsEmpty. Disposing this view model disposes
 * the collection.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Commands;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.SelectNote.Course;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System.Threading.Tasks;
 
namespace QuataTix.Logic.ViewModels.SelectNote
{
    public sealed class OtherCourseListViewViewModel : ICourseListViewViewModel, IDisposable
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly OtherCourseGroupCollection _courseGroups;
        private readonly ProcessState _loadingState;
        private readonly BooleanViewModel _isEmpty;
 
        public OtherCourseListViewViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _isEmpty = new BooleanViewModel();
            _loadingState = new ProcessState();
            // Unlike OwnCourseGroupCollection, this collection receives no resource loader and no
            // other-course action.
            _courseGroups = new OtherCourseGroupCollection(safeCommandFactory, _loadingState, processState, _isEmpty, userSession, currentNote, selectFunc, isCourseOnly);
        }
 
        #region ICourseListViewViewModel
        public string Title
        {
            get
            {
                // Uses the same resource key as the other-courses entry, so the list title matches
                // that entry's name.
                return _resourceLoader.GetString("Code_OtherCourses");
            }
        }
 
        public BooleanViewModel IsEmpty
        {
            get
            {
                return _isEmpty;
            }
        }
 
        public IReadOnlyList<ICourseGroupViewModel> CourseGroups
        {
            // The collection itself is returned as the read-only list, not a copy.
            get { return _courseGroups; }
        }
 
        public ProcessState LoadingState
        {
            get { return _loadingState; }
        }
        #endregion
 
        #region IDisposable
        public void Dispose()
        {
            // The collection is created in this class's constructor, so this view model owns it
            // and must dispose it.
            _courseGroups.Dispose();
        }
        #endregion
    }
}
