using System;
using System.Threading.Tasks;
using System.Threading;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Documents;

namespace QuataTix.Models.Remote 
{
    /// <summary>
    /// Represents a timeline event type.
    /// </summary>
    public enum Timeline2EntryType 
    {
        /// <summary>
        /// Share.
        /// </summary>
        Share,
        /// <summary>
        /// Assignment.
        /// </summary>
        Assignment,
        /// <summary>
        /// Submission.
        /// </summary>
        Submission,
        /// <summary>
        /// Reply.
        /// </summary>
        Reply,
    }

    /// <summary>
    /// Represents distribute event content.
    /// </summary>
    public interface ITimeline2EntryValue
    {
        /// <summary>
        /// userRetriever maps a user id to a RemoteUser. The same token is handed to each lookup,
        /// so cancelling it stops resolution.
        /// </summary>
        Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever, CancellationToken cancellationToken);
        /// <summary>
        /// documentResolver receives a long id, a string and an int and yields a Document.
        /// Cancellation flows through the token.
        /// </summary>
        Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver, CancellationToken cancellationToken);
    }
}
