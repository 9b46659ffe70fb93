/*
 * Runs an automatic sign-in when its page is shown, and again through a retry command. Each
 * attempt checks the client clock, reads the quick-login setting, signs in, then clears navigation
 * history and opens the "Impersonate" page. The work runs through a SerialExecutor that supplies
 * the cancellation token. Any failure other than cancellation is exposed to the view through
 * Failed and FailedReason.
 */
namespace QuataTix.Logic.ViewModels
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using DravoNia.Foundation;
	using DravoNia.Logging;
	using DravoNia.UI;
	using QuataTix.Logic.Exceptions;
	using QuataTix.Logic.Repositories;
	using QuataTix.Logic.Services;
	using Microsoft.Practices.Prism.Mvvm;
	using Microsoft.Practices.Prism.Mvvm.Interfaces;
	using Microsoft.Practices.Prism.StoreApps.Interfaces;
	using Windows.UI.Xaml.Navigation;

	public sealed class AutoSignInPageViewModel : ViewModel, IAutoSignInPageViewModel
	{
		private readonly IClientDateTimeChecker _clientDateTimeChecker;

		private readonly INavigationService _navigationService;

		/// <summary>
		/// Marks an attempt as in progress. Initialize holds it for the first attempt, and the
		/// retry command drives it through ProgressProcessState.
		/// </summary>
		private readonly ProcessState _processState;

		private readonly IQuickLoginSettingsRepository _quickLoginSettingsRepository;

		private readonly IResourceLoader _resourceLoader;

		private readonly SerialExecutor _serialExecutor;

		/// <summary>
		/// Controls whether progress is shown. It is paired with _processState in both the initial
		/// attempt and the retry command.
		/// </summary>
		private readonly ProcessState _showProgressState;

		private readonly ISignInService _signInService;

		private bool _failed;

		private string _failedReason;

		/// <summary>
		/// Initializes a new instance of the <see cref="AutoSignInPageViewModel" /> class.
		/// </summary>
		/// <param name="navigationService">The navigation service.</param>
		/// <param name="resourceLoader">The resource loader.</param>
		/// <param name="safeCommandFactory">The safe command factory.</param>
		/// <param name="quickLoginSettingsRepository">The quick login settings repository.</param>
		/// <param name="signInService">The sign in service.</param>
		/// <param name="clientDateTimeChecker">The client date time checker.</param>
		public AutoSignInPageViewModel(
			INavigationService navigationService,
			IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory,
			IQuickLoginSettingsRepository quickLoginSettingsRepository,
			ISignInService signInService,
			IClientDateTimeChecker clientDateTimeChecker)
		{
			this._navigationService = navigationService;
			this._resourceLoader = resourceLoader;
			this._quickLoginSettingsRepository = quickLoginSettingsRepository;
			this._signInService = signInService;
			this._clientDateTimeChecker = clientDateTimeChecker;

			this._processState = new ProcessState();
			this._showProgressState = new ProcessState();
			this._serialExecutor = new SerialExecutor();

			// The null predicate gives the command no extra can-execute check beyond what the
			// factory derives from the combined process state.
			this.RetryCommand = safeCommandFactory.FromAsyncHandler(
				new ProgressProcessState(this._processState, this._showProgressState),
				this.RetryAsync,
				(Func<bool>)null);
		}

		public IProcessState ProcessState
		{
			get
			{
				return this._processState;
			}
		}

		public IProcessState ShowProgressState
		{
			get
			{
				return this._showProgressState;
			}
		}

		public bool Failed
		{
			get
			{
				return this._failed;
			}
			private set
			{
				this.SetProperty(ref this._failed, value);
			}
		}

		public string FailedReason
		{
			get
			{
				return this._failedReason;
			}
			private set
			{
				this.SetProperty(ref this._failedReason, value);
			}
		}

		public ICommand RetryCommand { get; private set; }

		private async Task RetryAsync()
		{
			// Clearing the error before re-running lets the view drop the previous message while
			// the new attempt is in progress.
			this.Failed = false;
			this.FailedReason = string.Empty;

			await this.SignInAsync();
		}

		private async Task SignInAsync()
		{
			try
			{
				// The lambda's token comes from the executor and is passed on to the sign-in
				// service. A cancelled run ends in the OperationCanceledException catch below.
				await this._serialExecutor.RunAsync(
					async cancellationToken =>
					{
						var hasCheck = await this._clientDateTimeChecker.CheckAsync();
						if (!hasCheck)
						{
							// The localized message becomes FailedReason through the general
							// catch.
							throw new SignInException(this._resourceLoader.GetString("Code_IncorrectSystemDate"));
						}

						var quickLoginSettingsFlag = this._quickLoginSettingsRepository.GetQuickLoginSettrings();
						await this._signInService.GenericSignInAsync(quickLoginSettingsFlag, cancellationToken);

						// History is cleared before navigating, so the new page does not have this
						// page behind it.
						this._navigationService.ClearHistory();
						this._navigationService.Navigate("Impersonate", null);
					});
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				// Cancellation is caught earlier and leaves Failed false. For other errors, the
				// reason is set before Failed turns true, so the message is already present when
				// the view reacts.
				this.FailedReason = ex.Message;
				this.Failed = true;
			}
		}

		public override void OnNavigatedTo(
			object navigationParameter,
			NavigationMode navigationMode,
			[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodParameterMustNotUseHungarianNotation", Justification = "Prism")]
			[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2008:ParameterMustNotUseTypeAsPartOfItsName", Justification = "Prism")]
			System.Collections.Generic.Dictionary<string, object> viewModelState)
		{
			base.OnNavigatedTo(navigationParameter, navigationMode, viewModelState);
			this.Initialize();
		}

		/// <summary>
		/// Both using blocks are disposed only after the awaited sign-in finishes, so both states
		/// stay busy for the whole first attempt. SignInAsync catches all exceptions, so none
		/// escape this async void.
		/// </summary>
		private async void Initialize()
		{
			// 処理中の制御用
			using (this._showProgressState.BeginProcessing())
			using (this._processState.BeginProcessing())
			{
				await this.SignInAsync();
			}
		}
	}
}
