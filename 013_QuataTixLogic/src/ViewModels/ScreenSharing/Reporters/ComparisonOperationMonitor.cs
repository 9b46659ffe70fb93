/*
 * Rebuilds a snapshot of the compared documents and passes it to a reporter. The constructor
 * subscribes to LayoutChanged, and Dispose unsubscribes. Both the event handler and
 * NotifyDocumentsChanged call ReportCurrentState. That method maps each entry to a DocumentPageTag
 * (document id, current frame index, publisher id and attachment), wraps it with the entry's
 * order, and sends the list together with the current layout. Only LayoutChanged is subscribed, so
 * other document changes are reported only when a caller invokes NotifyDocumentsChanged.
 */
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.ViewModels.DataExchange;
using System;
using System.Linq;
using Windows.Foundation;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// 比較の操作を監視します
    /// </summary>
    public sealed class ComparisonOperationMonitor : IDisposable
    {
        /// <summary>
        /// 監視しているドキュメントのリストを取得します
        /// </summary>
        readonly CompareDocumentCollection _documents;

        /// <summary>
        /// 操作を報告するレポーターを取得します
        /// </summary>
        readonly IComparisonOperationReporter _reporter;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="documents">監視しているドキュメントのリスト</param>
        /// <param name="reporter">操作を報告するレポーター</param>
        public ComparisonOperationMonitor(CompareDocumentCollection documents, IComparisonOperationReporter reporter)
        {
            // Both fields are assigned before the handler is attached, so the handler never sees
            // them unset.
            _documents = documents;
            _reporter = reporter;

            // 監視開始
            _documents.LayoutChanged += _documents_LayoutChanged;
        }

        /// <summary>
        /// レイアウトが変わったとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _documents_LayoutChanged(object sender, EventArgs e)
        {
            // Each layout change sends a complete new snapshot rather than a delta.
            this.ReportCurrentState();
        }

        /// <summary>
        /// 現在の状態を報告
        /// </summary>
        void ReportCurrentState()
        {
            // レイアウトの取得
            var layout = _documents.Layout;

            // ドキュメントの状態の取得
            var list = _documents
                .Select(entry => new DocumentTagWithOrder(
                    new DocumentPageTag(
                        entry.DocumentId,
                        entry.CurrentFrameIndex,
                        entry.Publisher.Id,
                        entry.Attachment),
                    entry.Order))
                .ToList();

            // 報告
            _reporter.ReportComparisonState(layout, list);
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            // 監視しっぱなしにならないように、解除する
            _documents.LayoutChanged -= _documents_LayoutChanged;
        }

        /// <summary>
        /// ドキュメントが変わったとき
        /// </summary>
        public void NotifyDocumentsChanged()
        {
            // Sends the same full snapshot as a layout change, so the reporter always gets the
            // layout and the whole list together.
            this.ReportCurrentState();
        }
    }
}
