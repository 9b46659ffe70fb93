/*
 * Outgoing half of a link, holding only the destination and the grouping flag. The shown extension
 * methods build Connection objects instead.
 */
namespace DravoNia.Series
{
    public sealed class Connector<TNode>
        : IConnector<TNode> where TNode : class, INode<TNode>
    {
        private readonly TNode _destination;
        private readonly bool _asDifferentGroup;

        public Connector(TNode destination, bool asDifferentGroup)
        {
            this._destination = destination;
            this._asDifferentGroup = asDifferentGroup;
        }

        // public

        #region IConnector imprements

        public TNode Destination { get { return this._destination; } }

        public bool AsDifferentGroup { get { return this._asDifferentGroup; } }

        #endregion
    }
}
