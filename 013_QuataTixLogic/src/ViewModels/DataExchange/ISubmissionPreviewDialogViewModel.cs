/*
 * Defines the submission preview dialog as groups of visibility or can-edit flags paired with
 * commands: message editing through a text query dialog, expiry editing, screen sharing, masking,
 * ordering and name suppression, answer reveal, and comparison. Documents exposes the submitted
 * items as ISubmitDocumentViewModel, and the preview and compare dialogs are exposed as sub-dialog
 * view models. Every member is get-only, so each change from the view arrives through a command.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.ViewModels.Controls;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ISubmissionPreviewDialogViewModel : IDialogSource
    {
        ICommand HidePreviewCommand { get; }

        // 提出メッセージを編集できるか(判定ロジック)
        bool CanEditSubmissionMessage { get; }

        // 提出メッセージ
        string SubmissionMessage { get; }

        //
        // 提出メッセージを編集するコマンド
        //
        ICommand UpdateMessageCommand { get; }

        // 提出メッセージ入力用のダイアログ
        IQueryTextDialogViewModel QuerySubmissionMessageDialogViewModel { get; }

        // 再提出を要求する
        bool IsVisibleLegacyReOpenSubmissionButton { get; }

        /// <summary>
        /// Paired with the visibility flag declared just above it.
        /// </summary>
        ICommand LegacyReOpenSubmissionCommand { get; }

        // 提出締切時刻を表示できるか判定
        bool IsVisibleSubmissionTimeLeft { get; }

        // 提出締切時刻を編集できるかどうか
        bool CanEditSubmissionExpiryDate { get; }

        // 提出受付を終了済みかどうか
        bool IsSubmissionClosed { get; }

        // 提出締切時刻文字列
        string SubmissionTimeLeftText { get; }

        // 締切時刻を設定するコマンド
        ICommand UpdateExpiryDateCommand { get; }

        //
        // 画面共有開始ボタン
        //
        bool IsVisibleScreenSharingButton { get; }

        /// <summary>
        /// Only a begin command is declared for screen sharing here; there is no matching end
        /// command in this interface.
        /// </summary>
        ICommand BeginScreenSharingCommand { get; }

        //
        // マスク切り替えボタン
        //
        bool IsVisibleToggleMaskButton { get; }

        // マスク状態
        bool IsMasked { get; }

        // マスク状態切り替えコマンド
        ICommand ToggleMaskCommand { get; }

        //
        // プレビュー表示切り替え
        //
        bool IsVisiblePreviewModeButton { get; }

        // 名前の非表示を選択できるかチェック
        bool CanSelectSuppressName { get; }

        // プレビューモード判定
        SubmissionPreviewMode PreviewMode { get; }

        // 時系列昇順に切り替えるコマンド
        ICommand SetOrderByTimestampAscendingCommand { get; }

        // 時系列降順に切り替えるコマンド
        ICommand SetOrderByTimestampDescendingCommand { get; }

        // ユーザーID順に切り替えるコマンド
        ICommand SetOrderBySignInIdCommand { get; }

        // 名前を非表示にするコマンド
        ICommand SuppressNameCommand { get; }

        //
        // 回答公開ボタン
        //
        bool IsVisibleRevealButton { get; }

        /// <summary>
        /// Get-only here, while ISubmitDocumentViewModel.IsReveal is settable per document; at this
        /// level, changes go through the start and end reveal commands.
        /// </summary>
        bool IsReveal { get; }

        ICommand StartRevealAnswerCommand { get; }

        ICommand EndRevealAnswerCommand { get; }

        //
        // 比較ボタン
        //
        bool IsVisibleCompareButton { get; }

        /// <summary>
        /// An IBooleanViewModel, unlike the plain bool flags beside it in the comparison group.
        /// </summary>
        IBooleanViewModel IsReadyComparing { get; }

        bool IsSelectedAll { get; }

        bool IsSelectedAny { get; }

        int SelectedCount { get; }

        ICommand ReadyComparingCommand { get; }

        ICommand ToggleSelectionCommand { get; }

        ICommand CancelComparingCommand { get; }

        /// <summary>
        /// The comparison group has separate ready, toggle-selection, cancel and compare commands,
        /// each its own ICommand.
        /// </summary>
        ICommand CompareCommand { get; }

        // 比較ビュー
        ICompareDocumentDialogViewModel CompareDocumentDialogViewModel { get; }

        // タブビュー
        IEnumerable<ISubmitDocumentViewModel> Documents { get; }

        /// <summary>
        /// The same preview contract that the material box and both timeline dialogs expose.
        /// </summary>
        IDocumentPreviewDialogViewModel DocumentPreviewDialogViewModel { get; }

        IBooleanViewModel ShowSentBackNotification { get; }

        IExpiryDateSettingDialogViewModel ExpiryDateSettingDialogViewModel { get; }

        /// <summary>
        /// A string paired with an int style index below it, the same text-plus-index pattern
        /// ISubmitDocumentViewModel uses for its elapsed text.
        /// </summary>
        string SubmissionExpiryDateText { get; }

        int SubmissionExpiryDateStyleIndex { get; }
    }
}
