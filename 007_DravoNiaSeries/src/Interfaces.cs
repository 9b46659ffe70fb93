/*
 * Contracts for chained nodes, each with at most one incoming socket and one outgoing connector.
 * Each side reports whether its link crosses a group boundary, and IConnection joins both sides so
 * one object can serve both ends.
 */
namespace DravoNia.Series
{
    public interface INode<T>
            where T : class, INode<T>
    {
        bool IsFolded { get; set; }
        ISocket<T> Socket { get; set; }
        IConnector<T> Connector { get; set; }
        /// <summary>
        /// Disconnect and TryConnectTo call this on a group's top node after a folded node's links
        /// change.
        /// </summary>
        void NotifyGroupConnectionChanged();
    }

    public interface IConnecting
    {
        bool AsDifferentGroup { get; }
    }

    public interface ISocket<out TNode> : IConnecting
        where TNode : class, INode<TNode>
    {
        TNode Source { get; }
    }

    public interface IConnector<out TNode> : IConnecting
        where TNode : class, INode<TNode>
    {
        TNode Destination { get; }
    }

    public interface IConnection<TNode> : ISocket<TNode>, IConnector<TNode>
        where TNode : class, INode<TNode>
    {
    }
}
