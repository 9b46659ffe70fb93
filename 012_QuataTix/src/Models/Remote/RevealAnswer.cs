namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Specifies participant submission permission.
    /// </summary>
    public enum RevealAnswer
    {
        /// <summary>
        /// Not opened.
        /// </summary>
        No,

        /// <summary>
        /// Published to teacher.
        /// </summary>
        Yes,

        /// <summary>
        /// Published to teacher on submission deadline passed.
        /// </summary>
        YesIfClosed,
    }
}
