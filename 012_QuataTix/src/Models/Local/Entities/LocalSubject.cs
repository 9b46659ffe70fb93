/*
 * Subjects table row holding a subject's name and its server, user and remote keys.
 */
using SQLite;
using System;

namespace QuataTix.Models.Local.Entities
{
    [Table("Subjects")]
    public sealed class LocalSubject
    {
        [PrimaryKey]
        public Guid LocalId { get; set; }

        public string Name { get; set; }

        [Indexed]
        public string ServerUri { get; set; }

        [Indexed]
        public long UserSerial { get; set; }

        [Indexed]
        public long RemoteId { get; set; }

        /// <summary>
        /// Marked Obsolete, so any code reading or writing it gets a compiler warning.
        /// </summary>
        [Obsolete]
        public bool IsMissing { get; set; }
    }
}
