/*
 * Backs a dialog where the user picks a language option from a list and saves its position as an
 * index. The constructor builds the list view from options loaded through the resource loader,
 * moves its current item to the saved index, and creates Apply and Cancel commands that share one
 * process state. OnOpened and OnClosed attach and detach a current-item handler, so
 * IsLanguageOptionChangePending raises change notifications only while the dialog is open. Apply
 * writes the index only when it differs from the one read at construction, and both commands then
 * close through CloseDialog.
 */
using System;
using DravoNia.Foundation;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Repositories;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels
{
	public class LanguageSettingDialogViewModel : BindableBase, IUserDialogViewModel, ILanguageSettingDialogViewModel
	{
		private readonly IUserSettingsRepository _userSettingsRepository;

		private readonly CollectionViewSource _languageOptionsViewSource;

		/// <summary>
		/// Index read from settings at construction; Apply compares the current position against it
		/// to skip writing an unchanged choice.
		/// </summary>
		private readonly int _languageOptionIndex;

		private readonly IProcessState _processState;

		public LanguageSettingDialogViewModel(IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory, IUserSettingsRepository userSettingsRepository)
		{
			_userSettingsRepository = userSettingsRepository;

			_languageOptionsViewSource = new CollectionViewSource
			{
				Source =
					LanguageOptions.GetLanguageOptionsViewSource(resourceLoader)
			};

			_languageOptionIndex = _userSettingsRepository.GetLanguageOptionIndexSettings();

			// Opens the list on the saved option; this only works after Source is set above,
			// because View comes from that source.
			LanguageOptionsList.MoveCurrentToPosition(_languageOptionIndex);

			_processState = new ProcessState();

			CancelCommand = safeCommandFactory.FromSyncHandler(_processState, Cancel);
			ApplyCommand = safeCommandFactory.FromSyncHandler(_processState, Apply);
		}

		public Windows.UI.Xaml.Data.ICollectionView LanguageOptionsList
		{
			get { return _languageOptionsViewSource.View; }
		}

		/// <summary>
		/// Compares against the repository's startup index, not _languageOptionIndex, so a choice
		/// saved earlier still counts as pending: startup 0, saved 2, current 2 gives true.
		/// </summary>
		public bool IsLanguageOptionChangePending => LanguageOptionsList.CurrentPosition != _userSettingsRepository.LanguageOptionIndexAtStartup;

		public IProcessState ProcessState
		{
			get { return _processState; }
		}

		private void Apply()
		{
			var index = LanguageOptionsList.CurrentPosition;
			// For example, opened at 1 and applied at 1: nothing is written and the dialog just
			// closes.
			if (index != _languageOptionIndex)
			{
				_userSettingsRepository.SaveLanguageOptionIndex(index);
			}

			CloseDialog?.Invoke();
		}

		private void Cancel()
		{
			CloseDialog?.Invoke();
		}

		public void OnOpened()
		{
			// Paired with OnClosed, which removes the same handler.
			LanguageOptionsList.CurrentChanged += LanguageOptionsList_OnCurrentChanged;
		}

		public void OnClosed()
		{
			LanguageOptionsList.CurrentChanged -= LanguageOptionsList_OnCurrentChanged;
		}

		private void LanguageOptionsList_OnCurrentChanged(object sender, object o)
		{
			OnPropertyChanged(nameof(IsLanguageOptionChangePending));
		}

		public System.Windows.Input.ICommand ApplyCommand { get; }

		public System.Windows.Input.ICommand CancelCommand { get; }

		/// <summary>
		/// Set by the dialog host; if it is unset, both commands finish without closing anything.
		/// </summary>
		public Action CloseDialog { get; set; }
	}
}
