/*
 * Immutable link between two nodes that serves as both the destination's socket and the source's
 * connector. TryConnectTo assigns one instance to both ends, so the two sides share a single
 * grouping flag.
 */
namespace DravoNia.Series
{
    public sealed class Connection<TNode>
        : IConnection<TNode> where TNode : class, INode<TNode>
    {
        private readonly TNode _source;
        private readonly TNode _destination;
        /// <summary>
        /// When true, the link only chains two groups, and group walks stop at it.
        /// </summary>
        private readonly bool _asDifferentGroup;

        public Connection(TNode source, TNode destination, bool asDifferentGroup)
        {
            this._source = source;
            this._destination = destination;
            this._asDifferentGroup = asDifferentGroup;
        }

        // public

        #region IConnection implements

        public TNode Source { get { return this._source; } }

        public TNode Destination { get { return this._destination; } }

        public bool AsDifferentGroup { get { return this._asDifferentGroup; } }

        #endregion
    }
}
