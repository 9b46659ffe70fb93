/*
 * Immutable record of a position inside grouped data: which group, which item within that group,
 * and how many items the group holds.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace DravoNia.UI
{
    public sealed class GroupLocation
    {
        private readonly int _groupIndex;
        private readonly int _groupItemIndex;
        private readonly int _groupItemCount;

        /// <summary>
        /// Values are stored as given; nothing checks that the item index lies below the count or
        /// that any value is non-negative.
        /// </summary>
        public GroupLocation(int groupIndex, int groupItemIndex, int groupItemCount)
        {
            _groupIndex = groupIndex;
            _groupItemIndex = groupItemIndex;
            _groupItemCount = groupItemCount;
        }

        public int GroupIndex { get { return _groupIndex; } }
        public int GroupItemIndex { get { return _groupItemIndex; } }
        public int GroupItemCount { get { return _groupItemCount; } }
    }
}
