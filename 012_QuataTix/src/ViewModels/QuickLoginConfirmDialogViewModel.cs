/*
 * Shows a confirmation dialog with a title and message whose submit command stays disabled for two
 * seconds after each show. ShowAsync clears the submit flag, sets the texts, and posts a delayed
 * job on a TaskQueue that re-enables submit. Releasing the dialog cancels that job and waits for
 * the queue to drain.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;

namespace QuataTix.ViewModels
{
	public sealed class QuickLoginConfirmDialogViewModel : DialogSource, IQuickLoginConfirmDialogViewModel
	{
		private readonly TaskQueue _serialExecutor;

		private readonly ISyncCommand _submitCommand;

		private bool _canSubmit;

		private string _message;
		private string _title;

		public QuickLoginConfirmDialogViewModel(ISafeCommandFactory safeCommandFactory)
		{
			var processState = new ProcessState();

			CancelCommand = safeCommandFactory.FromSyncHandler(processState, Cancel);
			// CanExecute reads _canSubmit, so every change to the flag is followed by
			// RaiseCanExecuteChanged.
			_submitCommand = safeCommandFactory.FromSyncHandler(processState, Submit, () => _canSubmit);

			_serialExecutor = new TaskQueue();
		}

		public string Title
		{
			get { return _title; }
			private set { SetProperty(ref _title, value); }
		}

		public string Message
		{
			get { return _message; }
			private set { SetProperty(ref _message, value); }
		}


		public ICommand SubmitCommand => _submitCommand;

		public ICommand CancelCommand { get; }

		public Task<bool> ShowAsync(string title, string message)
		{
			return ShowDialogAsync(() =>
			{
				// Cleared on each show so a repeated show does not start with submit enabled from
				// the previous one.
				_canSubmit = false;
				_submitCommand.RaiseCanExecuteChanged();

				Title = title;
				Message = message;

				PrepareSubmit();
			});
		}

		private void PrepareSubmit()
		{
			_serialExecutor.Post(async ct =>
			{
				// Cancelling ct ends the delay with an exception, so the flag stays false.
				await Task.Delay(TimeSpan.FromSeconds(2), ct);

				_canSubmit = true;
				_submitCommand.RaiseCanExecuteChanged();
			});
		}

		protected override async Task OnReleaseDialogAsync()
		{
			// Cancels first so pending delays end early, then waits for them before release
			// completes.
			_serialExecutor.CancelAll();
			await _serialExecutor.FlushAsync();
		}
	}
}
