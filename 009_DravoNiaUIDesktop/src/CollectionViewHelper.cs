using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Desktop
{
    /// <summary>
    /// Finds where an item sits in a grouped collection view.
    /// </summary>
    public static class CollectionViewHelper
    {
        /// <summary>
        /// The group index and index within the group of the first group holding item, with that
        /// group's size; null when no view or no group holds it.
        /// </summary>
        public static GroupLocation GroupLocationFromItem(ICollectionView view, object item)
        {
            if (view?.CollectionGroups == null)
            {
                return null;
            }
            for (var groupIndex = 0; groupIndex < view.CollectionGroups.Count; groupIndex++)
            {
                var group = view.CollectionGroups[groupIndex] as ICollectionViewGroup;
                if (group == null)
                {
                    continue;
                }
                var groupItemIndex = group.GroupItems.IndexOf(item);
                if (groupItemIndex >= 0)
                {
                    return new GroupLocation(groupIndex, groupItemIndex, group.GroupItems.Count);
                }
            }
            return null;
        }
    }
}
