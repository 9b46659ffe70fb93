using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// Represents a submission timeline entry.
    /// </summary>
    public sealed class SubmissionTimeline2EntryValue : ITimeline2EntryValue
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="documentExtension">The document extension.</param>
        /// <param name="documentPageCount">The document page count.</param>
        /// <param name="authorId">The author identifier.</param>
        /// <param name="authorDisplayName">The display name of the author.</param>
        /// <param name="submissionNumber">The submission number.</param>
        /// <param name="submissionMessage">The submission message.</param>
        public SubmissionTimeline2EntryValue(long documentId, string documentExtension, int documentPageCount, long? snapshotId, long authorId,
            string authorDisplayName, long submissionNumber, string submissionMessage, bool hideAuthor)
        {
            // SnapshotId is nullable and passed through unchanged; the resolver only receives
            // identifier, extension and page count, so the snapshot plays no part in preparing the
            // document.
            this.DocumentId = documentId;
            this.DocumentExtension = documentExtension;
            this.DocumentPageCount = documentPageCount;
            this.SnapshotId = snapshotId;
            this.AuthorId = authorId;
            this.AuthorDisplayName = authorDisplayName;
            this.SubmissionNumber = submissionNumber;
            this.SubmissionMessage = submissionMessage;
            // HideAuthor is only stored; the author is still resolved by AuthorId regardless, so
            // hiding the name is left to whoever displays the entry.
            this.HideAuthor = hideAuthor;
        }

        /// <summary>
        /// Gets the document identifier.
        /// </summary>
        public long DocumentId { get; }

        /// <summary>
        /// Gets the document extension.
        /// </summary>
        public string DocumentExtension { get; }

        /// <summary>
        /// Gets the document page count.
        /// </summary>
        public int DocumentPageCount { get; }

        /// <summary>
        /// Gets the snapshot identifier.
        /// </summary>
        public long? SnapshotId { get; }

        /// <summary>
        /// Gets the author identifier.
        /// </summary>
        public long AuthorId { get; }

        /// <summary>
        /// Gets the display name of the author.
        /// </summary>
        public string AuthorDisplayName { get; }

        /// <summary>
        /// Gets the submission number.
        /// </summary>
        public long SubmissionNumber { get; }

        /// <summary>
        /// Gets the submission message.
        /// </summary>
        public string SubmissionMessage { get; }

        /// <summary>
        /// When true, views should not show the resolved author or AuthorDisplayName for this
        /// submission.
        /// </summary>
        public bool HideAuthor { get; }

        /// <summary>
        /// Gets the prepared document.
        /// </summary>
        public Document PreparedDocument { get; private set; }

        /// <summary>
        /// Gets the resolved author.
        /// </summary>
        public RemoteUser ResolvedAuthor { get; private set; }

        /// <summary>
        /// Resolves the user data.
        /// </summary>
        public async Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever,
            CancellationToken cancellationToken)
        {
            // Runs regardless of HideAuthor, and a null result from the retriever is stored as is.
            this.ResolvedAuthor = await userRetriever(AuthorId, cancellationToken);
        }

        /// <summary>
        /// Asynchronously prepares the document.
        /// </summary>
        /// <param name="documentResolver">The asynchronous delegate that gets a document from the specified document identifier, extension and page count.</param>
        /// <param name="cancellationToken">A token to propagate notification that operations should be canceled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver,
            CancellationToken cancellationToken)
        {
            // Overwrites any earlier prepared document each time it runs; the result may be null
            // if the resolver finds nothing.
            this.PreparedDocument = await documentResolver(DocumentId, DocumentExtension, DocumentPageCount, cancellationToken);
        }
    }
}
