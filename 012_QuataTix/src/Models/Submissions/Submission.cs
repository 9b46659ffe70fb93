/*
 * Immutable pair of a submission number and its message text, both fixed by the constructor and
 * exposed through get-only properties.
 */
namespace QuataTix.Models.Submissions
{
    public sealed class Submission
    {
        private readonly long _number;
        private readonly string _message;

        public Submission( long number, string message )
        {
            _number = number;
            _message = message;
        }

        public long Number { get { return _number; } }
        public string Message { get { return _message; } }
    }
}
