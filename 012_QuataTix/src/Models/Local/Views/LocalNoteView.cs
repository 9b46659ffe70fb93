/*
 * Mutable projection of a note's local id, remote id and name.
 */
using System;

namespace QuataTix.Models.Local.Views
{
    public sealed class LocalNoteView
    {
        public Guid LocalNoteId { get; set; }
        public long RemoteNoteId { get; set; }
        public string NoteName { get; set; }
    }
}
