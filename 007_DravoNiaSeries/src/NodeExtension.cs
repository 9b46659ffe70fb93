/*
 * Walks and rewires chains of nodes linked socket to connector. A series is the whole chain. A
 * group is a run of the chain joined by links whose AsDifferentGroup is false, so group walks stop
 * at a cross-group link while series walks do not. GetNodeState classifies a node from its two
 * link kinds and its fold flag, and TryConnectTo uses that state to choose the grouping. The
 * connect methods change sockets, connectors and IsFolded in place. When a folded node is
 * involved, they act on its group's end or top and then notify the top node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravoNia.Series
{
    public static class NodeExtension
    {
        // connected status

        public static ConnectionTarget WhereSocketIsConnectedTo<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            // A null socket gives Nothing; otherwise the link's AsDifferentGroup flag chooses
            // between the other two values.
            return node.Socket == null ? ConnectionTarget.Nothing
                : node.Socket.AsDifferentGroup ? ConnectionTarget.DifferentGroup
                : ConnectionTarget.SameGroup;
        }

        public static ConnectionTarget WhereConnectorIsConnectedTo<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            return node.Connector == null ? ConnectionTarget.Nothing
                : node.Connector.AsDifferentGroup ? ConnectionTarget.DifferentGroup
                : ConnectionTarget.SameGroup;
        }

        /// <summary>
        /// Classifies a node from the nine combinations of socket and connector targets plus its
        /// fold flag. The fold flag is read only when one of the two links stays inside the group.
        /// The final else covers only a socket and a connector that both cross groups.
        /// </summary>
        public static NodeState GetNodeState<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var isSocketConnectedTo = node.WhereSocketIsConnectedTo();
            var isConnectorConnectedTo = node.WhereConnectorIsConnectedTo();
            var isFolded = node.IsFolded;

            // With both links absent the node is unconnected, whatever IsFolded says.
            if (isSocketConnectedTo == ConnectionTarget.Nothing && isConnectorConnectedTo == ConnectionTarget.Nothing)
                // unconnected
                return NodeState.Unconnected;

            // 折り畳み
            if (isSocketConnectedTo == ConnectionTarget.Nothing && isConnectorConnectedTo == ConnectionTarget.SameGroup)
            {
                // 先頭
                if (!isFolded)
                {
                    return NodeState.TopOfGroup;
                }
                else
                {
                    // 末端ノード
                    var end = node.GetEndOfGroup();

                    // 末端ノードは何に接続しているか？
                    ConnectionTarget EndConnectorIsConnectedTo = end.WhereConnectorIsConnectedTo();
                    // GetEndOfGroup stops only at a null or cross-group connector, so only Nothing
                    // and DifferentGroup are expected here.
                    switch (EndConnectorIsConnectedTo)
                    {
                        case ConnectionTarget.Nothing:
                            return NodeState.TopOfFoldedGroup;

                        case ConnectionTarget.DifferentGroup:
                            return NodeState.TopOfFoldedGroupAndConnectingToGroup;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                }
            }
            else if (isSocketConnectedTo == ConnectionTarget.Nothing && isConnectorConnectedTo == ConnectionTarget.DifferentGroup)
            {
                // 何かに接続しているので常に接続中ステートになる
                // 折り畳みは無視
                return NodeState.ConnectingToGroup;
            }

            // 途中にあるノード
            else if (isSocketConnectedTo == ConnectionTarget.SameGroup && isConnectorConnectedTo == ConnectionTarget.Nothing)
            {
                // Last node of a group, with no outgoing link; when folded it is hidden under the
                // top.
                if (!isFolded)
                {
                    return NodeState.EndOfGroup;
                }
                else
                {
                    return NodeState.Folded;
                }
            }
            else if (isSocketConnectedTo == ConnectionTarget.SameGroup && isConnectorConnectedTo == ConnectionTarget.SameGroup)
            {
                if (!isFolded)
                {
                    return NodeState.InGroup;
                }
                else
                {
                    return NodeState.Folded;
                }
            }
            else if (isSocketConnectedTo == ConnectionTarget.SameGroup && isConnectorConnectedTo == ConnectionTarget.DifferentGroup)
            {
                // A group end that leads into another group; when folded it is hidden like the
                // rest of its group.
                if (!isFolded)
                {
                    return NodeState.EndOfGroupAndConnectingToGroup;
                }
                else
                {
                    return NodeState.Folded;
                }
            }
            else if (isSocketConnectedTo == ConnectionTarget.DifferentGroup && isConnectorConnectedTo == ConnectionTarget.Nothing)
            {
                // 何かに接続しているので常に接続中ステートになる
                // 折り畳みは無視
                return NodeState.Isolated;
            }
            else if (isSocketConnectedTo == ConnectionTarget.DifferentGroup && isConnectorConnectedTo == ConnectionTarget.SameGroup)
            {
                // 先頭
                if (!isFolded)
                {
                    // A top whose socket comes from another group gets the same result as a top
                    // with no socket.
                    return NodeState.TopOfGroup;
                }
                else
                {
                    // 末端ノード
                    var end = node.GetEndOfGroup();

                    // 末端ノードは何に接続しているか？
                    ConnectionTarget endIsConnectorConnectedTo = end.WhereConnectorIsConnectedTo();
                    switch (endIsConnectorConnectedTo)
                    {
                        case ConnectionTarget.Nothing:
                            return NodeState.TopOfFoldedGroup;

                        case ConnectionTarget.DifferentGroup:
                            return NodeState.TopOfFoldedGroupAndConnectingToGroup;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            else
            {
                // 何かに接続しているので常に接続中ステートになる
                // 折り畳みは無視
                return NodeState.IsolatedAndConnectingToGroup;
            }
        }

        // basic methods

        public static TNode GetConnectorDestination<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            // Null when there is no outgoing link; FoldSeries and IsBelongConnectionFrom stop on
            // that null.
            return node.Connector == null ? null : node.Connector.Destination;
        }

        public static TNode GetSocketSource<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            return node.Socket == null ? null : node.Socket.Source;
        }

        /// <summary>
        /// Builds a new Connection that describes the outgoing link with the node as its source,
        /// instead of returning the stored connector object.
        /// </summary>
        public static IConnection<TNode> GetOwnedConnection<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            return node.Connector == null ? null
                : new Connection<TNode>(node, node.Connector.Destination, node.Connector.AsDifferentGroup);
        }

        // methods about group

        /// <summary>
        /// 同じグループ内でノードを末端まで列挙します（引数のノードを含む）
        /// </summary>
        public static IEnumerable<TNode> EnumerateUntilEndOfGroup<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            // The starting node is yielded first, so the sequence is never empty even for a lone
            // node.
            yield return node;

            TNode current = node;
            // Stops at a missing connector or at a link into another group.
            while (current.Connector != null && !current.Connector.AsDifferentGroup)
            {
                yield return current.Connector.Destination;

                current = current.Connector.Destination;
            }
        }

        /// <summary>
        /// 同じグループ内でノードを先頭まで列挙します（引数のノードを含む）
        /// </summary>
        public static IEnumerable<TNode> EnumerateUntilTopOfGroup<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            yield return node;

            var current = node;
            // Mirror of the forward walk: it stops at a missing socket or at a socket from another
            // group.
            while (current.Socket != null && !current.Socket.AsDifferentGroup)
            {
                yield return current.Socket.Source;

                current = current.Socket.Source;
            }
        }

        /// <summary>
        /// Follows same-group sockets backwards; a node whose socket is null or cross-group is its
        /// own top.
        /// </summary>
        public static TNode GetTopOfGroup<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var current = node;
            while (current.Socket != null && !current.Socket.AsDifferentGroup)
            {
                current = current.Socket.Source;
            }

            return current;
        }

        /// <summary>
        /// Follows same-group connectors forwards; a node whose connector is null or cross-group is
        /// its own end.
        /// </summary>
        public static TNode GetEndOfGroup<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var current = node;
            while (current.Connector != null && !current.Connector.AsDifferentGroup)
            {
                current = current.Connector.Destination;
            }

            return current;
        }

        /// <summary>
        /// Clears IsFolded from the group's top to its end, whichever member it is called on.
        /// </summary>
        public static void UnfoldGroup<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var top = GetTopOfGroup(node);
            foreach (var n in EnumerateUntilEndOfGroup(top))
            {
                n.IsFolded = false;
            }
        }

        public static void FoldGroup<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var top = GetTopOfGroup(node);

            // A top with no outgoing link is left unfolded, but a single top whose link leads to
            // another group is still folded.
            if (top.Connector == null) return;

            foreach (var n in EnumerateUntilEndOfGroup(top))
            {
                n.IsFolded = true;
            }
        }

        /// <summary>
        /// Folds group after group, starting at the top of the group containing node. Example: with
        /// A-B linked across groups to C-D, a call on B folds A and B, jumps from end B to C, folds
        /// C and D, and stops because D has no connector.
        /// </summary>
        public static void FoldSeries<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var topOfSeries = GetTopOfGroup(node);

            var top = topOfSeries;
            while (top != null)
            {
                top.FoldGroup();

                var end = top.GetEndOfGroup();

                top = end.GetConnectorDestination();
            }
        }

        // methods about series

        public static IEnumerable<TNode> EnumerateUntilEndOfSeries<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            // Unlike the group walk, this one crosses cross-group links and stops only where a
            // connector is null.
            yield return node;

            var current = node;
            while (current.Connector != null)
            {
                yield return current.Connector.Destination;

                current = current.Connector.Destination;
            }
        }

        public static IEnumerable<TNode> EnumerateUntilTopOfSeries<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            yield return node;

            var current = node;
            while (current.Socket != null)
            {
                yield return current.Socket.Source;

                current = current.Socket.Source;
            }
        }

        public static TNode GetTopOfSeries<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var current = node;
            while (current.Socket != null)
            {
                current = current.Socket.Source;
            }

            return current;
        }

        public static TNode GetEndOfSeries<TNode>(this TNode node)
            where TNode : class, INode<TNode>
        {
            var current = node;
            while (current.Connector != null)
            {
                current = current.Connector.Destination;
            }

            return current;
        }

        // connect

        public static bool IsBelongConnectionFrom<TNode>(this TNode checking, TNode target)
            where TNode : class, INode<TNode>
        {
            // True when checking is target itself or can be reached from target by following
            // connectors. Example: in the chain A to B to C, C.IsBelongConnectionFrom(A) is true,
            // so TryConnectTo refuses to link C to A.
            var current = target;
            while (current != null)
            {
                if (object.ReferenceEquals(current, checking)) return true;

                current = current.GetConnectorDestination();
            }

            return false;
        }

        /// <summary>
        /// Cuts the outgoing link of node, or of its group's end when node is folded and
        /// dealingTogetherFoldedGroup is true; both ends lose the link.
        /// </summary>
        public static void Disconnect<TNode>(this TNode node, bool dealingTogetherFoldedGroup = true)
            where TNode : class, INode<TNode>
        {
            var subject = node.IsFolded && dealingTogetherFoldedGroup ? node.GetEndOfGroup() : node;
            if (subject.Connector == null) return;

            var destination = subject.Connector.Destination;

            destination.Socket = null;
            // After losing its socket, the destination keeps its fold flag only if a same-group
            // connector still makes it a group top; otherwise it belongs to no group and is
            // unfolded.
            if (destination.Connector == null || destination.Connector.AsDifferentGroup)
            {
                destination.IsFolded = false;
            }

            subject.Connector = null;
            // The subject is unfolded unless a same-group socket keeps it inside a group.
            if (subject.Socket == null || subject.Socket.AsDifferentGroup)
            {
                subject.IsFolded = false;
            }

            // 折り畳まれたノードが切断された場合、グループの状態を更新してもらう
            if (node.IsFolded)
            {
                // Checked after the unfolding above, so when subject is node itself a just-cleared
                // flag skips the notification.
                var top = node.GetTopOfGroup();
                top.NotifyGroupConnectionChanged();
            }
        }

        /// <summary>
        /// Links from, or its group's end when it is folded and dealingTogetherFoldedGroup is true,
        /// to `to`, replacing any link either side already has. Returns false when the link would
        /// close a loop, and throws for an unknown option.
        /// </summary>
        public static bool TryConnectTo<TNode>(this TNode from, TNode to, ConnectingOption option = ConnectingOption.AsSameGroupIfPossible, bool dealingTogetherFoldedGroup = true)
            where TNode : class, INode<TNode>
        {
            var subject = from.IsFolded && dealingTogetherFoldedGroup ? from.GetEndOfGroup() : from;
            // Refuses when the subject is `to` or can be reached from `to`, since the chain would
            // then loop back on itself.
            if (subject.IsBelongConnectionFrom(to)) return false;
            var destination = to;

            // 接続する前に折り畳み状態を記憶しておいて、接続後に復元する

            var subIsFolded = subject.IsFolded;
            // Disconnect may unfold the subject as it loses its connector, so the flag saved just
            // before is put back.
            subject.Disconnect(dealingTogetherFoldedGroup);
            subject.IsFolded = subIsFolded;

            bool asDifferentGroup;
            switch (option)
            {
                case ConnectingOption.AsSameGroupIfPossible:
                    // Example: linking to an unconnected node or to the top of a folded group
                    // makes a cross-group link, while linking to an unfolded TopOfGroup node
                    // merges the two groups.
                    NodeState ditNodeState = destination.GetNodeState();
                    // 接続先が繋がっていないノードで同じグループにすることはできない
                    // また折り畳まれたグループの最初尾にある場合、同じグループにせず、単に繋げる

                    asDifferentGroup = ditNodeState == NodeState.Unconnected
                        || ditNodeState == NodeState.TopOfFoldedGroup
                        || ditNodeState == NodeState.TopOfFoldedGroupAndConnectingToGroup;
                    break;

                case ConnectingOption.AsSameGroup:
                    asDifferentGroup = false;
                    break;

                case ConnectingOption.AsDifferentGroup:
                    asDifferentGroup = true;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("option");
            }


            // When `to` already has a parent, that parent's outgoing link is cut without the
            // folded-group redirect, and `to`'s fold flag, which Disconnect may clear, is
            // restored.
            if (destination.Socket != null)
            {
                // 先に繋がれていた親ノードを、親ノードの親ノードに繋げる

                var isFolded = destination.IsFolded;
                destination.Socket.Source.Disconnect(false);
                destination.IsFolded = isFolded;
            }

            // 新規に親子関係を作成する

            var connection = new Connection<TNode>(subject, destination, asDifferentGroup);
            // The same object becomes the destination's socket and the subject's connector, so
            // both ends read one grouping flag.
            destination.Socket = connection;
            subject.Connector = connection;

            // 折り畳まれたノードの場合、折り畳まれていないグループでconnectorのみグループになっている場合の解消

            // 子ノードが異なるグループではない場合
            // 子ノード以下のグループが折り畳まれているか、折り畳まれていないかを同期する

            if (!connection.AsDifferentGroup)
            {
                // A same-group link pulls the destination's group into the subject's group, so
                // every node from the destination to its group's end takes the subject's fold
                // flag.
                foreach (var nodeFollowedByDestination in destination.EnumerateUntilEndOfGroup())
                {
                    nodeFollowedByDestination.IsFolded = subject.IsFolded;
                }
            }

            // 折り畳まれたノードの場合、繋がったグループの状態を更新してもらう

            if (from.IsFolded)
            {
                // A top whose connector crosses to another group forms a one-node group, so it is
                // unfolded before the top is notified.
                var top = from.GetTopOfGroup();

                if (top.Connector != null && top.Connector.AsDifferentGroup && top.IsFolded)
                {
                    top.IsFolded = false;
                }

                top.NotifyGroupConnectionChanged();
            }

            return true;
        }

        /// <summary>
        /// Removes node, or its whole folded group when dealingTogeherFoldedGroup is true, from the
        /// chain and splices its former parent to its former child.
        /// </summary>
        public static void GetOutOfConnection<TNode>(this TNode node, bool dealingTogeherFoldedGroup = true)
            where TNode : class, INode<TNode>
        {
            var subject = node.IsFolded && dealingTogeherFoldedGroup ? node.GetTopOfGroup() : node;
            var subjectEnd = node.IsFolded && dealingTogeherFoldedGroup ? node.GetEndOfGroup() : node;

            // With both a parent and a child, TryConnectTo from parent to child also cuts both old
            // links. The bridge is cross-group if either old link was: for a parent linked across
            // groups to a node whose link to its child stays in-group, the new parent-to-child
            // link is cross-group.
            if (subject.Socket != null && subjectEnd.Connector != null)
            {
                var useGroup = subject.Socket.AsDifferentGroup || subjectEnd.Connector.AsDifferentGroup;
                var isSucceedToConnect = subject.Socket.Source
                    .TryConnectTo(
                        subjectEnd.Connector.Destination,
                        useGroup ? ConnectingOption.AsDifferentGroup : ConnectingOption.AsSameGroup,
                        dealingTogeherFoldedGroup);

                if (!isSucceedToConnect) return;
            }
            else if (subject.Socket != null)
            {
                // With only a parent, cutting the parent's connector detaches the node.
                subject.Socket.Source.Disconnect(dealingTogeherFoldedGroup);
            }
            else if (subjectEnd.Connector != null)
            {
                // With only a child, the node's own outgoing link is cut.
                subjectEnd.Disconnect(dealingTogeherFoldedGroup);
            }
        }

        /// <summary>
        /// Inserts interrupting, or its folded group, between connection.Source and
        /// connection.Destination. It first leaves its current place, then the source is linked to
        /// its top and its end to the destination. Returns false for a null connection, for a
        /// self-insertion, or when a link is refused.
        /// </summary>
        public static bool TryInterruptInto<TNode>(this TNode interrupting, IConnection<TNode> connection, bool dealingTogeherFoldedGroup = true)
            where TNode : class, INode<TNode>
        {
            if (connection == null) return false;

            var from = (interrupting.IsFolded && dealingTogeherFoldedGroup ? interrupting.GetEndOfGroup() : interrupting);
            // Inserting into a link it already ends or starts is refused: its end already is the
            // source, or its top already is the destination.
            if (object.ReferenceEquals(from, connection.Source)) return false;

            var to = interrupting.IsFolded && dealingTogeherFoldedGroup ? interrupting.GetTopOfGroup() : interrupting;
            if (object.ReferenceEquals(to, connection.Destination)) return false;

            // A cross-group link whose source is folded accepts only a folded group.
            if (connection.AsDifferentGroup)
            {
                TNode conSrc = connection.Source;
                if (conSrc.IsFolded && !to.IsFolded)
                {
                    return false;
                }
            }

            // A folded incoming group stays separate after the source; otherwise the source joins
            // it if possible. The link to the destination keeps the original link's grouping.
            var options1 = to.IsFolded && dealingTogeherFoldedGroup ? ConnectingOption.AsDifferentGroup : ConnectingOption.AsSameGroupIfPossible;
            var options2 = connection.AsDifferentGroup ? ConnectingOption.AsDifferentGroup : ConnectingOption.AsSameGroup;

            // The extraction runs before either new link, so a false return below leaves
            // interrupting already detached.
            interrupting.GetOutOfConnection(dealingTogeherFoldedGroup);

            // TryConnectTo first disconnects whatever it links from, so these two calls rewire the
            // old source-to-destination link around the inserted nodes.
            if (!connection.Source.TryConnectTo(to, options1, dealingTogeherFoldedGroup))
            {
                return false;
            }
            if (!from.TryConnectTo(connection.Destination, options2, dealingTogeherFoldedGroup))
            {
                return false;
            }

            return true;
        }
    }
}
