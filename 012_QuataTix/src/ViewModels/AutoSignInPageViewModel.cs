/*
 * Drives an automatic sign-in page. Navigating to it starts a sign-in attempt with the stored
 * quick-login credentials, and RetryCommand repeats the attempt after clearing the failure state.
 * Each attempt runs through one shared TaskRunner: it checks the client date, signs in, then
 * navigates to "Impersonate" and clears the navigation history. An error other than cancellation
 * sets FailedReason and Failed for the view.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Repositories;
using QuataTix.Services;

namespace QuataTix.ViewModels
{
	public sealed class AutoSignInPageViewModel : ViewModelBase, IAutoSignInPageViewModel
	{
		private readonly IClientDateTimeChecker _clientDateTimeChecker;
		private readonly IQuickLoginSettingsRepository _quickLoginSettingsRepository;
		private readonly IResourceLoader _resourceLoader;
		private readonly INavigationService _navigationService;
		private readonly ProcessState _processState;
		private readonly ProcessState _showProgressState;
		private readonly TaskRunner _serialExecutor;
		private readonly ISignInService _signInService;

		public AutoSignInPageViewModel(
			INavigationService navigationService,
			IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory,
			IQuickLoginSettingsRepository quickLoginSettingsRepository,
			ISignInService signInService,
			IClientDateTimeChecker clientDateTimeChecker)
		{
			_navigationService = navigationService;
			_resourceLoader = resourceLoader;
			_quickLoginSettingsRepository = quickLoginSettingsRepository;
			_signInService = signInService;
			_clientDateTimeChecker = clientDateTimeChecker;
			_processState = new ProcessState();
			_showProgressState = new ProcessState();
			// Every sign-in attempt, whether initial or retry, goes through this one runner, which
			// is constructed with 1.
			_serialExecutor = new TaskRunner(1);

			// The retry command is built over the same two process states that Initialize marks
			// while it runs.
			this.RetryCommand = safeCommandFactory.FromAsyncHandler(
				new ProgressProcessState(_processState, _showProgressState),
				() => this.RetryAsync());
		}

		private async Task RetryAsync()
		{
			// The previous error is cleared before the new attempt, so the view stops showing it
			// while signing in.
			this.Failed = false;
			this.FailedReason = String.Empty;

			await this.SignInAsync();
		}

		public IProcessState ProcessState => _processState;

		public IProcessState ShowProgressState => _showProgressState;

		public bool Failed
		{
			get
			{
				return _failed;
			}
			private set
			{
				this.SetProperty(ref _failed, value);
			}
		}

		private bool _failed;

		public string FailedReason
		{
			get
			{
				return _failedReason;
			}
			private set
			{
				this.SetProperty(ref _failedReason, value);
			}
		}

		private string _failedReason;

// ReSharper disable UnassignedGetOnlyAutoProperty
		public ICommand RetryCommand { get; }
// ReSharper restore UnassignedGetOnlyAutoProperty

		private async Task SignInAsync()
		{
			try
			{
				await _serialExecutor.RunAsync(async () =>
				{
					// The date check comes before the credentials are read. A failed check throws
					// a SignInException with a localized message, and the catch below turns that
					// message into FailedReason.
					var canSignIn = await _clientDateTimeChecker.CheckAsync();
					if(!canSignIn)
					{
						throw new SignInException(_resourceLoader.GetString("Code_IncorrectSystemDate"));
					}

					var credential = _quickLoginSettingsRepository.GetQuickLoginSettrings();

					await _signInService.GenericSignInAsync(
						credential, System.Threading.CancellationToken.None);

					// History is cleared after navigating, so going back cannot return to this
					// auto sign-in page.
					_navigationService.Navigate("Impersonate", null);
					_navigationService.ClearHistory();
				});
			}
			catch (OperationCanceledException)
			{
				// NOP
			}
			catch (Exception e)
			{
				// A cancellation is caught by the clause above and ends the attempt without
				// setting Failed. Any other exception's message becomes FailedReason.
				this.FailedReason = e.Message;
				this.Failed = true;
			}
		}

		public override void OnNavigatedTo(
			NavigatedToEventArgs e,
			System.Collections.Generic.Dictionary<string, object> viewModelState)
		{
			base.OnNavigatedTo(e, viewModelState);

			this.Initialize();
		}

		/// <summary>
		/// This is async void, but SignInAsync catches every exception from the attempt itself. If
		/// an attempt is already in progress, a second navigation does not start another.
		/// </summary>
		private async void Initialize()
		{
			if (_processState.IsProcessing)
			{
				return;
			}

			// Both states stay in processing until the awaited attempt finishes, then are released
			// as the using blocks dispose.
			using (_showProgressState.BeginProcessing())
			using (_processState.BeginProcessing())
			{
				await SignInAsync();
			}
		}
	}
}
