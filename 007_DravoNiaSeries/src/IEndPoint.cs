/*
 * Endpoint contracts: a group flag, and a covariant variant adding a source node.
 */
namespace DravoNia.Series
{
    public interface IEndPoint
    {
        bool AsDifferentGroup { get; }
    }

    public interface IPlug<out TNode> : IEndPoint where TNode : class, INode<TNode>
    {
        TNode Source { get; }
    }
}
