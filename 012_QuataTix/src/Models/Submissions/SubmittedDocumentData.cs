/*
 * Couples a card clip with a flag for hiding its author; neither can change after construction.
 */
using QuataTix.Models.Cards;

namespace QuataTix.Models.Submissions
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
