/*
 * Incoming half of a link, holding the source node and whether the link crosses a group boundary.
 * The shown extension methods build Connection objects instead.
 */
namespace DravoNia.Series
{
    public sealed class Socket<TNode>
        : ISocket<TNode> where TNode : class, INode<TNode>
    {
        private readonly TNode _source;
        private readonly bool _asDifferentGroup;

        public Socket(TNode source, bool asDifferentGroup)
        {
            this._source = source;
            this._asDifferentGroup = asDifferentGroup;
        }

        // public

        #region ISocket imprements

        public TNode Source { get { return this._source; } }

        public bool AsDifferentGroup { get { return this._asDifferentGroup; } }

        #endregion
    }
}
