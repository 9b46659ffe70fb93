/*
 * Persisted form of document metadata in the Documents table. Unlike Document, it adds ServerUri
 * and LastAccessedAt, and nothing here rejects an empty LocalId or a zero RemoteId.
 */
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("Documents")]
    public sealed class LocalDocument
    {
        private string _extension;

        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public string ServerUri { get; set; }

        [Indexed]
        public long RemoteId { get; set; }

        /// <summary>
        /// Read back in lowercase, matching Document.Extension.
        /// </summary>
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }

        public int FrameCount { get; set; }

        public DateTime LastAccessedAt { get; set; }
    }
}
