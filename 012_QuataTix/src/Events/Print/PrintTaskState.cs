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

        /// <summary>
        /// The print task has ended.
        /// </summary>
        Completed,

        /// <summary>
        /// The print task has failed.
        /// </summary>
        Exception,

        /// <summary>
        /// The print task has been released.
        /// </summary>
        Deactive,
    }
}
