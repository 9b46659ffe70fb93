/*
 * Three note states; Normal is first, so default(NoteConflictState) is Normal.
 */
namespace QuataTix.Services.Sessions
{
    public enum NoteConflictState
    {
        Normal,
        VersionConflict,
        NewVersionAvailable
    }
}
