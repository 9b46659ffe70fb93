using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// Represents an assignment timeline entry.
    /// </summary>
    public sealed class AssignmentTimeline2EntryValue : ITimeline2EntryValue
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="submissionNumber">The submission number.</param>
        /// <param name="message">The message.</param>
        /// <param name="expiry">The deadline.</param>
        /// <param name="authorId">The author identifier.</param>
        /// <param name="authorDisplayName">The display name of the author.</param>
        public AssignmentTimeline2EntryValue(long submissionNumber, string message, DateTimeOffset? expiry,
            long authorId, string authorDisplayName)
        {
            // Carries no document, so only the author needs resolving; Expiry is null when there
            // is no deadline.
            this.SubmissionNumber = submissionNumber;
            this.Message = message;
            this.Expiry = expiry;
            this.AuthorId = authorId;
            this.AuthorDisplayName = authorDisplayName;
        }

        /// <summary>
        /// Gets the submission number.
        /// </summary>
        public long SubmissionNumber { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets the deadline.
        /// </summary>
        public DateTimeOffset? Expiry { get; }

        /// <summary>
        /// Gets the author identifier.
        /// </summary>
        public long AuthorId { get; }

        /// <summary>
        /// Gets the display name of the author.
        /// </summary>
        public string AuthorDisplayName { get; }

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
            // Stores the retriever's result as is, so ResolvedAuthor may be null when the user
            // cannot be found.
            this.ResolvedAuthor = await userRetriever(AuthorId, cancellationToken);
        }

        /// <summary>
        /// Satisfies the timeline entry contract without doing anything, since an assignment entry
        /// has no document; the resolver is never called.
        /// </summary>
        public Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver,
            CancellationToken cancellationToken)
        {
            // A completed task, so callers can await every entry kind uniformly at no cost.
            return Task.FromResult(0);
        }
    }
}
