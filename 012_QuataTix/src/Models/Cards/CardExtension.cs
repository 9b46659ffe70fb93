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
        /// link crosses groups. Cards fed from the same group and closed loops are not tops.
        /// </summary>
        public static bool IsTopCard(this ICard entry)
        {
            var nodeState = entry.GetNodeState();
            switch (nodeState)
            {
                case NodeState.Single:
                    return true;
                case NodeState.Outlet:
                    return false;
                case NodeState.OutletToDifferentGroup:
                    return true;
                case NodeState.Bend:
                    return true;
                case NodeState.Relay:
                    return true;
                case NodeState.BendInDifferentGroup:
                    return true;
                case NodeState.Inlet:
                    return false;
                case NodeState.InletToDifferentGroup:
                    return false;
                case NodeState.ClosedLoop:
                    return false;
                case NodeState.Block:
                    return true;
                case NodeState.BlockInDifferentGroup:
                    return true;
                default:
                    // A NodeState value not handled above throws rather than guessing.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
