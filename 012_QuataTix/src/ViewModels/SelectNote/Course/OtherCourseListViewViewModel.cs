/*
 * Page content for the other-courses list that builds and owns an
 * OtherCourseGroupViewModelCollection. It creates the empty-message holder and LoadingState that
 * the collection writes to, and it passes the caller's processState, session, note proxy and
 * select function through to it. Its title comes from the resource string, and its header, message
 * and delete members return fixed false, empty or null values. DisposeAsync forwards to the
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseListViewViewModel : IListPageContentViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();
        private readonly OtherCourseGroupViewModelCollection _itemGroups;

        public OtherCourseListViewViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            IUserSession userSession,
            ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            // The same StringViewModel is given to the collection, which writes the empty or error
            // text into it, and is exposed here for binding.
            var emptyMessage = new StringViewModel();
            this.EmptyMessage = emptyMessage;
            // This must be created before the collection, because the collection's constructor
            // starts loading right away and calls BeginProcessing on it.
            this.LoadingState = new ProcessState();
            // Constructing the collection also starts the course load, so this view model begins
            // fetching as soon as it exists.
            _itemGroups = new OtherCourseGroupViewModelCollection(resourceLoader, safeCommandFactory, this.LoadingState, processState, emptyMessage, userSession, currentNote, selectFunc, isCourseOnly);
        }

        public string Title
        {
            get { return _resourceLoader.GetString("Code_OtherCourses"); }
        }

        public string Subtitle
        {
            get { return string.Empty; }
        }

        public bool HasMessage
        {
            get { return false; }
        }

        public string Message
        {
            get { return string.Empty; }
        }

        public IStringViewModel EmptyMessage { get; }

        public bool HasHeaderButton
        {
            get { return false; }
        }

        public string HeaderButtonText
        {
            get { return string.Empty; }
        }

        public ICommand HeaderButtonClickCommand
        {
            get { return null; }
        }

        public ICommand ItemDeleteCommand
        {
            get { return null; }
        }

        public IEnumerable<IListItemGroupViewModel> ItemGroups
        {
            // This returns the live collection, so the items cleared and added during loading
            // reach bindings through its change notifications.
            get { return _itemGroups; }
        }

        public ProcessState LoadingState { get; }

        public async Task DisposeAsync()
        {
            // Completes only after the collection has cancelled its load and waited for it to end.
            await _itemGroups.DisposeAsync();
        }
    }
}
