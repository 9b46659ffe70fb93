/*
 * Represents the archive-courses row of a course list. Its text comes from the resource loader,
 * and its checkmark reflects whether the currently opened note's view is an archive. Clicking it
 * runs the navigateFunc delegate through a command built with the shared ProcessState. HasNext is
 * true, so the row leads onward rather than acting in place.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class ArchiveCourseLabelViewModel : IListItemViewModel
    {
        readonly IResourceLoader _resourceLoader;
        readonly ICurrentNoteProxy _currentNote;
        readonly Func<Task> _navigateFunc;

        public ArchiveCourseLabelViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, Func<Task> navigateFunc, IBooleanViewModel isSelecting)
        {
            IsSelecting = isSelecting;
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _navigateFunc = navigateFunc;

            ClickCommand = safeCommandFactory.FromAsyncHandler(processState, SelectAsync);
        }

        private async Task SelectAsync()
        {
            await _navigateFunc();
        }

        #region IHasListItem
        public ICommand ClickCommand { get; private set; }

        /// <summary>
        /// The localized string is looked up on each read, not cached.
        /// </summary>
        public string ItemText { get { return _resourceLoader.GetString("Code_ArchiveCourses"); } }

        public string ItemSubText { get; private set; }

        public bool IsCommand { get { return false; } }

        /// <summary>
        /// Recomputed on every read. When no note is opened it returns false without calling
        /// GetView, so GetView is reached only while IsOpened is true.
        /// </summary>
        public bool IsItemChecked
        {
            get
            {
                if (_currentNote.IsOpened == false)
                {
                    return false;
                }
                return _currentNote.GetView().IsArchive;
            }
        }

        public bool HasNext { get { return true; } }
        /// <summary>
        /// Assigned once from the constructor argument, so the selection flag is the caller's
        /// instance and not one owned here.
        /// </summary>
        public IBooleanViewModel IsSelecting { get; private set; }
        public bool CanSelecting { get { return false; } }
        public bool IsSelected { get; set; }
        #endregion
    }
}
