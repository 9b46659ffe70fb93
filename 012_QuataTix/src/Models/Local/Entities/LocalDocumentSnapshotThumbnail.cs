/*
 * Row in DocumentSnapshotThumbnails. It is addressed by the indexed LocalDocumentId and SnapshotId
 * and holds the frame, size and extension of one image.
 */
using DravoNia.UI;
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("DocumentSnapshotThumbnails")]
    public sealed class LocalDocumentSnapshotThumbnail
    {
        private string _extension;

        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public Guid LocalDocumentId { get; set; }

        [Indexed]
        public long SnapshotId { get; set; }

        public int FrameIndex { get; set; }
        public ThumbnailSize ThumbnailSize { get; set; }
        /// <summary>
        /// Lowercased with invariant culture on each read.
        /// </summary>
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }
    }
}
