/*
 * Fills a list of the user's own courses with three sample groups of four items each and fixed
 * texts. Course adding and a header button are reported as available, but every command is null
 * and editing is off. Compared with the list page placeholder, the empty message and the selection
 * flag return null instead of objects.
 */
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote.Course;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class OwnCourseListViewDesignViewModel : IOwnCourseListViewViewModel
    {
        /// <summary>
        /// A separate BindableCompatListViewMode per instance, left at its defaults.
        /// </summary>
        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

        public OwnCourseListViewDesignViewModel()
        {
            // Created once in the constructor and left at the ProcessState default.
            this.LoadingState = new ProcessState();

            // Each group builds its own four items, so twelve entries are shown in total.
            this.ItemGroups = new ObservableCollection<IListItemGroupViewModel>()
            {
                new ListItemGroupDesignViewModel() { HeaderText = "Group 1" },
                new ListItemGroupDesignViewModel() { HeaderText = "Group 2" },
                new ListItemGroupDesignViewModel() { HeaderText = "Group 3" },
            };
        }

        /// <summary>
        /// Declared as IEnumerable but backed by an ObservableCollection.
        /// </summary>
        public IEnumerable<IListItemGroupViewModel> ItemGroups { get; }

        public ProcessState LoadingState { get; }

        public string Title
        {
            get { return "Title Here"; }
        }

        public string Subtitle
        {
            get { return "Subtitle Here"; }
        }

        public bool HasMessage
        {
            get { return true; }
        }

        public string Message
        {
            get { return "Message Here"; }
        }

        /// <summary>
        /// Returns null, unlike the other list placeholders, which create a StringViewModel;
        /// empty-message bindings get no source.
        /// </summary>
        public IStringViewModel EmptyMessage
        {
            get { return null; }
        }

        /// <summary>
        /// Null, so bindings to IsSelecting have no source. This differs from pages that create
        /// view models for their flags.
        /// </summary>
        public IBooleanViewModel IsSelecting
        {
            get { return null; }
        }


        /// <summary>
        /// IsEditing is false while BeginDeleteCommand and EndEditCommand are null, so no edit mode
        /// can be entered or left.
        /// </summary>
        public bool IsEditing
        {
            get { return false; }
        }

        public ICommand BeginDeleteCommand
        {
            get { return null; }
        }

        public ICommand EndEditCommand
        {
            get { return null; }
        }

        /// <summary>
        /// True, so a course-adding entry is shown even though no command is attached to it.
        /// </summary>
        public bool IsCourseAddingSupported
        {
            get { return true; }
        }

        /// <summary>
        /// The header button is reported as shown with sample text, but HeaderButtonClickCommand
        /// returns null.
        /// </summary>
        public bool HasHeaderButton
        {
            get { return true; }
        }

        public string HeaderButtonText
        {
            get { return "Header Button Here"; }
        }

        public ICommand HeaderButtonClickCommand
        {
            get { return null; }
        }

        public ICommand ItemDeleteCommand
        {
            // Null like every other command on this class.
            get { return null; }
        }
    }
}
