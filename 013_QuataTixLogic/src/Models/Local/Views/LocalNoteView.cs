using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Views
{
    /// <summary>
    /// ノートの情報を表します。
    /// </summary>
    public sealed class LocalNoteView
    {
        /// <summary>
        /// ローカルノートID
        /// </summary>
        public Guid LocalNoteId { get; set; }

        /// <summary>
        /// The note's id on the server, paired with the local Guid.
        /// </summary>
        public long RemoteNoteId { get; set; }

        /// <summary>
        /// ノートの名前
        /// </summary>
        public string NoteName { get; set; }
    }
}
