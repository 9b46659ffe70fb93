/*
 * Maps ConnectionState values to and from the visual state names of the "ConnectionStates" group
 * that CardConnectionView declares and switches between.
 */
using System;
using DravoNia.Series;
using Windows.UI.Xaml;

namespace DravoNia.UI.Desktop
{
    public static class CardConnectionViewStateGroup
    {
        public const string GroupName = "ConnectionStates";
        public const string InvisibleStateName = "Invisible";
        public const string Node2NodeStateName = "Node2Node";
        public const string Node2GroupStateName = "Node2Group";
        public const string Group2GroupStateName = "Group2Group";

        /// <summary>
        /// Turns a visual state back into a ConnectionState. A null state counts as Invisible, and
        /// any name outside the four known ones throws ArgumentOutOfRangeException.
        /// </summary>
        public static ConnectionState ToConnectorState(VisualState visualState)
        {
            if (visualState == null)
                return ConnectionState.Invisible;

            switch (visualState.Name)
            {
                case InvisibleStateName:
                    return ConnectionState.Invisible;
                case Node2NodeStateName:
                    return ConnectionState.Node2Node;
                case Node2GroupStateName:
                    return ConnectionState.Node2Group;
                case Group2GroupStateName:
                    return ConnectionState.Group2Group;

                default:
                    throw new ArgumentOutOfRangeException("visualState");
            }
        }

        /// <summary>
        /// The extension method CardConnectionView uses for every VisualStateManager call. Any enum
        /// value other than the four listed throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ToCardConnectionViewStateName(this ConnectionState connectionState)
        {
            switch (connectionState)
            {
                case ConnectionState.Invisible:
                    return InvisibleStateName;
                case ConnectionState.Node2Node:
                    return Node2NodeStateName;
                case ConnectionState.Node2Group:
                    return Node2GroupStateName;
                case ConnectionState.Group2Group:
                    return Group2GroupStateName;

                default:
                    throw new ArgumentOutOfRangeException("connectionState");
            }
        }
    }
}
