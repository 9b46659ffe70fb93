using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// Represents a share timeline entry.
    /// </summary>
    public sealed class ShareTimeline2EntryValue : ITimeline2EntryValue
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="documentExtension">The document extension.</param>
        /// <param name="documentPageCount">The document page count.</param>
        /// <param name="authorId">The author identifier.</param>
        /// <param name="authorDisplayName">The display name of the author.</param>
        public ShareTimeline2EntryValue(long documentId, string documentExtension, int documentPageCount,
            long authorId, string authorDisplayName, IEnumerable<long> shareWith)
        {
            // ShareWith is kept as passed, not copied; a lazy sequence is enumerated afresh on
            // each resolve.
            this.DocumentId = documentId;
            this.DocumentExtension = documentExtension;
            this.DocumentPageCount = documentPageCount;
            this.AuthorId = authorId;
            this.AuthorDisplayName = authorDisplayName;
            this.ShareWith = shareWith;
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
        /// Gets the author identifier.
        /// </summary>
        public long AuthorId { get; }

        /// <summary>
        /// Gets the display name of the author.
        /// </summary>
        public string AuthorDisplayName { get; }

        public IEnumerable<long> ShareWith { get; }

        /// <summary>
        /// Gets the prepared document.
        /// </summary>
        public Document PreparedDocument { get; private set; }

        /// <summary>
        /// Gets the resolved author.
        /// </summary>
        public RemoteUser ResolvedAuthor { get; private set; }

        /// <summary>
        /// Gets the list of resolved share users.
        /// </summary>
        public List<RemoteUser> ResolvedShareWith { get; private set; }

        /// <summary>
        /// Resolves the user data.
        /// </summary>
        public async Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever,
            CancellationToken cancellationToken)
        {
            // The author is resolved first and stored even if the retriever returns null; only
            // share users are filtered for null.
            this.ResolvedAuthor = await userRetriever(AuthorId, cancellationToken);

            // Users are fetched one after another in ShareWith order, so the resolved list keeps
            // that order minus any that resolved to null. A null ShareWith throws here, after the
            // author is already set.
            var list = new List<RemoteUser>();
            foreach (var uid in ShareWith)
            {
                var user = await userRetriever(uid, cancellationToken);
                if (user != null) list.Add(user);
            }
            // Assigned only after every lookup succeeds, so a cancellation or failure leaves the
            // previous list (or null) in place.
            this.ResolvedShareWith = list;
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
            // PreparedDocument stays null until this completes and takes whatever the resolver
            // returns, including null.
            this.PreparedDocument = await documentResolver(DocumentId, DocumentExtension, DocumentPageCount, cancellationToken);
        }
    }
}
