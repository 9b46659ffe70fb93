/*
 * A view model for a trial school registration dialog. The dialog has three wizard pages and two
 * extra pages for picking a country or a state. PageIndex drives which buttons are visible. Next
 * checks the fields of the current page before moving on, and on the second page it also asks the
 * service about the school ID. Back returns from a picker page to the first page after copying the
 * chosen item into the entry. Register works only on the last page: it creates the school, shows a
 * success message and builds a credential from the entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.UI.Xaml.Data;


namespace QuataTix.Logic.ViewModels.Trial
{
	public class TrialSchoolEntryViewViewModel : DialogSource<Credential>, ITrialSchoolEntryViewViewModel
	{
		/// <summary>
		/// Indices 0 to 2 are the wizard steps. Indices 3 and 4 are picker pages reached from the
		/// first page, outside the 0 to 2 range that Next and Back step through.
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


		private readonly IResourceLoader _resourceLoader;
		private readonly IMessageDialogService _messageDialogService;
		private readonly ITrialSchoolEntryService _schoolEntryService;
		private readonly CollectionViewSource _countrieSource;
		private readonly CollectionViewSource _statesSource;
		private readonly TrialSchoolEntryViewModel _entry;
		private int _pageIndex;
		/// <summary>
		/// Both flags start false and are set only when Next is pressed on their page, so errors
		/// are highlighted only after an attempt to move on.
		/// </summary>
		private bool _highlightFirstPageError;
		private bool _highlightSecondPageError;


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
			get
			{
				return _pageIndex;
			}
			private set
			{
				// SetProperty returns true only when the value changes, and only then are the
				// button visibility properties raised again, because they are computed from
				// PageIndex.
				if (SetProperty(ref _pageIndex, value))
				{
					OnPropertyChanged("IsVisibleCancelButton");
					OnPropertyChanged("IsVisibleBackButton");
					OnPropertyChanged("IsVisibleNextButton");
				}
			}
		}

		public bool IsVisibleCancelButton
		{
			get
			{
				// Cancel shows only on page 0, and Back shows on every other page, including the
				// pickers at 3 and 4.
				return PageIndex <= NavigationMap.FirstPageIndex;
			}
		}

		public bool IsVisibleBackButton
		{
			get
			{
				return PageIndex > NavigationMap.FirstPageIndex;
			}
		}

		public bool IsVisibleNextButton
		{
			get
			{
				// Next shows on pages 0 and 1 only, so it is hidden on the last page and on both
				// picker pages (3 and 4 are greater than 1).
				return PageIndex <= NavigationMap.SecondPageIndex;
			}
		}

		public ICollectionView CoutriesView
		{
			get
			{
				return _countrieSource.View;
			}
		}

		public ICollectionView StatesView
		{
			get
			{
				return _statesSource.View;
			}
		}

		public ITrialSchoolEntryViewModel Entry
		{
			get
			{
				return _entry;
			}
		}

		public bool HighlightFirstPageError
		{
			get
			{
				return _highlightFirstPageError;
			}
			private set
			{
				SetProperty(ref _highlightFirstPageError, value);
			}
		}

		public bool HighlightSecondPageError
		{
			get
			{
				return _highlightSecondPageError;
			}
			private set
			{
				SetProperty(ref _highlightSecondPageError, value);
			}
		}


		public TrialSchoolEntryViewViewModel(ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader, IMessageDialogService messageDialogService, ITrialSchoolEntryService schoolEntryService, ProcessState showProgressState)
		{
			_resourceLoader = resourceLoader;
			_messageDialogService = messageDialogService;
			_schoolEntryService = schoolEntryService;
			this.ProcessState = new ProcessState();
			this.RegisteringState = new ProcessState();
			// All six commands share this one composite state, which wraps this dialog's own
			// ProcessState together with the caller's showProgressState.
			var compositeProgressProcessState = new ProgressProcessState(this.ProcessState, showProgressState);

			{
				var command = safeCommandFactory.FromSyncHandler(compositeProgressProcessState, base.Cancel);
				CancelCommand = command;
			}
			{
				var command = safeCommandFactory.FromAsyncHandler(compositeProgressProcessState, NextAsync);
				NextCommand = command;
			}
			{
				var command = safeCommandFactory.FromSyncHandler(compositeProgressProcessState, Back);
				BackCommand = command;
			}
			{
				var command = safeCommandFactory.FromAsyncHandler(compositeProgressProcessState, RegisterAsync);
				RegisterCommand = command;
			}
			{
				var command = safeCommandFactory.FromSyncHandler(compositeProgressProcessState, GoToCountryPage);
				ListCountriesCommand = command;
			}
			{
				var command = safeCommandFactory.FromSyncHandler(compositeProgressProcessState, GoToStatesPage);
				ListStatesCommand = command;
			}

			_entry = new TrialSchoolEntryViewModel();

			var countries = CountryInfo.GetCountries();
			_countrieSource = new CollectionViewSource { Source = countries };

			var states = StateInfo.GetStates();
			_statesSource = new CollectionViewSource { Source = states };
		}


		private void Clear()
		{
			_entry.Clear();

			CountryInfo country;
			// After the entry is cleared, the country list's current item is moved to the entry's
			// country code, but only when that code matches a known country. The state list is not
			// moved here.
			if (CountryInfo.TryGetCountry(_entry.CountryCode, out country))
			{
				_countrieSource.View.MoveCurrentTo(country);
			}

			this.PageIndex = NavigationMap.FirstPageIndex;
			this.HighlightFirstPageError = false;
			this.HighlightSecondPageError = false;
		}


		public async Task<DialogResult<Credential>> ShowAsync()
		{
			// Clear is handed to the base dialog call as its reset step.
			var result = await base.ShowDialogAsync(Clear);
			return result;
		}


		private async Task RegisterAsync()
		{
			// Register does nothing unless the dialog is on the last wizard page.
			if (this.PageIndex != NavigationMap.LastPageIndex)
			{
				return;
			}

			await base.SubmitAsync(cancellationToken =>
			{
				// The entry is converted inside the delegate, so it captures the values as they
				// are when the submit runs.
				var entry = _entry.ToRemoteEntry();
				return RegisterSchoolAsync(entry, cancellationToken);
			});
		}

		private void Back()
		{
			// A null selection leaves the stored code as it was, and the page still returns to 0
			// rather than stepping back by one.
			if (this.PageIndex == NavigationMap.CountryPageIndex)
			{
				var current = _countrieSource.View.CurrentItem as CountryInfo;
				if (current != null)
				{
					_entry.CountryCode = current.Code;
				}
				PageIndex = NavigationMap.FirstPageIndex;
				return;
			}
			if (this.PageIndex == NavigationMap.StatePageIndex)
			{
				var current = _statesSource.View.CurrentItem as StateInfo;
				if (current != null)
				{
					_entry.StateCode = current.Code;
				}
				PageIndex = NavigationMap.FirstPageIndex;
				return;
			}
			if (this.PageIndex == NavigationMap.SecondPageIndex)
			{
				HighlightSecondPageError = false;
			}		
			// On wizard pages Back steps back one page, with a floor of 0. For example, from 2 it
			// goes to 1, and from 1 it goes to 0 after clearing the second page's highlight.
			PageIndex = Math.Max(NavigationMap.FirstPageIndex, this.PageIndex - 1);
		}


		private async Task NextAsync()
		{
			if (this.PageIndex == NavigationMap.FirstPageIndex)
			{
				// The highlight is set before validation, so it stays on even when validation
				// passes.
				this.HighlightFirstPageError = true;
				var propertyNames = new string[] { "FirstName", "LastName", "MailAddress", "SchoolPhoneNumber", "CountryCode", "StateCode" };
				if (!_entry.ValidateProperties(propertyNames))
				{
					// ValidateName runs only when validation fails, before the exception is
					// thrown.
					_entry.ValidateName();
					// Throwing here ends the method before PageIndex can advance.
					throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
				}
			}
			else if (this.PageIndex == NavigationMap.SecondPageIndex)
			{
				this.HighlightSecondPageError = true;
				var names = new string[] { "SchoolName", "SchoolId", "Password", "StudentPassword" };
				if (!_entry.ValidateProperties(names))
				{
					throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
				}
				// 学校IDがすでに使われているかを確認。
				var alreadyInUse = await _schoolEntryService.IsAvailableSchoolIdAsync(_entry.SchoolId, CancellationToken.None);
				// A true result from the service is treated as the ID being taken: the error is
				// attached to the SchoolId property and then thrown.
				if (alreadyInUse)
				{
					// 学校IDはすでに使われています
					_entry.AddPropertyError("SchoolId", _resourceLoader.GetString("Code_SchoolIdIsAlreadyInUse"));
					throw new Exception(_resourceLoader.GetString("Code_SchoolIdIsAlreadyInUse"));
				}
			}
			else
			{
				// On page 2 and on the picker pages, Next changes nothing.
				return;
			}
			// From page 0 this moves to 1, and from page 1 it moves to 2. Math.Min keeps the index
			// at 2 or below.
			this.PageIndex = Math.Min(NavigationMap.LastPageIndex, this.PageIndex + 1);
		}

		private async Task<Credential> RegisterSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken)
		{
			// 処理開始
			using (RegisteringState.BeginProcessing())
			{
				await _schoolEntryService.CreateTrialSchoolAsync(entry, cancellationToken);
			}

			// 処理終了
			var commands = new List<ResourceDialogCommand>();
			commands.Add(new ResourceDialogCommand { Label = new ResourceStringResolver("Code_Ok") });
			// The message text uses the mail address from the editable entry, not from the
			// converted remote entry.
			await _messageDialogService.ShowResourceAsync(
				new ResourceStringResolver("Code_MessageOnSucceededToCreateSchool", _entry.MailAddress),
				new ResourceStringResolver("Code_TitleOnSucceededToCreateSchool"),
				commands);

			// 作成完了。
			var credential = new Credential(new SignInId("t01", entry.SchoolId), SecretText.FromClearText(entry.Password));
			return credential;
		}


		/// <summary>
		/// Opening a picker only changes the page. Copying the selection into the entry happens in
		/// Back.
		/// </summary>
		private void GoToStatesPage()
		{
			this.PageIndex = NavigationMap.StatePageIndex;
		}

		private void GoToCountryPage()
		{
			this.PageIndex = NavigationMap.CountryPageIndex;
		}
	}
}
