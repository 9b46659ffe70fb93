/*
 * Contracts for a wizard-style list dialog. A navigation host exposes a stack depth, back and
 * cancel commands, and two page content slots. Page content ranges from plain titled pages with an
 * optional message to item pickers, grouped lists with loading state, and text entry with search
 * suggestions. List items combine click, check, navigation and selection behaviour from shared
 * interfaces and can carry a typed tag.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using System.Collections.Generic;
using System.Windows.Input;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Logic.ViewModels.Common
{

    public interface IListPageNavigationDialogViewModel
    {
        ProcessState ProcessState { get; }
        int StackDepth { get; }
        bool CanGoBack { get; }
        ICommand GoBackCommand { get; }
        ICommand CancelCommand { get; }
        /// <summary>
        /// Two separate content slots are exposed; the contract leaves to the implementation which
        /// page each one holds.
        /// </summary>
        IPageContentViewModel Content1 { get; }
        IPageContentViewModel Content2 { get; }
    }

    /// <summary>
    /// This is common contract for wizard style dialog.
    /// </summary>
    public interface IPageContentViewModel
    {
        string Title { get; }
        string Subtitle { get; }

        bool HasMessage { get; }
        string Message { get; }
    }

    public interface ISelectItemPageViewModel : IPageContentViewModel
    {
        IEnumerable<IListItemViewModel> Items { get; }
    }

    /// <summary>
    /// A content source object.
    /// </summary>
    public interface IListPageContentViewModel : IPageContentViewModel
    {
        IEnumerable<IListItemGroupViewModel> ItemGroups { get; }
        ProcessState LoadingState { get; }
        IStringViewModel EmptyMessage { get; }
        /// <summary>
        /// Selection mode is a boolean view model object rather than a plain bool, and the
        /// empty-list text is likewise a string view model.
        /// </summary>
        IBooleanViewModel IsSelecting { get; }

        bool HasHeaderButton { get; }
        string HeaderButtonText { get; }
        ICommand HeaderButtonClickCommand { get; }
    }

    public interface IListItemGroupViewModel
    {
        string HeaderText { get; }
        IEnumerable<IListItemViewModel> Items { get; }
    }


    public interface IListItemViewModel : IClickableViewModel, ICheckableItemViewModel, INavigationItemViewModel, ISelectableViewModel
    {
        string ItemText { get; }
        string ItemSubText { get; }
        bool IsCommand { get; }
    }

    /// <summary>
    /// TTag is covariant (out), so for reference-type tags an item tagged with a derived type can
    /// be used where a base-typed item is expected.
    /// </summary>
    public interface IListItemViewModel<out TTag> : IListItemViewModel
    {
        TTag Tag { get; }
    }

    public interface ISuggestionPageViewModel : IPageContentViewModel
    {
        string Text { get; set; }
        ICommand SubmitCommand { get; }

        /// <summary>
        /// Returns nothing and takes the search box's suggestion request args, so suggestions are
        /// supplied through those args.
        /// </summary>
        void ProvideSuggestion(SearchBoxSuggestionsRequestedEventArgs args);
    }
}
