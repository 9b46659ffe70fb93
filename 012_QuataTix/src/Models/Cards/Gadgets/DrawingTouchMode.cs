namespace QuataTix.Models.Cards.Gadgets
{
    /// <summary>
    /// Specifies pen mode.
    /// </summary>
    public enum DrawingTouchMode
    {
        /// <summary>
        /// Panning/Zooming mode.
        /// </summary>
        Panning,

        /// <summary>
        /// Penning mode.
        /// </summary>
        Pen,

        /// <summary>
        /// Eraser mode.
        /// </summary>
        Eraser,
    }
}
