namespace QuataTix.Logic.Models.Submissions
{
    /// <summary>
    /// Represents a record of submission tag.
    /// </summary>
    public sealed class SubmissionTag
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="number">The tag number.</param>
        /// <param name="message">The tag message.</param>
        public SubmissionTag(long number, string message)
        {
            // Plain value holder; neither the number nor the message is validated, so Message may
            // be null.
            this.Number = number;
            this.Message = message;
        }

        /// <summary>
        /// Gets the tag number.
        /// </summary>
        public long Number { get; }

        /// <summary>
        /// Gets the tag message.
        /// </summary>
        public string Message { get; }
    }
}
