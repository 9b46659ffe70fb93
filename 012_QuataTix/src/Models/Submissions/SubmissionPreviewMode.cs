namespace QuataTix.Models.Submissions
{
    /// <summary>
    /// Submission preview page view order.
    /// </summary>
    public enum SubmissionPreviewMode
    {
        /// <summary>
        /// Arrange as history order.
        /// </summary>
        OrderByTimestampAscending,

        /// <summary>
        /// The same as <see cref="OrderByTimestampAscending"/>, but order by <see cref="Models.Local.Api.LocalParticipant.SignInId"/>.
        /// </summary>
        OrderByTimestampDescending,

        /// <summary>
        /// Arrange as <see cref="Models.Local.Api.LocalParticipant.SignInId"/> order.
        /// </summary>
        OrderBySignInId,

        /// <summary>
        /// Do not dispay participant names.
        /// </summary>
        SuppressName,
    }
}
