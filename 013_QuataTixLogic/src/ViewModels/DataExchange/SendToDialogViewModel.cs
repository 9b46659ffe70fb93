/*
 * Runs a dialog where the user picks recipients from grouped teacher and student lists, then
 * returns the chosen users. ShowDialogAsync builds one group per non-empty list and binds the
 * groups as the grouped source of a CollectionViewSource. It also subscribes to a change source
 * that every group shares. Each Changed event re-raises the count and check-all properties and
 * re-evaluates the send command. Releasing the dialog detaches that handler and clears the source.
 * If the dialog was submitted, the users of the selected entries are collected from the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	public sealed class SendToDialogViewModel : DialogSource, ISendToDialogViewModel
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly ProcessState _processState;
		private readonly ISyncCommand _sendCommand;
		private readonly ICommand _cancelCommand;
		private readonly ICommand _toggleCheckCommand;
		private readonly CollectionViewSource _sendToViewSource;
		private readonly ChangedEventSource _changedEventSource;

		public SendToDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory)
		{
			_resourceLoader = resourceLoader;
			_processState = new ProcessState();
			// Because the source is grouped with ItemsPath "Users", View enumerates the user
			// entries of every group rather than the groups themselves, which is why the members
			// below cast it to UserViewModel.
			_sendToViewSource = new CollectionViewSource { IsSourceGrouped = true, ItemsPath = new PropertyPath("Users") };
			// All three commands share one ProcessState, and Send is enabled only while CanSend
			// finds a selected entry.
			_sendCommand = safeCommandFactory.FromSyncHandler(ProcessState, Submit, CanSend);
			_cancelCommand = safeCommandFactory.FromSyncHandler(ProcessState, Cancel);
			_toggleCheckCommand = safeCommandFactory.FromSyncHandler(ProcessState, ToggleCheck);
			_changedEventSource = new ChangedEventSource();
		}

		private bool CanSend()
		{
			// View stays null until ShowDialogAsync assigns a Source, and again after release, so
			// nothing can be sent then.
			if (_sendToViewSource.View == null)
			{
				return false;
			}
			return _sendToViewSource.View.Cast<UserViewModel>().Any(entry => entry.IsSelected);
		}

		/// <summary>
		/// A partial selection selects everything, and only a full selection is cleared.
		/// </summary>
		private void ToggleCheck()
		{
			if (IsCheckedAll)
			{
				UncheckAll();
			}
			else
			{
				CheckAll();
			}
		}

		private void UncheckAll()
		{
			if (_sendToViewSource.View == null)
			{
				return;
			}
			foreach (var entry in _sendToViewSource.View.Cast<UserViewModel>())
			{
				entry.IsSelected = false;
			}
		}

		private void CheckAll()
		{
			if (_sendToViewSource.View == null)
			{
				return;
			}
			foreach (var entry in _sendToViewSource.View.Cast<UserViewModel>())
			{
				entry.IsSelected = true;
			}
		}

		public ICollectionView SendToView
		{
			get
			{
				return _sendToViewSource.View;
			}
		}

		public int CheckedCount
		{
			get
			{
				if (_sendToViewSource.View == null)
				{
					// No view means no entries, so the count is zero.
					return 0;
				}
				return _sendToViewSource.View.Cast<UserViewModel>().Count(entry => entry.IsSelected);
			}
		}

		public bool IsCheckedAll
		{
			get
			{
				if (_sendToViewSource.View == null)
				{
					return false;
				}
				// All is true for a sequence with no entries, so a non-null view with no entries
				// reports all checked, and ToggleCheck then unchecks nothing.
				return _sendToViewSource.View.Cast<UserViewModel>().All(entry => entry.IsSelected);
			}
		}

		public bool IsCheckedAny
		{
			get
			{
				if (_sendToViewSource.View == null)
				{
					return false;
				}
				return _sendToViewSource.View.Cast<UserViewModel>().Any(entry => entry.IsSelected);
			}
		}

		/// <summary>
		/// The delegate fills the view when the dialog is shown; teachers and students must be
		/// non-null, and an empty list gets no group.
		/// </summary>
		public async Task<DialogResult<List<RemoteUser>>> ShowDialogAsync(RemoteUser me, List<RemoteUser> teachers, List<RemoteUser> students, IEnumerable<long> savedSendTo)
		{
			var submitted = await ShowDialogAsync(delegate
			{
				var teacherSource = new List<SendToViewModel>();
				// Materialized once so both groups read the same list without enumerating
				// savedSendTo twice.
				var savedSendToList = savedSendTo as IList<long> ?? savedSendTo.ToList();
				if (teachers.Count > 0)
				{
					teacherSource.Add(new SendToViewModel(_resourceLoader.GetString("Code_Teachers"), teachers, _changedEventSource, savedSendToList));
				}
				if (students.Count > 0)
				{
					teacherSource.Add(new SendToViewModel(_resourceLoader.GetString("Code_Students"), students, _changedEventSource, savedSendToList));
				}
				_sendToViewSource.Source = teacherSource;
				// Pairs with the removal in OnReleaseDialogAsync, keeping one subscription per
				// showing.
				_changedEventSource.Changed += changedEventSource_Changed;
				// SendToView reads View, which changes when Source is assigned, so bindings must
				// be told to re-read it.
				OnPropertyChanged("SendToView");
			});
			// On submit, yields the User of each selected entry in view order; otherwise a cancel
			// result with no list.
			return submitted
				? DialogResults.Submit(_sendToViewSource.View.Cast<UserViewModel>().Where(entry => entry.IsSelected).Select(entry => entry.User).ToList())
				: DialogResults.Cancel<List<RemoteUser>>();
		}

		/// <summary>
		/// Clears the groups so the next ShowDialogAsync starts from a fresh source.
		/// </summary>
		protected override Task OnReleaseDialogAsync()
		{
			_changedEventSource.Changed -= changedEventSource_Changed;
			_sendToViewSource.Source = null;
			OnPropertyChanged("SendToView");
			return Task.FromResult(0);
		}

		/// <summary>
		/// Keeps the bound counters and the Send command's enabled state in step with changes
		/// reported through the shared source.
		/// </summary>
		private void changedEventSource_Changed(object sender, EventArgs e)
		{
			OnPropertyChanged("CheckedCount");
			OnPropertyChanged("IsCheckedAll");
			OnPropertyChanged("IsCheckedAny");
			_sendCommand.RaiseCanExecuteChanged();
		}

		public ProcessState ProcessState { get { return _processState; } }
		public ICommand SendCommand { get { return _sendCommand; } }

		public ICommand CancelCommand { get { return _cancelCommand; } }

		public ICommand ToggleCheckCommand { get { return _toggleCheckCommand; } }
	}
}
