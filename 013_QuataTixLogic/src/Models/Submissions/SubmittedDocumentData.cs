/*
 * Read-only pairing of a submitted card clip with a flag saying whether its author is to be
 * hidden.
 */
using QuataTix.Logic.Models.Cards;

namespace QuataTix.Logic.Models.Submissions
{
    public sealed class SubmittedDocumentData
    {
        public SubmittedDocumentData(CardClip data, bool hideAuthor)
        {
            Data = data;
            HideAuthor = hideAuthor;
        }
        public CardClip Data { get; }

        public bool HideAuthor { get; }
    }
}
