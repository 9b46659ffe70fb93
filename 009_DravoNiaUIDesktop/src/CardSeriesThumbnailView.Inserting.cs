namespace DravoNia.UI.Desktop
{
    using Windows.Foundation;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Data;
    using Windows.UI.Xaml.Media;

    public sealed partial class CardSeriesThumbnailView
    {
        public CardSeriesThumbnailView()
        {
            Loaded += CardSeriesThumbnailView_Loaded;
            DragItemsStarting += CardSeriesThumbnailView_DragItemsStarting;
            // SelectedItemCopy follows SelectedItem, so a new selection scrolls the strip.
            SetBinding(SelectedItemCopyProperty, new Binding { Source = this, Path = new PropertyPath("SelectedItem") });
        }

        /// <summary>
        /// The card under the pointer (window coordinates) and the side of it to insert at: its
        /// left half gives AtFront, its right half AtBack. Null when no card is there, or when it is
        /// the dragged card itself.
        /// </summary>
        private InsertingLocation GetInsertingLocation(Point positionOnHost, DraggingLocation draggingLocation)
        {
            foreach (var element in VisualTreeHelper.FindElementsInHostCoordinates(positionOnHost, this))
            {
                var container = element as GridViewItem;
                if (container == null)
                {
                    continue;
                }
                var index = IndexFromContainer(container);
                if (index < 0 || index == draggingLocation.Index)
                {
                    return null;
                }
                var bounds = container.TransformToVisual(null).TransformBounds(new Rect(0, 0, container.ActualWidth, container.ActualHeight));
                var place = positionOnHost.X < bounds.Left + bounds.Width * 0.5 ? InsertingPlace.AtFront : InsertingPlace.AtBack;
                return new InsertingLocation(container, index, place);
            }
            return null;
        }
    }
}
