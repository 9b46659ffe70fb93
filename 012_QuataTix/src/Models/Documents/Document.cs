/*
 * An immutable pair of identifiers, plus a mutable extension and frame count, for one document;
 * the constructor enforces that both identifiers are set.
 */
using System;

namespace QuataTix.Models.Documents
{
    public sealed class Document
    {
        private string _extension;

        /// <summary>
        /// Throws ArgumentException when localId is Guid.Empty or remoteId is 0. The extension and
        /// frame count are stored unchecked, so null or negative values are accepted.
        /// </summary>
        public Document(Guid localId, long remoteId, string extension, int frameCount)
        {
            if(localId == Guid.Empty || remoteId == 0L)
            {
                throw new ArgumentException();
            }

            LocalId = localId;
            RemoteId = remoteId;
            _extension = extension;
            FrameCount = frameCount;
        }

        public long RemoteId { get; }

        /// <summary>
        /// The value is stored as assigned and lowercased with invariant culture on every read, so
        /// setting "PDF" reads back as "pdf". Null stays null.
        /// </summary>
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }

        public int FrameCount { get; set; }

        public Guid LocalId { get; }
    }
}
