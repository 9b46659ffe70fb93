/*
 * Dialog driving the trial school entry through PageIndex with next, back, cancel and register
 * commands. It also has button visibility flags, country and state views with list commands,
 * per-page error highlights, and separate process and registering states.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using WUXD = Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.Trial
{
    public interface ITrialSchoolEntryViewViewModel : IDialogSource
    {
        ProcessState ProcessState { get; }
        ICommand CancelCommand { get; }
        ICommand NextCommand { get; }
        ICommand BackCommand { get; }
        ICommand RegisterCommand { get; }
        ICommand ListCountriesCommand { get; }
        ICommand ListStatesCommand { get; }
        int PageIndex { get; }
        /// <summary>
        /// The form data bound by both pages.
        /// </summary>
        ITrialSchoolEntryViewModel Entry { get; }
        bool IsVisibleCancelButton { get; }
        bool IsVisibleBackButton { get; }
        bool IsVisibleNextButton { get; }
        WUXD.ICollectionView CoutriesView { get; }
        WUXD.ICollectionView StatesView { get; }
        bool HighlightFirstPageError { get; }
        bool HighlightSecondPageError { get; }
        ProcessState RegisteringState { get; }
    }
}
