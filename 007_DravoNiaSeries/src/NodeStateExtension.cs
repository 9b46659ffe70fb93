/*
 * Turns node states into drawing decisions. FoldingTransitionFrom compares a node's state before
 * and after a change to tell whether it was folded away under a group top, folded into the top,
 * restored, or unchanged. ToConnectorState picks how the node's outgoing connector line is shown,
 * and the wait usage changes only the result for group tops.
 */
using System;

namespace DravoNia.Series
{
    public static class NodeStateExtension
    {
        /// <summary>
        /// Checks run in order, so changes to or from Folded win. Example: Folded to
        /// TopOfFoldedGroup gives UnfoldingFromUnder, and TopOfFoldedGroup to
        /// TopOfFoldedGroupAndConnectingToGroup gives Unchanged because both are folded tops.
        /// </summary>
        public static FoldingTransition FoldingTransitionFrom(NodeState oldState, NodeState newState)
        {
            if (oldState != NodeState.Folded && newState == NodeState.Folded)
                return FoldingTransition.FoldingToUnder;

            if (oldState == NodeState.Folded && newState != NodeState.Folded)
                return FoldingTransition.UnfoldingFromUnder;

            if (oldState != NodeState.TopOfFoldedGroup && oldState != NodeState.TopOfFoldedGroupAndConnectingToGroup
                && (newState == NodeState.TopOfFoldedGroup || newState == NodeState.TopOfFoldedGroupAndConnectingToGroup))
                return FoldingTransition.FoldingToOver;

            if ((oldState == NodeState.TopOfFoldedGroup || oldState == NodeState.TopOfFoldedGroupAndConnectingToGroup)
                && newState != NodeState.TopOfFoldedGroup && newState != NodeState.TopOfFoldedGroupAndConnectingToGroup)
                return FoldingTransition.UnfoldingFromOver;

            return FoldingTransition.Unchanged;
        }

        /// <summary>
        /// Every NodeState value has a case, so the default throws only for values outside the
        /// enum.
        /// </summary>
        public static ConnectorState ToConnectorState(this NodeState state, WaitTransitionUsage waitTransitionUsage)
        {
            switch (state)
            {
                case NodeState.Unconnected:
                    // 非表示
                    return ConnectorState.Invisible;

                case NodeState.Folded:
                    // 畳まれたノードの接続線は完全に非表示にする
                    return ConnectorState.Invisible;

                case NodeState.ConnectingToGroup:
                    return ConnectorState.Node2Group;

                case NodeState.TopOfGroup:
                    // Only here does the wait usage matter: the line is hidden while its own group
                    // unfolds, drawn node-to-group while a connected group unfolds, and otherwise
                    // drawn node-to-node.
                    switch (waitTransitionUsage)
                    {
                        case WaitTransitionUsage.UnfoldingGroup:
                            // 既存グループを展開中なので完全に非表示にする
                            // なお同階層のノードを移動する場合は、切断、接続、折り畳み制御がいずれも行われないので
                            // この制御は行われない
                            return ConnectorState.Invisible;

                        case WaitTransitionUsage.UnfoldingConnectedGroup:
                            return ConnectorState.Node2Group;

                        default:
                            return ConnectorState.Node2Node;
                    }

                case NodeState.TopOfFoldedGroup:
                    // 完全に非表示にする
                    return ConnectorState.Invisible;

                case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                    return ConnectorState.Group2Group;

                case NodeState.InGroup:
                    return ConnectorState.Node2Node;

                // EndOfGroup and Isolated nodes have no outgoing connector, so nothing is drawn.
                case NodeState.EndOfGroup:
                    return ConnectorState.Invisible;

                case NodeState.EndOfGroupAndConnectingToGroup:
                    return ConnectorState.Node2Group;

                case NodeState.Isolated:
                    return ConnectorState.Invisible;

                case NodeState.IsolatedAndConnectingToGroup:
                    return ConnectorState.Node2Group;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
