/*
 * Names the four actions a submission notification can carry.
 */
namespace QuataTix.Logic.Models.Remote
{
    public enum SubmissionNotificationAction
    {
        Close,
        Delete,
        New,
        Update
    }
}
