/*
 * Row in DocumentSnapshotAnnotationThumbnails, keyed per document and snapshot through two indexed
 * columns. It has no Generation column, unlike the non-snapshot annotation thumbnail.
 */
using DravoNia.UI;
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("DocumentSnapshotAnnotationThumbnails")]
    public sealed class LocalDocumentSnapshotAnnotationThumbnail
    {
        private string _extension;

        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public Guid LocalDocumentId { get; set; }

        /// <summary>
        /// A long, the same type as DocumentAttachment.SnapshotId.
        /// </summary>
        [Indexed]
        public long SnapshotId { get; set; }

        public int FrameIndex { get; set; }
        public ThumbnailSize ThumbnailSize { get; set; }
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }
        public bool NotExist { get; set; }
    }
}
