/*
 * Names the four kinds of entry a Timeline2 record can be.
 */
namespace QuataTix.Logic.Models.Remote
{
    public enum Timeline2EntryType
    {
        Share,
        Assignment,
        Submission,
        Reply
    }
}
