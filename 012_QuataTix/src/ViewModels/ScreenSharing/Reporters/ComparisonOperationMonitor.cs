/*
 * Forwards the comparison view's state to a reporter on each LayoutChanged of the document
 * collection and on each NotifyDocumentsChanged call. Each report sends the grid layout and, per
 * document, its id, current frame, publisher and attachment with its order. Dispose unsubscribes
 * from LayoutChanged.
 */
using QuataTix.ViewModels.DataExchange;
using QuataTix.UI;
using System;
using System.Linq;

namespace QuataTix.ViewModels.ScreenSharing.Reporters {
    public sealed class ComparisonOperationMonitor : IDisposable {
        private readonly CompareDocumentCollection _documents;
        private readonly IComparisonOperationReporter _reporter;

        public ComparisonOperationMonitor(CompareDocumentCollection documents, IComparisonOperationReporter reporter) {
            _documents = documents;
            _reporter = reporter;
            _documents.LayoutChanged += _documents_LayoutChanged;
        }

        private void _documents_LayoutChanged(object sender, EventArgs e) {
            ReportCurrentState();
        }

        private void ReportCurrentState() {
            var gridLayout = _documents.Layout;
            // The tag list is rebuilt from the collection for every report, so an empty collection
            // reports an empty list.
            var tags = _documents.Select(entry => new DocumentTagWithOrder(new Models.Documents.DocumentPageTag(entry.DocumentId, entry.CurrentFrameIndex, entry.Publisher.Id, entry.Attachment), entry.Order)).ToList();
            _reporter.ReportComparisonState(gridLayout, tags);
        }

        public void Dispose() {
            _documents.LayoutChanged -= _documents_LayoutChanged;
        }

        public void NotifyDocumentsChanged() {
            ReportCurrentState();
        }
    }
}
