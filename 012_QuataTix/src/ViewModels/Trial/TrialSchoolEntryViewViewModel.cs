/*
 * Drives a trial school sign-up dialog made of three wizard steps and two picker pages, for
 * country and for state, all selected by PageIndex. Next validates the current step's fields on
 * the shared entry model and signals failure by throwing an Exception with a localized message.
 * Back returns from a picker page to the first step after copying the picked item into the entry.
 * Register acts only on the last step: it creates the school through the service, shows a success
 * message and returns a Credential. All commands share one progress state, and ShowAsync hands
 * Clear to the dialog base class to reset the entry and navigation.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.Trial
{
    public class TrialSchoolEntryViewViewModel
        : DravoNia.UI.DialogSource<Credential>,
        ITrialSchoolEntryViewViewModel,
        IDialogSource
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        private readonly ITrialSchoolEntryService _schoolEntryService;

        private readonly CollectionViewSource _countrieSource;
        private readonly CollectionViewSource _statesSource;

        private readonly TrialSchoolEntryViewModel _entry;

        private int _pageIndex;

        private bool _highlightFirstPageError;
        private bool _highlightSecondPageError;

        public TrialSchoolEntryViewViewModel(
            ISafeCommandFactory safeCommandFactory,
            IResourceLoader resourceLoader,
            IMessageDialogService messageDialogService,
            ITrialSchoolEntryService schoolEntryService,
            ProcessState showProgressState)
        {
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _schoolEntryService = schoolEntryService;

            this.ProcessState = new ProcessState();
            this.RegisteringState = new ProcessState();

            // Every command is built on this one progress object, which combines the view model's
            // ProcessState with the showProgressState supplied by the caller.
            var progress = new ProgressProcessState(this.ProcessState, showProgressState);

            this.CancelCommand = safeCommandFactory.FromSyncHandler(progress, this.Cancel);
            this.NextCommand = safeCommandFactory.FromAsyncHandler(progress, this.NextAsync);
            this.BackCommand = safeCommandFactory.FromSyncHandler(progress, this.Back);
            this.RegisterCommand = safeCommandFactory.FromAsyncHandler(progress, this.RegisterAsync);
            this.ListCountriesCommand = safeCommandFactory.FromSyncHandler(progress, this.GoToCountryPage);
            this.ListStatesCommand = safeCommandFactory.FromSyncHandler(progress, this.GoToStatesPage);

            var entry = new TrialSchoolEntryViewModel();
            _entry = entry;

            var countries = CountryInfo.GetCountries();
            _countrieSource = new CollectionViewSource() { Source = countries };
            var states = StateInfo.GetStates();
            _statesSource = new CollectionViewSource() { Source = states };
        }

        private void Clear()
        {
            _entry.Clear();

            // After the entry is reset, the country list's current item moves to the entry's
            // country code when that code is known; an unknown code leaves the selection as it
            // was.
            CountryInfo country;
            if (CountryInfo.TryGetCountry(_entry.CountryCode, out country))
            {
                _countrieSource.View.MoveCurrentTo(country);
            }

            this.PageIndex = 0;
            this.HighlightFirstPageError = false;
            this.HighlightSecondPageError = false;
        }

        public async Task<DialogResult<Credential>> ShowAsync()
        {
            // Hands Clear to ShowDialogAsync of the dialog base class and returns whatever result
            // that call produces.
            return await this.ShowDialogAsync(this.Clear);
        }

        /// <summary>
        /// Indices 0 to 2 are the wizard steps; 3 and 4 are the country and state picker pages,
        /// which only the list commands open.
        /// </summary>
        private static class NavigationMap
        {
            public const int WizardPageCount = 3;
            public const int FirstPageIndex = 0;
            public const int SecondPageIndex = 1;
            public const int LastPageIndex = 2;
            public const int CountryPageIndex = 3;
            public const int StatePageIndex = 4;
        }

        public ProcessState RegisteringState { get; private set; }

        public ProcessState ProcessState { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand BackCommand { get; private set; }

        public ICommand NextCommand { get; private set; }

        public ICommand RegisterCommand { get; private set; }

        public ICommand ListCountriesCommand { get; private set; }
        public ICommand ListStatesCommand { get; private set; }

        public int PageIndex
        {
            get { return _pageIndex; }
            private set
            {
                // Button visibility is derived from PageIndex, so each real change re-raises all
                // three visibility properties.
                if (this.SetProperty(ref _pageIndex, value))
                {
                    this.OnPropertyChanged("IsVisibleCancelButton");
                    this.OnPropertyChanged("IsVisibleBackButton");
                    this.OnPropertyChanged("IsVisibleNextButton");
                }
            }
        }

        /// <summary>
        /// Cancel shows only on page 0, Back on every page above 0 including the pickers, and Next
        /// on pages 0 and 1; for example, on page 2 only Back is visible.
        /// </summary>
        public bool IsVisibleCancelButton
        {
            get { return this.PageIndex <= NavigationMap.FirstPageIndex; }
        }

        public bool IsVisibleBackButton
        {
            get { return this.PageIndex > NavigationMap.FirstPageIndex; }
        }

        public bool IsVisibleNextButton
        {
            get { return this.PageIndex <= NavigationMap.SecondPageIndex; }
        }

        public ICollectionView CoutriesView
        {
            get { return _countrieSource.View; }
        }

        public ICollectionView StatesView
        {
            get { return _statesSource.View; }
        }

        public ITrialSchoolEntryViewModel Entry
        {
            get { return _entry; }
        }

        public bool HighlightFirstPageError
        {
            get { return _highlightFirstPageError; }
            private set
            {
                this.SetProperty(ref _highlightFirstPageError, value);
            }
        }

        public bool HighlightSecondPageError
        {
            get { return _highlightSecondPageError; }
            private set
            {
                this.SetProperty(ref _highlightSecondPageError, value);
            }
        }

        private async Task RegisterAsync()
        {
            // Register does nothing on any page but the last.
            if (NavigationMap.LastPageIndex == this.PageIndex)
            {
                await this.SubmitAsync(this.SubmitCoreAsync);
            }
        }

        private void Back()
        {
            // From a picker, the current list item becomes the entry's code when it has the
            // expected type, and navigation always returns to page 0, whichever page was shown
            // before.
            if (this.PageIndex == NavigationMap.CountryPageIndex)
            {
                var country = this._countrieSource.View.CurrentItem as CountryInfo;
                if (country != null)
                {
                    _entry.CountryCode = country.Code;
                }
                this.PageIndex = NavigationMap.FirstPageIndex;
            }
            else if (this.PageIndex == NavigationMap.StatePageIndex)
            {
                var state = this._statesSource.View.CurrentItem as StateInfo;
                if (state != null)
                {
                    _entry.StateCode = state.Code;
                }
                this.PageIndex = NavigationMap.FirstPageIndex;
            }
            else
            {
                // Leaving step 1 turns off its error highlight; step 0's highlight is left as it
                // is.
                if (this.PageIndex == NavigationMap.SecondPageIndex)
                {
                    this.HighlightSecondPageError = false;
                }
                // Clamped at 0, so Back on page 0 stays on page 0, and page 2 goes to page 1.
                this.PageIndex = Math.Max(NavigationMap.FirstPageIndex, this.PageIndex - 1);
            }
        }

        private async Task NextAsync()
        {
            const int LastStepIndex = NavigationMap.LastPageIndex;

            if (this.PageIndex == NavigationMap.FirstPageIndex)
            {
                // The highlight is raised before validation and stays on even after the step
                // passes.
                this.HighlightFirstPageError = true;

                var readyFirstPage = _entry.ValidateProperties(
                    "FirstName", "LastName", "MailAddress", "SchoolPhoneNumber", "CountryCode", "StateCode");
                if(!readyFirstPage)
                {
                    // ValidateName runs only when validation fails; the thrown message is the same
                    // for every invalid field, and PageIndex stays unchanged.
                    _entry.ValidateName();
                    throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
                }
            }
            else if (this.PageIndex == NavigationMap.SecondPageIndex)
            {
                this.HighlightSecondPageError = true;
                var readySecondPage = _entry.ValidateProperties("SchoolName", "SchoolId", "Password", "StudentPassword");
                if (!readySecondPage)
                {
                    throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
                }

                // Runs only after the local fields pass; a true result is treated as the id being
                // taken, which adds a SchoolId error to the entry and throws.
                var exists = await _schoolEntryService.IsAvailableSchoolIdAsync(_entry.SchoolId, CancellationToken.None);
                if (exists)
                {
                    _entry.AddPropertyError("SchoolId", _resourceLoader.GetString("Code_SchoolIdIsAlreadyInUse"));
                    throw new Exception(_resourceLoader.GetString("Code_SchoolIdIsAlreadyInUse"));
                }
            }
            else
            {
                // Next does not move on the last step or on the picker pages.
                return;
            }

            // Reached only from steps 0 and 1, so 0 becomes 1 and 1 becomes 2; Min keeps the index
            // at the last step.
            this.PageIndex = Math.Min(LastStepIndex, this.PageIndex + 1);
        }
        private void GoToStatesPage()
        {
            this.PageIndex = NavigationMap.StatePageIndex;
        }
        private void GoToCountryPage()
        {
            this.PageIndex = NavigationMap.CountryPageIndex;
        }

        private async Task<Credential> SubmitCoreAsync(CancellationToken cancellationToken)
        {
            // The remote entry is built before the request and also supplies the school id and
            // password for the returned credential.
            var schoolEntry = _entry.ToRemoteEntry();

            // RegisteringState is marked busy only around the create call; the using block
            // disposes the processing scope even when the call throws.
            using (var state = this.RegisteringState.BeginProcessing())
            {
                await _schoolEntryService.CreateTrialSchoolAsync(schoolEntry, cancellationToken);
            }

            var succeededDialog = new List<ResourceDialogCommand>();
            succeededDialog.Add(new ResourceDialogCommand()
            {
                Label = new ResourceStringResolver("Code_Ok"),
            });

            // The success message is formatted with the entry's mail address and offers a single
            // OK command; the credential is returned only after this dialog completes.
            await _messageDialogService.ShowResourceAsync(
                new ResourceStringResolver("Code_MessageOnSucceededToCreateSchool", _entry.MailAddress),
                new ResourceStringResolver("Code_TitleOnSucceededToCreateSchool"),
                succeededDialog);

            // The sign-in id pairs the fixed "t01" value with the registered school id, and the
            // password is wrapped from the clear text entered on step 1.
            var loginId = new SignInId("t01", schoolEntry.SchoolId);
            var hashedPassword = SecretText.FromClearText(schoolEntry.Password);

            return new Credential(loginId, hashedPassword);
        }
    }
}
