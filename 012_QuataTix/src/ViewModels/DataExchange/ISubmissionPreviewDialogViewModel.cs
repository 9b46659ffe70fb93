/*
 * Contract for previewing the documents of a submission and managing it. It covers the message and
 * expiry, reopening, sending back to all, screen sharing, masking, ordering and name suppression,
 * revealing answers, and choosing documents to compare. Many features pair an IsVisible or Can
 * flag with their command. Child view models handle text entry, expiry setting, comparison,
 * document preview and export progress.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.Models.Submissions;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
namespace QuataTix.ViewModels.DataExchange
{
    public interface ISubmissionPreviewDialogViewModel : IDialogSource
    {
        ICommand HidePreviewCommand { get; }

        bool CanEditSubmissionMessage { get; }
        string SubmissionMessage { get; }
        ICommand UpdateMessageCommand { get; }
        IQueryTextDialogViewModel QuerySubmissionMessageDialogViewModel { get; }

        bool IsVisibleLegacyReOpenSubmissionButton { get; }
        ICommand LegacyReOpenSubmissionCommand { get; }

        bool IsVisibleSubmissionTimeLeft { get; }
        bool CanEditSubmissionExpiryDate { get; }
        bool IsSubmissionClosed { get; }
        string SubmissionTimeLeftText { get; }
        ICommand UpdateExpiryDateCommand { get; }

        ICommand SendBackToAllCommand { get; }

        bool IsVisibleScreenSharingButton { get; }
        ICommand BeginScreenSharingCommand { get; }

        bool IsVisibleToggleMaskButton { get; }
        bool IsMasked { get; }
        ICommand ToggleMaskCommand { get; }

        bool IsVisiblePreviewModeButton { get; }

        bool CanSelectSuppressName { get; }
        SubmissionPreviewMode PreviewMode { get; }

        /// <summary>
        /// Ordering is chosen by three commands: timestamp ascending, timestamp descending and
        /// sign-in id. SuppressNameCommand sits beside them.
        /// </summary>
        ICommand SetOrderByTimestampAscendingCommand { get; }
        ICommand SetOrderByTimestampDescendingCommand { get; }
        ICommand SetOrderBySignInIdCommand { get; }
        ICommand SuppressNameCommand { get; }

        bool IsVisibleRevealButton { get; }
        bool IsReveal { get; }
        ICommand StartRevealAnswerCommand { get; }
        ICommand EndRevealAnswerCommand { get; }

        /// <summary>
        /// Comparing uses a ready state from IsReadyComparing and ReadyComparingCommand. The
        /// selection is summarised by SelectedCount, IsSelectedAll and IsSelectedAny and changed by
        /// ToggleSelectionCommand. Separate commands cancel or compare.
        /// </summary>
        bool IsVisibleCompareButton { get; }
        IBooleanViewModel IsReadyComparing { get; }
        bool IsSelectedAll { get; }
        bool IsSelectedAny { get; }
        int SelectedCount { get; }
        ICommand ReadyComparingCommand { get; }
        ICommand ToggleSelectionCommand { get; }
        ICommand CancelComparingCommand { get; }
        ICommand CompareCommand { get; }

        ICompareDocumentDialogViewModel CompareDocumentDialogViewModel { get; }

        IEnumerable<ISubmitDocumentViewModel> Documents { get; }
        IDocumentPreviewDialogViewModel DocumentPreviewDialogViewModel { get; }
        IBooleanViewModel ShowSentBackNotification { get; }

        IExpiryDateSettingDialogViewModel ExpiryDateSettingDialogViewModel { get; }
        string SubmissionExpiryDateText { get; }
        int SubmissionExpiryDateStyleIndex { get; }

        IWaitingDialogViewModel ExportProgressDialog { get; }
    }
}
