/*
 * Presents the archive-years list page: it exposes an ArchiveYearGroupViewModelCollection as its
 * item groups and sets every other page member to an empty or disabled value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class ArchiveYearListViewViewModel : IListPageContentViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ArchiveYearGroupViewModelCollection _itemGroups;

        public ArchiveYearListViewViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            IUserSession userSession,
            ICurrentNoteProxy currentNote,
            Func<string, Task> selectFunc)
        {
            _resourceLoader = resourceLoader;
            // The same StringViewModel is handed to the collection, which writes the no-subjects
            // or error text into it; the page reads that text back through EmptyMessage.
            var emptyMessage = new StringViewModel();
            this.EmptyMessage = emptyMessage;
            // Must be set before the collection is built, because the collection's constructor
            // starts loading at once and enters this state.
            this.LoadingState = new ProcessState();
            this.IsSelecting = BooleanViewModel.FalseValue;
            // selectFunc becomes the collection's show-archive-course callback; processState goes
            // to the groups, while the page's own LoadingState tracks only the load.
            _itemGroups = new ArchiveYearGroupViewModelCollection(resourceLoader, safeCommandFactory, this.LoadingState, processState, emptyMessage, userSession, currentNote, selectFunc);
        }

        public IEnumerable<IListItemGroupViewModel> ItemGroups
        {
            get
            {
                // Returns the live collection, so the view sees groups added or replaced by either
                // loading pass.
                return _itemGroups;
            }
        }

        public string Title
        {
            get
            {
                return _resourceLoader.GetString("Code_ArchiveCourses");
            }
        }

        public string Subtitle
        {
            get
            {
                return string.Empty;
            }
        }

        public bool HasMessage
        {
            get
            {
                return false;
            }
        }

        public string Message
        {
            get
            {
                return string.Empty;
            }
        }

        public IStringViewModel EmptyMessage { get; private set; }

        public IBooleanViewModel IsSelecting { get; private set; }

        public bool HasHeaderButton
        {
            get
            {
                return false;
            }
        }

        public string HeaderButtonText
        {
            get
            {
                return string.Empty;
            }
        }

        public ICommand HeaderButtonClickCommand
        {
            get
            {
                // There is no header button, so no command is provided.
                return null;
            }
        }

        public ProcessState LoadingState { get; private set; }

        public async Task DisposeAsync()
        {
            // Cancels the collection's running load and waits for it to stop before the token
            // source is released.
            await _itemGroups.DisposeAsync();
        }
    }
}
