/*
 * Choices for how a submission preview orders its entries or hides names.
 */
namespace QuataTix.Logic.Models.Submissions
{
    public enum SubmissionPreviewMode
    {
        OrderByTimestampAscending,
        OrderByTimestampDescending,
        OrderBySignInId,
        SuppressName
    }
}
