/*
 * A clickable course entry that stands for courses outside the user's own list. It does not select
 * a course itself but runs the supplied navigate action. Its Name comes from the resource loader,
 * and IsOpen is read from the current-note proxy each time it is accessed.
 */
using System;
using System.Windows.Input;
using DravoNia.UI.Commands;
using DravoNia.UI.Lite;
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
 
namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseViewModel : ICourseViewModel, IClickableViewData
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Action _navigateAction;
 
        public OtherCourseViewModel(IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            ICurrentNoteProxy currentNote,
            Action navigateAction)
        {
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _navigateAction = navigateAction;
 
            // The command runs Select under the ProcessState passed in by the owning group.
            ClickCommand = safeCommandFactory.FromSyncHandler(processState, Select);
        }
 
        private void Select()
        {
            _navigateAction.Invoke();
        }
 
        #region ICourseViewModel
        public ICommand ClickCommand { get; private set; }
 
        public string Name
        {
            get
            {
                return this._resourceLoader.GetString("Code_OtherCourses");
            }
        }
 
        public bool IsOpen
        {
            get
            {
                // True only when a note is open and it does not belong to one of the user's own
                // courses. For example, an open note in an own course gives false.
                return this._currentNote.IsOpen && !this._currentNote.InOwnCourse;
            }
        }
 
        public bool HasNext
        {
            get
            {
                // Fixed at true, because this entry always leads on through the navigate action.
                return true;
            }
        }
        #endregion
    }
}
