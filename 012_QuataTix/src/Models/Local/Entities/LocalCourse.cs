/*
 * Cached course row in the Courses table. It points to its subject and user group by their local
 * Guid ids rather than remote ids, and indexes server, user serial and remote id for lookups.
 */
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("Courses")]
    public sealed class LocalCourse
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
        public Guid LocalSubjectId { get; set; }

        [Indexed]
        public Guid LocalUserGroupId { get; set; }

        public bool IsMissing { get; set; }
        public bool IsOwn { get; set; }
        public bool InSchool { get; set; }

        /// <summary>
        /// Left at DateTime.MinValue when never set. LocalCourseExtension maps that value to the
        /// fallback year string "2014".
        /// </summary>
        public DateTime CreatedAt { get; set; }
        public bool IsArchive { get; set; }
    }
}
