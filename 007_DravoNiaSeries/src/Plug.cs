/*
 * Immutable plug: the constructor fixes source and group flag, and the getters return them
 * unchanged.
 */
namespace DravoNia.Series
{
    public sealed class Plug<TNode> : IPlug<TNode> where TNode : class, INode<TNode>
    {
        readonly TNode _source;
        readonly bool _asDifferentGroup;

        /// <summary>
        /// A null source is accepted and returned as is; nothing validates it.
        /// </summary>
        public Plug(TNode source, bool asDifferentGroup)
        {
            _source = source;
            _asDifferentGroup = asDifferentGroup;
        }

        public TNode Source 
        {
            get { return _source; }
        }

        public bool AsDifferentGroup 
        {
            get { return _asDifferentGroup; }
        }
    }
}
