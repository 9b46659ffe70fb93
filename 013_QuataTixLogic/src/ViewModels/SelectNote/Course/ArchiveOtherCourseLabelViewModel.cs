/*
 * A single list entry for the other-courses archive of one year. Clicking runs the supplied
 * navigate callback with that year through a command built from the shared ProcessState. It reads
 * as checked only while the opened note is archived, not owned, and its course creation year
 * equals this entry's year. Its text comes from resources, it reports that it is not a command and
 * that it leads onward, and selection starts as false.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOtherCourseLabelViewModel : IListItemViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly string _year;
        private readonly Func<string, Task> _navigateFunc;

        public ArchiveOtherCourseLabelViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, ICurrentNoteProxy currentNote, string year, Func<string, Task> navigateFunc)
        {
            this.IsSelecting = BooleanViewModel.FalseValue;
            this._resourceLoader = resourceLoader;
            this._currentNote = currentNote;
            this._year = year;
            this._navigateFunc = navigateFunc;
            // SelectAsync only awaits the navigate callback with the stored year, so the
            // navigation target is decided by the caller.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, () => this.SelectAsync());
        }

        private async Task SelectAsync()
        {
            await this._navigateFunc(this._year);
        }

        public ICommand ClickCommand { get; private set; }

        public string ItemText
        {
            get { return this._resourceLoader.GetString("Code_OtherCourses"); }
        }

        public string ItemSubText { get; private set; }

        public bool IsCommand
        {
            get { return false; }
        }

        public bool IsItemChecked
        {
            get
            {
                // Returning early keeps GetView from being called when no note is open.
                if (!this._currentNote.IsOpened)
                {
                    return false;
                }
                var currentView = this._currentNote.GetView();
                // Owned notes and non-archived notes never mark this entry, whatever their year.
                if (!currentView.IsArchive || currentView.IsOwn)
                {
                    return false;
                }
                var currentYear = currentView.GetCourseCreationYear();
                // Plain string equality, so the years must match exactly as text.
                return this._year == currentYear;
            }
        }

        public bool HasNext
        {
            get { return true; }
        }

        public IBooleanViewModel IsSelecting { get; private set; }

        public bool CanSelecting { get; private set; }

        public bool IsSelected { get; set; }
    }
}
