/*
 * An immutable header for a remote note, carrying its id, its name and a version number; the
 * constructor sets all three and the getters only read them.
 */
namespace QuataTix.Models.Remote
{
    public sealed class RemoteNoteHeader
    {
        private readonly long _noteId;
        private readonly string _noteName;
        private readonly long _version;

        public RemoteNoteHeader(long noteId, string noteName, long version)
        {
            _noteId = noteId;
            _noteName = noteName;
            _version = version;
        }

        public long NoteId => _noteId;
        public string NoteName => _noteName;
        public long Version => _version;
    }
}
