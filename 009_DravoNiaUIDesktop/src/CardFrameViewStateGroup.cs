/*
 * Converts between the names of the CardStates visual states and NodeState values, in both
 * directions. Each of the eleven constants is a visual state name spelled like the NodeState
 * member it maps to, and both switches cover exactly those eleven. A new state needs a constant
 * and a case in both switches, or conversion throws.
 */
using System;
using DravoNia.Series;
using Windows.UI.Xaml;

namespace DravoNia.UI.Desktop
{
    public static class CardFrameViewStateGroup
    {
        public const string GroupName = "CardStates";
        public const string UnconnectedStateName = "Unconnected";
        public const string FoldedStateName = "Folded";
        public const string ConnectingToGroupStateName = "ConnectingToGroup";
        public const string TopOfGroupStateName = "TopOfGroup";
        public const string TopOfFoldedGroupStateName = "TopOfFoldedGroup";
        public const string TopOfFoldedGroupAndConnectingToGroupStateName = "TopOfFoldedGroupAndConnectingToGroup";
        public const string InGroupStateName = "InGroup";
        public const string EndOfGroupStateName = "EndOfGroup";
        public const string EndOfGroupAndConnectingToGroupStateName = "EndOfGroupAndConnectingToGroup";
        public const string IsolatedStateName = "Isolated";
        public const string IsolatedAndConnectingToGroupStateName = "IsolatedAndConnectingToGroup";

        /// <summary>
        /// A null visual state reads as Unconnected. Names are compared exactly and
        /// case-sensitively, and any other name throws ArgumentOutOfRangeException.
        /// </summary>
        public static NodeState ToNodeState(VisualState visualState)
        {
            if (visualState == null)
            {
                return NodeState.Unconnected;
            }
            switch (visualState.Name)
            {
                case UnconnectedStateName:
                    return NodeState.Unconnected;
                case FoldedStateName:
                    return NodeState.Folded;
                case ConnectingToGroupStateName:
                    return NodeState.ConnectingToGroup;
                case TopOfGroupStateName:
                    return NodeState.TopOfGroup;
                case TopOfFoldedGroupStateName:
                    return NodeState.TopOfFoldedGroup;
                case TopOfFoldedGroupAndConnectingToGroupStateName:
                    return NodeState.TopOfFoldedGroupAndConnectingToGroup;
                case InGroupStateName:
                    return NodeState.InGroup;
                case EndOfGroupStateName:
                    return NodeState.EndOfGroup;
                case EndOfGroupAndConnectingToGroupStateName:
                    return NodeState.EndOfGroupAndConnectingToGroup;
                case IsolatedStateName:
                    return NodeState.Isolated;
                case IsolatedAndConnectingToGroupStateName:
                    return NodeState.IsolatedAndConnectingToGroup;
                default:
                    throw new ArgumentOutOfRangeException("visualState");
            }
        }

        /// <summary>
        /// Inverse of ToNodeState for the eleven states: converting the result back gives the same
        /// value. Unconnected is also what a null visual state yields, so ToNodeState cannot be
        /// reversed for every input.
        /// </summary>
        public static string ToCardContainerViewState(this NodeState nodeState)
        {
            switch (nodeState)
            {
                case NodeState.Unconnected:
                    return UnconnectedStateName;
                case NodeState.Folded:
                    return FoldedStateName;
                case NodeState.ConnectingToGroup:
                    return ConnectingToGroupStateName;
                case NodeState.TopOfGroup:
                    return TopOfGroupStateName;
                case NodeState.TopOfFoldedGroup:
                    return TopOfFoldedGroupStateName;
                case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                    return TopOfFoldedGroupAndConnectingToGroupStateName;
                case NodeState.InGroup:
                    return InGroupStateName;
                case NodeState.EndOfGroup:
                    return EndOfGroupStateName;
                case NodeState.EndOfGroupAndConnectingToGroup:
                    return EndOfGroupAndConnectingToGroupStateName;
                case NodeState.Isolated:
                    return IsolatedStateName;
                case NodeState.IsolatedAndConnectingToGroup:
                    return IsolatedAndConnectingToGroupStateName;
            }
            // Reached for any value without a case, such as an integer cast to NodeState outside
            // the eleven.
            throw new ArgumentOutOfRangeException("nodeState");
        }
    }
}
