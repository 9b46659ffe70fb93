/*
 * Row in DocumentThumbnails holding one frame's thumbnail for a document, looked up through the
 * indexed LocalDocumentId, with a Generation counter.
 */
using DravoNia.UI;
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("DocumentThumbnails")]
    public sealed class LocalDocumentThumbnail
    {
        private string _extension;

        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public Guid LocalDocumentId { get; set; }

        public int FrameIndex { get; set; }

        public ThumbnailSize ThumbnailSize { get; set; }

        /// <summary>
        /// Stored as assigned but always read in lowercase, or as null.
        /// </summary>
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }

        public long Generation { get; set; }
    }
}
