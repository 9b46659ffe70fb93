/*
 * Cached note row in the Notes table. It belongs to a course through the indexed LocalCourseId and
 * carries a version number, sync state flags, timestamps and an Order position. Server, user
 * serial and remote id are indexed for lookups.
 */
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("Notes")]
    public sealed class LocalNote
    {
        [PrimaryKey]
        public Guid LocalId { get; set; }

        [Indexed]
        public string ServerUri { get; set; }

        [Indexed]
        public long UserSerial { get; set; }

        [Indexed]
        public long RemoteId { get; set; }

        [Indexed]
        public Guid LocalCourseId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The version is a long, independent of the boolean state flags that follow.
        /// </summary>
        public long Version { get; set; }
        public bool IsMissing { get; set; }
        public bool IsModified { get; set; }
        public DateTime ModifiedAt { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime LastAccessedAt { get; set; }
        public int Order { get; set; }
        public bool IsConflicted { get; set; }
        public bool ForceUpload { get; set; }
        public DateTime ForceUploadRequestAt { get; set; }

        /// <summary>
        /// Typed DateTime, not bool, so its unset value is DateTime.MinValue.
        /// </summary>
        public DateTime Uploading { get; set; }
    }
}
