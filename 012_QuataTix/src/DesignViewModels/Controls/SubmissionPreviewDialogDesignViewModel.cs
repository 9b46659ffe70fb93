/*
 * Implements ISubmissionPreviewDialogViewModel with fixed content. The constructor creates a fresh
 * dialog event and process state, a message text, ten SubmitDocumentDesignViewModel items and two
 * child dialog view models; every other member keeps its default. Nothing changes after
 * construction except SubmissionMessage, whose auto-property setter stores a value without raising
 * any notification. No command is ever created, so every ICommand member is null.
 */
using System.Collections.Generic;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Submissions;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SubmissionPreviewDialogDesignViewModel: ISubmissionPreviewDialogViewModel
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SubmissionPreviewDialogDesignViewModel()
		{
            // DialogEvent and DialogState are the only dialog members given real instances;
            // IsEnabled is never set and stays false.
            DialogEvent = new DravoNia.UI.DialogEvent();
            DialogState = new DravoNia.Foundation.ProcessState();

            SubmissionMessage = "あいうえお";

            // Builds the Documents list. Each of the ten items is a separate
            // SubmitDocumentDesignViewModel whose members are all defaults and whose methods do
            // nothing, so the list is a fixed count of identical items.
            var documents = new List<ISubmitDocumentViewModel>();
            for (int index = 0; index < 10; index ++)
            {
                documents.Add(new SubmitDocumentDesignViewModel());
            }

            // The list is exposed through IEnumerable, and the property has no setter, so the ten
            // items cannot be swapped for another list after construction.
            Documents = documents;
            // Only the preview and compare child dialogs get instances.
            // ExpiryDateSettingDialogViewModel, QuerySubmissionMessageDialogViewModel and
            // ExportProgressDialog are never assigned and stay null.
            DocumentPreviewDialogViewModel = new DocumentPreviewDialogDesignViewModel();
            CompareDocumentDialogViewModel = new CompareDocumentDialogDesignViewModel();
        }


        #region ISubmissionPreviewDialogViewModel メンバ
        public System.Windows.Input.ICommand HidePreviewCommand { get; private set; }
        public bool CanEditSubmissionMessage { get; }
        public System.Windows.Input.ICommand UpdateMessageCommand { get; private set; }
        public bool IsVisibleLegacyReOpenSubmissionButton { get; }
        public System.Windows.Input.ICommand LegacyReOpenSubmissionCommand { get; private set; }
        public bool IsVisibleSubmissionTimeLeft { get; }
        public bool CanEditSubmissionExpiryDate { get; }
        public bool IsSubmissionClosed { get; }
        public string SubmissionTimeLeftText { get; }
        public System.Windows.Input.ICommand UpdateExpiryDateCommand { get; }
        public System.Windows.Input.ICommand SendBackToAllCommand { get; }
        public bool IsVisibleScreenSharingButton { get; }
        public bool IsLegacySubmissionClosed { get; private set; }
        public string SubmissionMessage { get; set; }
        public IEnumerable<ISubmitDocumentViewModel> Documents { get; }
        public System.Windows.Input.ICommand EndRevealAnswerCommand { get; }
        public bool IsVisibleCompareButton { get; }
        /// <summary>
        /// IsReadyComparing and ShowSentBackNotification are IBooleanViewModel members that remain
        /// null, unlike the plain bool flags, which default to false.
        /// </summary>
        public IBooleanViewModel IsReadyComparing { get; private set; }
        public System.Windows.Input.ICommand ReadyComparingCommand { get; private set; }
        public System.Windows.Input.ICommand CancelComparingCommand { get; private set; }
        /// <summary>
        /// SelectedCount stays 0, and IsSelectedAny and IsSelectedAll stay false, even though
        /// Documents holds ten items; nothing links them to the items' IsSelected values.
        /// </summary>
        public int SelectedCount { get; private set; }
        public bool IsSelectedAny { get; private set; }
        public ViewModels.DataExchange.IDocumentPreviewDialogViewModel DocumentPreviewDialogViewModel { get; }
        public ViewModels.DataExchange.ICompareDocumentDialogViewModel CompareDocumentDialogViewModel { get; }
        public IBooleanViewModel ShowSentBackNotification { get; private set; }
        public ViewModels.DataExchange.IExpiryDateSettingDialogViewModel ExpiryDateSettingDialogViewModel { get; }
        public string SubmissionExpiryDateText { get; }
        public int SubmissionExpiryDateStyleIndex { get; }
        public QuataTix.ViewModels.Common.IWaitingDialogViewModel ExportProgressDialog { get; }
        public bool IsVisibleToggleMaskButton { get; }

        public bool IsMasked { get; private set; }

        public bool CanSelectSuppressName { get; }

        public SubmissionPreviewMode PreviewMode { get; private set; }

        public System.Windows.Input.ICommand ToggleMaskCommand { get; private set; }

        public bool IsVisiblePreviewModeButton { get; }

        public System.Windows.Input.ICommand SetOrderByTimestampAscendingCommand { get; private set; }

        public System.Windows.Input.ICommand SetOrderByTimestampDescendingCommand { get; private set; }

        public System.Windows.Input.ICommand SetOrderBySignInIdCommand { get; private set; }

        public System.Windows.Input.ICommand SuppressNameCommand { get; private set; }

        public bool IsVisibleRevealButton { get; }

        public bool IsReveal { get; }

        public System.Windows.Input.ICommand StartRevealAnswerCommand { get; }

        public System.Windows.Input.ICommand ToggleSelectionCommand { get; private set; }

        public System.Windows.Input.ICommand BeginScreenSharingCommand { get; private set; }

        public bool IsSelectedAll { get; private set; }

        public QuataTix.ViewModels.Controls.IQueryTextDialogViewModel QuerySubmissionMessageDialogViewModel { get; }

        public System.Windows.Input.ICommand CompareCommand { get; private set; }
        public DravoNia.UI.IDialogEvent DialogEvent { get; }
        public ProcessState DialogState { get; }
        public bool IsEnabled { get; private set; }
        public bool CanSendBackAll { get; }

        public bool IsVisibleSendBackToAll { get; private set; }

        public string SendableCountString { get; }
		#endregion
    }
}
