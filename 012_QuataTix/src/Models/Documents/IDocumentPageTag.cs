namespace QuataTix.Models.Documents
{
    /// <summary>
    /// Represents document setting on a card.
    /// </summary>
    public interface IDocumentPageTag
    {
        /// <summary>
        /// Document id.
        /// </summary>
        long Id { get; }

        /// <summary>
        /// Page number.
        /// </summary>
        int Page { get; }

        /// <summary>
        /// Who manifested page setting.
        /// </summary>
        long Author { get; }
    }
}
