namespace QuataTix.Models.Cards.Gadgets
{
    /// <summary>
    /// Specifies BGM playback mode.
    /// </summary>
    public enum BgmMode
    {
        /// <summary>
        /// No BGM.
        /// </summary>
        None,

        /// <summary>
        /// Continue previous BGM.
        /// </summary>
        Continue,

        /// <summary>
        /// Plays new BGM.
        /// </summary>
        New,
    }
}
