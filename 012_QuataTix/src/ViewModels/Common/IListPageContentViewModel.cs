/*
 * Extends page content with grouped list items, a view mode and a loading state. It also adds a
 * message for an empty list, an optional header button with its text and command, and a command
 * that deletes an item.
 */
namespace QuataTix.ViewModels.Common
{
    using DravoNia.Compat;
    using System.Collections.Generic;
    using System.Windows.Input;
    using DravoNia.Foundation;
    using DravoNia.UI;

    public interface IListPageContentViewModel : IPageContentViewModel
    {
        BindableCompatListViewMode ViewMode { get; }
        IEnumerable<IListItemGroupViewModel> ItemGroups { get; }
        ProcessState LoadingState { get; }
        IStringViewModel EmptyMessage { get; }
        bool HasHeaderButton { get; }
        string HeaderButtonText { get; }
        ICommand HeaderButtonClickCommand { get; }
        ICommand ItemDeleteCommand { get; }
    }
}
