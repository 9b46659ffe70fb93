/*
 * Immutable description of a remote note: its id, its display name and a version number, all
 * stored exactly as given.
 */
namespace QuataTix.Logic.Models.Remote;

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

    public long NoteId
    {
        get { return _noteId; }
    }

    public string NoteName
    {
        get { return _noteName; }
    }

    public long Version
    {
        get { return _version; }
    }
}
