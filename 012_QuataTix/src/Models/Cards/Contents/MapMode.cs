namespace QuataTix.Models.Cards.Contents
{
    /// <summary>
    /// Serpeficies map style.
    /// </summary>
    public enum MapMode
    {
        /// <summary>
        /// Standard.
        /// </summary>
        Standard,
        /// <summary>
        /// Hybrid.
        /// </summary>
        Hybrid,
        /// <summary>
        /// Satellite.
        /// </summary>
        Satellite,
    }
}
