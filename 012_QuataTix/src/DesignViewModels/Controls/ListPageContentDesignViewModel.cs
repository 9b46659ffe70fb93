/*
 * Fills a list page with three sample groups and constant texts. A header button is reported with
 * its label, but the header-button and delete commands are null. ViewMode, EmptyMessage,
 * LoadingState and ItemGroups are created once per instance and then stay the same object.
 */
using QuataTix.ViewModels.Common;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ListPageContentDesignViewModel : IListPageContentViewModel
    {
        /// <summary>
        /// A new instance per page object, so two pages never share a view mode.
        /// </summary>
        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

        /// <summary>
        /// A real StringViewModel rather than null, so empty-message bindings have a source.
        /// </summary>
        public IStringViewModel EmptyMessage { get; } = new StringViewModel();


        public ListPageContentDesignViewModel()
        {
            // LoadingState is get-only, so it can only be created here. It stays at the
            // ProcessState default.
            this.LoadingState = new ProcessState();

            // Three groups, each of which builds its own four items, so the page shows twelve
            // entries in all.
            this.ItemGroups = new ObservableCollection<IListItemGroupViewModel>()
            {
                new ListItemGroupDesignViewModel() { HeaderText = "Group 1" },
                new ListItemGroupDesignViewModel() { HeaderText = "Group 2" },
                new ListItemGroupDesignViewModel() { HeaderText = "Group 3" },
            };
        }

        /// <summary>
        /// Exposed as IEnumerable, but the object behind it is the ObservableCollection created
        /// above.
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

        /// <summary>
        /// Null like HeaderButtonClickCommand, so neither deleting nor the header button runs
        /// anything.
        /// </summary>
        public ICommand ItemDeleteCommand
        {
            get { return null; }
        }
    }
}
