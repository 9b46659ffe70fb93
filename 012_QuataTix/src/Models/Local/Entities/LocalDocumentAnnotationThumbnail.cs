/*
 * Row in DocumentAnnotationThumbnails for one frame and size of a document, linked through the
 * indexed LocalDocumentId.
 */
using DravoNia.UI;
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("DocumentAnnotationThumbnails")]
    public sealed class LocalDocumentAnnotationThumbnail
    {
        private string _extension;

        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public Guid LocalDocumentId { get; set; }

        public int FrameIndex { get; set; }
        public ThumbnailSize ThumbnailSize { get; set; }
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }
        /// <summary>
        /// Generation is a long counter and NotExist a separate flag. Neither is tied to the other
        /// by any code in this class.
        /// </summary>
        public long Generation { get; set; }
        public bool NotExist { get; set; }
    }
}
