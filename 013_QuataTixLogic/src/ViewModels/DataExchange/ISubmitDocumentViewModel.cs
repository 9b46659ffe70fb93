/*
 * Describes one submitted document as a selectable, disposable item that is also a preview source,
 * content view data, a layout item and a caption holder. It exposes frame positions, expiry and
 * timestamp values, mask and reveal flags, and text with style indices, and takes new data through
 * UpdateDocument and SetStatus. OrderPropertyChanged is a plain EventHandler, so listeners learn
 * that ordering data changed but not which value changed.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.ViewModels.Edit;
using System.Windows.Input;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// Because System.IDisposable is among the base interfaces, whoever owns an instance must call
    /// Dispose when finished with it.
    /// </summary>
    public interface ISubmitDocumentViewModel
    : ISelectableViewModel, IDocumentPreviewSourceViewModel, IContentViewData, ILayoutItemSource, ICaptionHolder, System.IDisposable
    {
        IBooleanViewModel IsPrepareing { get; }
        long PublisherId { get; }
        bool IsNewItem { get; } // 提出時刻が更新されたときにチェックされる。
        bool HasDocument { get; }
        bool InSubmission { get; }
        int FrameCount { get; }
        int CurrentFrameIndex { get; }
        int CurrentFrameNumber { get; }
        ICommand ShowComparePreviewCommand { get; }
        ICommand ShowDocumentPreviewCommand { get; }
        System.DateTimeOffset? ExpiryDate { get; set; }     // 回答提出 有効期限付き
        System.DateTimeOffset? DocumentTimestamp { get; }   // ドキュメントの更新日時 サムネイル用
        /// <summary>
        /// Settable per document, while the preview dialog's IsMasked is get-only.
        /// </summary>
        bool IsMasked { get; set; }

        /// <summary>ヘッドライン表示のエレメントのスタイルのインデックスを取得する</summary>
        int ItemStyleIndex { get; }

        /// <summary>前回の回答更新からの経過時間のテキスト情報を表示可能かどうかを判断する</summary>
        bool IsVisibleEllapsedText { get; }

        /// <summary>前回の回答更新からの経過時間のテキスト情報のスタイルのインデックスを取得する</summary>
        int ElapsedStyleIndex { get; }

        /// <summary>前回の回答更新からの経過時間のテキスト情報を取得する</summary>
        string ElapsedText { get; }

        /// <summary>ドキュメントのサムネールビュー・エレメントを表示可能かどうかを判断する</summary>
        bool IsVisibleDocument { get; }

        /// <summary>Setting this property to true will allow the answer to be seen by the student and teacher in the client application</summary>
        bool IsReveal { get; set; }

        bool IsMyDocument { get; }

        event System.EventHandler OrderPropertyChanged;

        void MakeAsRead();

        void UpdateDocument(SubmittedDocumentInfo documentInfo);

        void SetStatus(bool userStatusIsGood);

        void SetCaptionSuppressed(bool isSuppressed);
    }
}
