namespace DravoNia.Series
{
    /// <summary>
    /// Defines the state of a connection.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// Hides the connection.
        /// </summary>
        Invisible = 0,

        /// <summary>
        /// Shows the connection from one node to another.
        /// </summary>
        Node2Node = 1,

        /// <summary>
        /// Shows the connection from a node to a group.
        /// </summary>
        Node2Group = 2,

        /// <summary>
        /// Shows the connection from one group to another.
        /// </summary>
        Group2Group = 3,
    }
}
