/*
 * Timeline entry value for a reply, holding ids and text for the reply user, the replied document
 * and its author. It fills three derived properties through two async steps, each using a delegate
 * the caller supplies. ResolveUserAsync turns the two user ids into RemoteUser objects, and
 * PrepareDocumentAsync turns the document fields into a Document. Until those steps are awaited
 * the derived properties stay null, and their setters are private, so nothing else assigns them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Documents;

namespace QuataTix.Models.Remote
{
    public sealed class ReplyTimeline2EntryValue : ITimeline2EntryValue
    {
        public ReplyTimeline2EntryValue(long replyUserId, string replyUserDisplayName, long documentId, string documentExtension, int documentPageCount, long snapshotId, long authorId, string authorDisplayName, long submissionNumber, string submissionMessage, bool hideAuthor)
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

        public Document PreparedDocument { get; private set; }

        public RemoteUser ResolvedReplyUser { get; private set; }

        public RemoteUser ResolvedAuthor { get; private set; }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public async Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever, CancellationToken cancellationToken)
        {
            // The two lookups run one after another, reply user first. If the first delegate call
            // throws, ResolvedAuthor is not assigned.
            ResolvedReplyUser = await userRetriever(ReplyUserId, cancellationToken);
            ResolvedAuthor = await userRetriever(AuthorId, cancellationToken);
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public async Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver, CancellationToken cancellationToken)
        {
            // Passes id, extension and page count in that order, matching the delegate's parameter
            // order.
            PreparedDocument = await documentResolver(DocumentId, DocumentExtension, DocumentPageCount, cancellationToken);
        }
    }
}
