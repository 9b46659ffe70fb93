/*
 * Pairs a submission number with the comment attached to it; both are fixed at construction and
 * cannot change.
 */
namespace QuataTix.Models.Submissions
{
    public sealed class SubmissionTag
    {
        public SubmissionTag(long number, string message)
        {
            Number = number;
            Message = message;
        }

        /// <summary>
        /// 提出答案の番号。
        /// </summary>
        public long Number { get; }

        /// <summary>
        /// 提出答案に添付するコメント。
        /// </summary>
        public string Message { get; }
    }
}
