namespace QuataTix.Models.Cards
{
    /// <summary>
    /// Contains card-related setting parameters.
    /// </summary>
    public static class CardSpecifications
    {
        /// <summary>
        /// Represents default card timer duration.
        /// </summary>
        public const double DefaultDurationSeconds = 5;
    }
}
