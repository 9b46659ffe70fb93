using System.Linq;
using DravoNia.Series;

namespace DravoNia.UI.Desktop
{
    /// <summary>
    /// Group questions the desktop asks of a card's node state. A group top is a node whose socket
    /// is empty or leads to another group; a node with a different-group socket, and every group
    /// top that links on inside its group, carries a group grip; only Folded nodes are hidden.
    /// </summary>
    public static class CardNodeExtension
    {
        public static bool IsTopOfGroup(this NodeState state)
        {
            switch (state)
            {
                case NodeState.Folded:
                case NodeState.InGroup:
                case NodeState.EndOfGroup:
                case NodeState.EndOfGroupAndConnectingToGroup:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsTopOfFoldedGroup(this NodeState state)
        {
            return state == NodeState.TopOfFoldedGroup || state == NodeState.TopOfFoldedGroupAndConnectingToGroup;
        }

        public static bool HasGroupGrip(this NodeState state)
        {
            switch (state)
            {
                case NodeState.TopOfGroup:
                case NodeState.TopOfFoldedGroup:
                case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                case NodeState.Isolated:
                case NodeState.IsolatedAndConnectingToGroup:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsVisible(this NodeState state)
        {
            return state != NodeState.Folded;
        }

        /// <summary>
        /// Index of the card's group among the groups of its series, counted from the top of the
        /// series; the groups are counted by their tops.
        /// </summary>
        public static int GetGroupIndex(this ICardViewModel card)
        {
            var top = card.GetTopOfGroup();
            return card.GetTopOfSeries().EnumerateUntilEndOfSeries()
                       .Where(it => it.State.IsTopOfGroup())
                       .TakeWhile(it => it != top)
                       .Count();
        }
    }
}
