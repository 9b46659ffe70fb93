/*
 * Implements ITrialSchoolEntryViewViewModel by composing a TrialSchoolEntryDesignViewModel as
 * Entry with two CollectionViewSource objects, one filled from CountryInfo.GetCountries and one
 * from StateInfo.GetStates. Both lists are loaded once in the constructor, and CoutriesView and
 * StatesView return each source's View on every read. Button visibility is fixed to show back and
 * next but not cancel. Commands, page index, error highlights and the other process states stay at
 * their defaults.
 */
using QuataTix.ViewModels.Trial;
using DravoNia.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.UI;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class TrialSchoolEntryViewDesignViewModel: ITrialSchoolEntryViewViewModel
    {
        /// <summary>
        /// Both sources are readonly and assigned only in the constructor, so the two views always
        /// come from the lists loaded there.
        /// </summary>
        private readonly CollectionViewSource _countrieSource;
		private readonly CollectionViewSource _statesSource;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public TrialSchoolEntryViewDesignViewModel()
		{
            DialogEvent = new DialogEvent();
            DialogState = new ProcessState();

			Entry = new TrialSchoolEntryDesignViewModel();
			IsVisibleCancelButton = false;
			IsVisibleBackButton = true;
			IsVisibleNextButton = true;

			// Each list is first placed in a local CollectionViewSource and only then stored in
			// its field, so a field is never left holding a source without its data.
			var countries = CountryInfo.GetCountries();
			var countrieSource = new CollectionViewSource();
			countrieSource.Source = countries;
			_countrieSource = countrieSource;

			var states = StateInfo.GetStates();
			var statesSource = new CollectionViewSource();
			statesSource.Source = states;
			_statesSource = statesSource;
		}

        #region ITrialSchoolEntryViewViewModel メンバ
        public ProcessState ProcessState { get; private set; }

        public ICommand CancelCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand RegisterCommand { get; private set; }
        public int PageIndex { get; private set; }
        public ITrialSchoolEntryViewModel Entry { get; private set; }
        public bool IsVisibleCancelButton { get; private set; }
        public bool IsVisibleBackButton { get; private set; }
        public bool IsVisibleNextButton { get; private set; }
        public ICollectionView CoutriesView { get { return _countrieSource.View; } }
        public ICollectionView StatesView { get { return _statesSource.View; } }
        public bool HighlightFirstPageError { get; private set; }
        public bool HighlightSecondPageError { get; private set; }

        public ProcessState RegisteringState { get; private set; }

		public ICommand ListCountriesCommand { get; private set; }
		public ICommand ListStatesCommand { get; private set; }
		public IDialogEvent DialogEvent { get; private set; }
		public ProcessState DialogState { get; private set; }
		public bool IsEnabled { get; private set; }
		#endregion
    }
}
