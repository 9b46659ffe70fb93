/*
 * Carries a reply timeline entry's raw ids and display data, then lets callers resolve the
 * referenced users and document through caller-supplied async delegates. The constructor stores
 * every value unchanged. PreparedDocument, ResolvedReplyUser and ResolvedAuthor stay null until
 * PrepareDocumentAsync and ResolveUserAsync have completed. The two methods are independent and
 * can run in either order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    public sealed class ReplyTimeline2EntryValue : ITimeline2EntryValue
    {
        public ReplyTimeline2EntryValue(
            long replyUserId,
            string replyUserDisplayName,
            long documentId,
            string documentExtension,
            int documentPageCount,
            long snapshotId,
            long authorId,
            string authorDisplayName,
            long submissionNumber,
            string submissionMessage,
            bool hideAuthor)
        {
            ReplyUserId = replyUserId;
            ReplyUserDisplayName = replyUserDisplayName;
            DocumentId = documentId;
            DocumentExtension = documentExtension;
            DocumentPageCount = documentPageCount;
            SnapshotId = snapshotId;
            AuthorId = authorId;
            AuthorDisplayName = authorDisplayName;
            SubmissionNumber = submissionNumber;
            SubmissionMessage = submissionMessage;
            HideAuthor = hideAuthor;
        }

        public long ReplyUserId { get; }

        public string ReplyUserDisplayName { get; }

        public long DocumentId { get; }

        public string DocumentExtension { get; }
        
        public int DocumentPageCount { get; }

        public long SnapshotId { get; }

        public long AuthorId { get; }

        public string AuthorDisplayName { get; }

        public long SubmissionNumber { get; }

        public string SubmissionMessage { get; }

        public bool HideAuthor { get; }

        /// <summary>
        /// Set only by PrepareDocumentAsync; null until that call completes.
        /// </summary>
        public Document PreparedDocument { get; private set; }

        /// <summary>
        /// Set only by ResolveUserAsync, from the delegate's answer for ReplyUserId.
        /// </summary>
        public RemoteUser ResolvedReplyUser { get; private set; }

        public RemoteUser ResolvedAuthor { get; private set; }

        /// <summary>
        /// Retrieve users on the server side and resolve them.
        /// </summary>
        public async Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever, CancellationToken cancellationToken)
        {
            // The lookups run one after the other. If the reply-user call throws, neither property
            // changes; if the author call throws, only ResolvedReplyUser has been updated.
            this.ResolvedReplyUser = await userRetriever(this.ReplyUserId, cancellationToken);
            this.ResolvedAuthor = await userRetriever(this.AuthorId, cancellationToken);
        }

        public async Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver, CancellationToken cancellationToken)
        {
            // The resolver receives the id, extension and page count given to the constructor.
            // Whatever it returns, null included, is stored as the prepared document.
            this.PreparedDocument = await documentResolver(this.DocumentId, this.DocumentExtension, this.DocumentPageCount, cancellationToken);
        }
    }
}
