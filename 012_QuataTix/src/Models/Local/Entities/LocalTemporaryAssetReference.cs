/*
 * Links an asset to a note through two indexed local Guid ids, with two state flags. The row has
 * its own LocalId as key.
 */
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("TemporaryAssetReferences")]
    public sealed class LocalTemporaryAssetReference
    {
        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public Guid LocalAssetId { get; set; }

        [Indexed]
        public Guid LocalNoteId { get; set; }

        public bool IsSaveExperienced { get; set; }
        public bool IsUploading { get; set; }
    }
}
