using System;
using Windows.Foundation;
using DravoNia.Series;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Metadata;

namespace QuataTix.Models.Cards
{
    public static class CardExtension
    {
        /// <summary>
        /// A card counts as top when it starts a visual run: it has no inbound link, or its inbound
        /// link crosses groups. Cards fed from the same group are not tops.
        /// </summary>
        public static bool IsTopCard(this ICard entry)
        {
            var nodeState = entry.GetNodeState();
            switch (nodeState)
            {
                case NodeState.Unconnected:
                    return true;
                case NodeState.ConnectingToGroup:
                    return true;
                case NodeState.TopOfGroup:
                    return true;
                case NodeState.TopOfFoldedGroup:
                    return true;
                case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                    return true;
                case NodeState.Isolated:
                    return true;
                case NodeState.IsolatedAndConnectingToGroup:
                    return true;
                case NodeState.InGroup:
                    return false;
                case NodeState.EndOfGroup:
                    return false;
                case NodeState.EndOfGroupAndConnectingToGroup:
                    return false;
                case NodeState.Folded:
                    return false;
                default:
                    // A NodeState value not handled above throws rather than guessing.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
