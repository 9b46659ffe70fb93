/*
 * Supplies a user group selection page with three sample groups of four items each, constant
 * texts, and null commands. ViewMode, EmptyMessage, LoadingState and ItemGroups are created once
 * per instance. Editing is reported as off and a header button is reported as shown.
 */
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SelectUserGroupPageDesignViewModel : ISelectUserGroupPageViewModel
    {
        /// <summary>
        /// Each page instance gets its own view mode and empty message objects.
        /// </summary>
        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();
        /// <summary>
        /// A real StringViewModel, unlike the own-course list, which returns null here.
        /// </summary>
        public IStringViewModel EmptyMessage { get; } = new StringViewModel();



        public SelectUserGroupPageDesignViewModel()
        {
            // Get-only, so this constructor is the only place LoadingState can be set. It stays at
            // the ProcessState default.
            this.LoadingState = new ProcessState();

            // Each of the three groups builds its own four items, so twelve entries are shown.
            this.ItemGroups = new ObservableCollection<IListItemGroupViewModel>()
            {
                new ListItemGroupDesignViewModel() { HeaderText = "Group 1" },
                new ListItemGroupDesignViewModel() { HeaderText = "Group 2" },
                new ListItemGroupDesignViewModel() { HeaderText = "Group 3" },
            };
        }

        /// <summary>
        /// Typed as IEnumerable but holding the ObservableCollection created above.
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
        /// With IsEditing false and both edit commands null, the page stays out of edit mode.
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
        /// Reported as shown with sample text, while its click command is null.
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
            // Null, so deleting an item runs nothing.
            get { return null; }
        }
    }
}
