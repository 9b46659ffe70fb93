/*
 * One row of the AssetThumbnails table. It links to an asset through the indexed LocalAssetId and
 * records which frame and thumbnail size the image represents.
 */
using DravoNia.UI;
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("AssetThumbnails")]
    public sealed class LocalAssetThumbnail
    {
        private string _extension;

        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public Guid LocalAssetId { get; set; }

        public int FrameIndex { get; set; }
        public ThumbnailSize ThumbnailSize { get; set; }
        /// <summary>
        /// Lowercased with invariant culture on read; null stays null.
        /// </summary>
        public string Extension { get => _extension?.ToLowerInvariant(); set => _extension = value; }
    }
}
