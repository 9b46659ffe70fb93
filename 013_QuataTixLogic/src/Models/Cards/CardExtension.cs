/*
 * Decides whether a card counts as a top card from its node state alone. Unknown, seed-leaf, bud,
 * leaf and tree states count as top cards; root seeds and every branch state do not.
 */
namespace QuataTix.Logic.Models.Cards
{
    using DravoNia.Series;
    using System;

    public static class CardExtension
    {
        /// <summary>
        /// Unknown is treated as a top card. Any NodeState value with no case below throws
        /// ArgumentOutOfRangeException, so a new enum member needs its own case here.
        /// </summary>
        public static bool IsTopCard(this ICard entry)
        {
            switch (entry.GetNodeState())
            {
                case NodeState.Unknown:
                    return true;
                case NodeState.RootSeed:
                    return false;
                case NodeState.LeafSeed:
                    return true;
                case NodeState.LeafBud:
                    return true;
                case NodeState.RootLeaf:
                    return true;
                case NodeState.LeafLeaf:
                    return true;
                case NodeState.LeafBranch:
                    return false;
                case NodeState.RootBranch:
                    return false;
                case NodeState.BranchBranch:
                    return false;
                case NodeState.RootTree:
                    return true;
                case NodeState.OrphanTree:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
