namespace QuataTix.Events.Print
{
    /// <summary>
    /// Specifies print task status.
    /// </summary>
    public enum PrintTaskState
    {
        /// <summary>
        /// Specifies do nothing.
        /// </summary>
        Idle,

        /// <summary>
        /// Previewing now.
        /// </summary>
        Previewing,

        /// <summary>
        /// Printing now.
        /// </summary>
        Printing,
    }
}
