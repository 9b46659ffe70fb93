/*
 * Defines a list item that combines the DravoNia checkable, navigation, command, choice and
 * clickable roles with a main and a secondary text.
 */
using DravoNia.Compat;
using DravoNia.UI;
namespace QuataTix.ViewModels.Common
{
    public interface IListItemViewModel :
        ICompatListItem,
        ICheckableItem,
        INavigationItem,
        ICommandItem,
        IChoiceItem,
        IClickableItem
    {
        string ItemText { get; }
        string ItemSubText { get; }
    }

    /// <summary>
    /// The generic variant adds a Tag, and the out modifier makes it covariant.
    /// </summary>
    public interface IListItemViewModel<out TTag> : IListItemViewModel,
        ICompatListItem,
        ICheckableItem,
        INavigationItem,
        ICommandItem,
        IChoiceItem,
        IClickableItem
    {
        TTag Tag { get; }
    }
}
