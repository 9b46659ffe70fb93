namespace QuataTix.Models
{
    /// <summary>
    /// Represents launguage setting.
    /// </summary>
    public struct LanguageOption
    {
        /// <summary>
        /// Resource name.
        /// </summary>
        public string ResourceName;

        /// <summary>
        /// Language tag.
        /// </summary>
        public string LanguageTag;
    }
}
