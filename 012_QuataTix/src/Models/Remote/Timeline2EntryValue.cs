/*
 * Timeline entries for a share, an assignment and a submission, each built with raw ids and then
 * filled in by two async steps. ResolveUserAsync turns author ids into users through the given
 * retriever, and PrepareDocumentAsync loads the document through the given resolver. The Resolved
 * and Prepared properties are null until these steps finish. The entries only store what the
 * callbacks return, so lookup, caching and cancellation stay with the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Documents;

namespace QuataTix.Models.Remote
{
    public sealed class ShareTimeline2EntryValue : ITimeline2EntryValue
    {
        public ShareTimeline2EntryValue(
            long documentId,
            string documentExtension,
            int documentPageCount,
            long authorId,
            string authorDisplayName,
            IEnumerable<long> shareWith)
        {
            DocumentId = documentId;
            DocumentExtension = documentExtension;
            DocumentPageCount = documentPageCount;
            AuthorId = authorId;
            AuthorDisplayName = authorDisplayName;
            ShareWith = shareWith;
        }

        public long DocumentId { get; }

        public string DocumentExtension { get; }

        public int DocumentPageCount { get; }

        public long AuthorId { get; }

        public string AuthorDisplayName { get; }

        public IEnumerable<long> ShareWith { get; }

        public Document PreparedDocument { get; private set; }

        public RemoteUser ResolvedAuthor { get; private set; }

        public List<RemoteUser> ResolvedShareWith { get; private set; }

        /// <summary>
        /// Awaits the author first and then each share target one at a time, so the retriever is
        /// never called concurrently for one entry.
        /// </summary>
        public async Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever, CancellationToken cancellationToken)
        {
            ResolvedAuthor = await userRetriever(AuthorId, cancellationToken);
            var resolvedShareWith = new List<RemoteUser>();
            foreach (var shareWithId in ShareWith)
            {
                var user = await userRetriever(shareWithId, cancellationToken);
                // Users the retriever returns as null are left out, so ResolvedShareWith can be
                // shorter than ShareWith; the author is stored even when null.
                if (user != null)
                {
                    resolvedShareWith.Add(user);
                }
            }
            // Assigned only after every lookup has finished, so a cancelled or failing lookup
            // leaves the earlier list in place.
            ResolvedShareWith = resolvedShareWith;
        }

        public async Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver, CancellationToken cancellationToken)
        {
            // Passes the id, extension and page count exactly as received from the server.
            PreparedDocument = await documentResolver(DocumentId, DocumentExtension, DocumentPageCount, cancellationToken);
        }
    }

    /// <summary>
    /// An assignment entry has no document, so only its author is resolved.
    /// </summary>
    public sealed class AssignmentTimeline2EntryValue : ITimeline2EntryValue
    {
        public AssignmentTimeline2EntryValue(
            long submissionNumber,
            string message,
            DateTimeOffset? expiry,
            long authorId,
            string authorDisplayName)
        {
            SubmissionNumber = submissionNumber;
            Message = message;
            Expiry = expiry;
            AuthorId = authorId;
            AuthorDisplayName = authorDisplayName;
        }

        public long SubmissionNumber { get; }

        public string Message { get; }

        public DateTimeOffset? Expiry { get; }

        public long AuthorId { get; }

        public string AuthorDisplayName { get; }

        public RemoteUser ResolvedAuthor { get; private set; }

        public async Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever, CancellationToken cancellationToken)
        {
            ResolvedAuthor = await userRetriever(AuthorId, cancellationToken);
        }

        public Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver, CancellationToken cancellationToken)
        {
            // Returns an already completed task because an assignment has no document to load.
            return Task.FromResult(0);
        }
    }

    /// <summary>
    /// A submission entry carrying a document together with the submission's number, message and
    /// author-hiding flag.
    /// </summary>
    public sealed class SubmissionTimeline2EntryValue : ITimeline2EntryValue
    {
        public SubmissionTimeline2EntryValue(
            long documentId, string documentExtension, int documentPageCount, long? snapshotId,
            long authorId, string authorDisplayName,
            long submissionNumber, string submissionMessage, bool hideAuthor)
        {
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

        public long DocumentId { get; }

        public string DocumentExtension { get; }

        public int DocumentPageCount { get; }

        /// <summary>
        /// Stored only; PrepareDocumentAsync does not pass it to the resolver.
        /// </summary>
        public long? SnapshotId { get; }

        public long AuthorId { get; }

        public string AuthorDisplayName { get; }

        public long SubmissionNumber { get; }

        public string SubmissionMessage { get; }

        public bool HideAuthor { get; }

        public Document PreparedDocument { get; private set; }

        public RemoteUser ResolvedAuthor { get; private set; }

        /// <summary>
        /// Resolves the author even when HideAuthor is true; hiding is left to whoever reads the
        /// entry.
        /// </summary>
        public async Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever, CancellationToken cancellationToken)
        {
            ResolvedAuthor = await userRetriever(AuthorId, cancellationToken);
        }

        public async Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver, CancellationToken cancellationToken)
        {
            PreparedDocument = await documentResolver(DocumentId, DocumentExtension, DocumentPageCount, cancellationToken);
        }
    }
}
