/*
 * Extends GridView with three behaviours: scrolling the selected item into view, drag-and-drop
 * that reorders or removes items, and a reduced input scheme. BeginDragItems stores the dragged
 * item in the data package and hooks drag handlers on the window's root content. A drop on the
 * view reorders the item in OnDrop; a drop elsewhere on the root, far enough vertically from the
 * view, removes it in root_Drop. Both paths end in EndDragItems, which unhooks the root handlers
 * and restores AllowDrop. Edits go to a grouped ICollectionView, a plain IList ItemsSource, or
 * Items, in that order of preference, with the selection saved and restored around them.
 */
namespace DravoNia.UI.Desktop
{
    using System;
    using System.Linq;
    using Windows.ApplicationModel.DataTransfer;
    using Windows.Foundation;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Foundation = DravoNia.Foundation;

    [TemplatePart(Name = "OverlayContainer", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "RemovingMark", Type = typeof(FrameworkElement))]
    public sealed partial class CardSeriesThumbnailView : GridView
    {
        /// <summary>
        /// Key under which BeginDragItems stores the dragged item in the data package properties.
        /// GetDraggingLocation looks for the same key to recognise a drag this view started.
        /// </summary>
        private const string DraggingItemKey = "DraggingItem";
        /// <summary>
        /// Private property whose change callback scrolls the selected item into view. Its metadata
        /// default is null, so the callback runs only when a non-null value first arrives or the
        /// value changes.
        /// </summary>
        private static readonly DependencyProperty SelectedItemCopyProperty =
            DependencyProperty.Register("SelectedItemCopy", typeof(object), typeof(CardSeriesThumbnailView), new PropertyMetadata(null, OnSelectedItemChanged));
        /// <summary>
        /// Static change callback shared by all instances. It casts the owner back to this view and
        /// ignores any other DependencyObject.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myCardSeriesThumbnailView = d as CardSeriesThumbnailView;
            if (myCardSeriesThumbnailView == null)
            {
                return;
            }
            myCardSeriesThumbnailView.ScrollToSelectedItem();
        }

        #region DraggedItemRemoving

        // ドラッグ&ドロップで、アイテムの削除ジェスチャが行われていると認識する、
        // ドロップ位置とドラッグ開始位置間の距離(ディバイダに対してホストの寸法の比率指定)
        private const double RemovingGestureBorderDivider = 3.0;
        /// <summary>
        /// Set when a drag starts and cleared when it ends.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// AllowDrop value that the root content had before a drag, so EndDragItems can put it back
        /// after forcing it to true.
        /// </summary>
        private bool _previousRootAllowDrop;
        /// <summary>
        /// Template part the removing mark is positioned against. It stays null if the template
        /// lacks it, and ShowRemovingMark then does nothing.
        /// </summary>
        private FrameworkElement _overlayContainer;
        /// <summary>
        /// Template part shown over the item that will be deleted if dropped now. While null, both
        /// showing and hiding it do nothing.
        /// </summary>
        private FrameworkElement _removingMark;
        /// <summary>
        /// Scrolls the selection into view once the control is in the tree. This relies on the
        /// template already being applied, as the existing note says.
        /// </summary>
        private void CardSeriesThumbnailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loadedが来た時点でOnApplyTemplateは呼ばれている前提で書いている。

            ScrollToSelectedItem();
        }

        #region Overridden

        /// <summary>
        /// Looks up both named template parts after the base template is applied. A missing part or
        /// a part of the wrong type leaves its field null rather than throwing.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _overlayContainer = GetTemplateChild("OverlayContainer") as FrameworkElement;
            _removingMark = GetTemplateChild("RemovingMark") as FrameworkElement;
        }

        /// <summary>
        /// False until the first successful scroll, so only the first scroll aligns the selected
        /// item to the leading edge.
        /// </summary>
        private bool _isNotFirstScroll;
        /// <summary>
        /// Does nothing while there is no selection, and then leaves _isNotFirstScroll unchanged,
        /// so the first real scroll still uses Leading alignment. Later scrolls use Default
        /// alignment, which moves the view only as far as needed.
        /// </summary>
        private void ScrollToSelectedItem()
        {
            if (SelectedItem == null)
            {
                return;
            }
            ScrollIntoView(SelectedItem, _isNotFirstScroll ? ScrollIntoViewAlignment.Default : ScrollIntoViewAlignment.Leading);
            _isNotFirstScroll = true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Begins a drag when the GridView starts dragging its items.
        /// </summary>
        private void CardSeriesThumbnailView_DragItemsStarting(object sender, DragItemsStartingEventArgs e)
        {
            BeginDragItems(e);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Only the first dragged item is tracked, so multi-item drags move or remove just that
        /// item. A drag with no items is cancelled.
        /// </summary>
        private void BeginDragItems(DragItemsStartingEventArgs e)
        {
            if (e.Items.Count <= 0)
            {
                e.Cancel = true;
                return;
            }
            var item = e.Items[0];
            // Move is the marker GetDraggingLocation checks, alongside the property key, to accept
            // the package as one of ours.
            e.Data.RequestedOperation = DataPackageOperation.Move;
            e.Data.Properties.Add(DraggingItemKey, item);
            // The root content receives drops outside this view, and those are how the removal
            // gesture is detected.
            var rootFrameworkElement = Window.Current.Content as FrameworkElement;
            if (rootFrameworkElement != null)
            {
                // Handlers are removed before being added, so a second drag start without an end
                // does not subscribe them twice.
                rootFrameworkElement.Drop -= root_Drop;
                rootFrameworkElement.DragEnter -= root_DragEnter;
                rootFrameworkElement.DragOver -= root_DragOver;
                rootFrameworkElement.DragLeave -= root_DragLeave;
                rootFrameworkElement.Drop += root_Drop;
                rootFrameworkElement.DragEnter += root_DragEnter;
                rootFrameworkElement.DragOver += root_DragOver;
                rootFrameworkElement.DragLeave += root_DragLeave;
                // The root's own setting is saved before drops are forced on for the duration of
                // the drag.
                _previousRootAllowDrop = rootFrameworkElement.AllowDrop;
                rootFrameworkElement.AllowDrop = true;
            }
            _isDragging = true;
        }

        /// <summary>
        /// Reverses BeginDragItems and hides the removing mark. It is called from a finally block
        /// in both drop handlers, so it runs even when a drop exits early.
        /// </summary>
        private void EndDragItems()
        {
            var rootFrameworkElement = Window.Current.Content as FrameworkElement;
            if (rootFrameworkElement != null)
            {
                // AllowDrop is restored before the handlers are detached. If the root content
                // changed since the drag began, this acts on the new root.
                rootFrameworkElement.AllowDrop = _previousRootAllowDrop;
                rootFrameworkElement.Drop -= root_Drop;
                rootFrameworkElement.DragEnter -= root_DragEnter;
                rootFrameworkElement.DragOver -= root_DragOver;
                rootFrameworkElement.DragLeave -= root_DragLeave;
            }
            HideRemovingMark();
            _isDragging = false;
        }

        /// <summary>
        /// Handles a drop anywhere on the root. When the drop passes the removing gesture test, it
        /// deletes the dragged item.
        /// </summary>
        private void root_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // A drop already handled, for example by this view's OnDrop, is left alone apart
                // from the cleanup in the finally block.
                if (e.Handled)
                {
                    return;
                }
                if (Items == null)
                {
                    return;
                }
                var rootFrameworkElement = Window.Current.Content as FrameworkElement;
                if (rootFrameworkElement == null)
                {
                    return;
                }
                // The view never removes its last remaining item, so a drop with one item or none
                // only ends the drag.
                if (Items.Count <= 1)
                {
                    return;
                }
                // Passing null gives the position relative to the window content, the same space
                // IsRemovingGesture uses.
                var positionOnHost = e.GetPosition(null);
                if (IsRemovingGesture(positionOnHost))
                {
                    var draggingLocation = GetDraggingLocation(e.Data);
                    if (draggingLocation == null)
                    {
                        return;
                    }
                    RemoveDraggingItem(draggingLocation);
                }
                // Marked handled even when the drop was not far enough to remove anything.
                e.Handled = true;
            }
            finally
            {
                EndDragItems();
            }
        }

        /// <summary>
        /// Removes the dragged item and keeps the selection on the item that was at the same visual
        /// position. Example: with the selection at 5 and item 2 removed, the selection drops to 4.
        /// The new position is clamped to the range 0 to Count-1, and when the list becomes empty
        /// the clamp yields 0.
        /// </summary>
        private void RemoveDraggingItem(DraggingLocation draggingLocation)
        {
            var groupedView = ItemsSource as Windows.UI.Xaml.Data.ICollectionView;
            if (groupedView != null && groupedView.CollectionGroups != null && groupedView.CollectionGroups.Count > 0)
            {
                // Index and CurrentPosition are both flat positions across all groups, which is
                // why they can be compared directly.
                var prevPos = groupedView.CurrentPosition;
                if (draggingLocation.Index < prevPos)
                {
                    prevPos--;
                }
                // Current is cleared before the removal and then set explicitly, so the view's own
                // adjustment during removal does not decide the final position.
                groupedView.MoveCurrentToPosition(-1);
                RemoveDraggingItemFromGroupSource(draggingLocation, groupedView);
                groupedView.MoveCurrentToPosition(Math.Max(0, Math.Min(groupedView.Count - 1, prevPos)));
            }
            else
            {
                if (Items == null)
                {
                    return;
                }
                var prevPos = SelectedIndex;
                if (draggingLocation.Index < prevPos)
                {
                    prevPos--;
                }
                // Selection is cleared before the removal so the control's own adjustment does not
                // interfere with the computed index.
                SelectedIndex = -1;
                // An IList ItemsSource is edited directly. Items is used only when there is no
                // such source.
                var source = ItemsSource as System.Collections.IList;
                if (source != null)
                {
                    RemoveDraggingItemFromSource(draggingLocation, source);
                }
                else
                {
                    RemoveDraggingItemFromItems(draggingLocation);
                }
                SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, prevPos));
            }
        }

        /// <summary>
        /// Removes by flat index from Items, for a control filled without ItemsSource.
        /// </summary>
        private void RemoveDraggingItemFromItems(DraggingLocation draggingLocation)
        {
            if (Items == null)
            {
                return;
            }
            Items.RemoveAt(draggingLocation.Index);
        }

        /// <summary>
        /// Removes by the item's flat index in the view, on the assumption that it matches the
        /// index in the ungrouped source list.
        /// </summary>
        private static void RemoveDraggingItemFromSource(DraggingLocation draggingLocation, System.Collections.IList source)
        {
            source.RemoveAt(draggingLocation.Index);
        }

        /// <summary>
        /// Grouped views are edited through the group's own GroupItems, using the group index and
        /// in-group index that CollectionViewHelper reports for the item.
        /// </summary>
        private void RemoveDraggingItemFromGroupSource(DraggingLocation draggingLocation, Windows.UI.Xaml.Data.ICollectionView view)
        {
            var draggingPosition = GroupLocationFromItem(draggingLocation.Item);
            ((Windows.UI.Xaml.Data.ICollectionViewGroup)view.CollectionGroups[draggingPosition.GroupIndex]).GroupItems.RemoveAt(draggingPosition.GroupItemIndex);
        }

        /// <summary>
        /// Claims DragEnter on the root unless something already handled it.
        /// </summary>
        private void root_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Shows the removing mark over the dragged item while the pointer is far enough from the
        /// view, and hides it otherwise. With one item or none, nothing is shown, which matches
        /// root_Drop refusing to remove the last item.
        /// </summary>
        private void root_DragOver(object sender, DragEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            if (Items == null)
            {
                return;
            }
            if (Items.Count <= 1)
            {
                return;
            }
            var positionOnHost = e.GetPosition(null);
            // This uses the same test as root_Drop, so the mark appears exactly where a drop would
            // delete.
            if (IsRemovingGesture(positionOnHost))
            {
                var draggingLocation = GetDraggingLocation(e.Data);
                if (draggingLocation == null)
                {
                    // A package that this view did not start leaves the event unhandled and the
                    // mark as it was.
                    return;
                }
                ShowRemovingMark(draggingLocation.Container);
            }
            else
            {
                HideRemovingMark();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Hides the mark when the drag leaves the root.
        /// </summary>
        private void root_DragLeave(object sender, DragEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            HideRemovingMark();
            e.Handled = true;
        }

        /// <summary>
        /// Measures the vertical distance from the drop point to the Y that Math2D.Center gives for
        /// the view's bounds in root coordinates. The threshold is (root height minus half the view
        /// height) divided by RemovingGestureBorderDivider. Example: a root 900 high and a view 200
        /// high give (900 - 100) / 3 ≈ 266.7, so only points farther than that remove. Horizontal
        /// distance is ignored.
        /// </summary>
        private bool IsRemovingGesture(Point positionOnHost)
        {
            var rootFrameworkElement = Window.Current.Content as FrameworkElement;
            if (rootFrameworkElement == null)
            {
                return false;
            }
            var selfRect = TransformToVisual(null).TransformBounds(new Rect(0, 0, ActualWidth, ActualHeight));
            return Math.Abs(positionOnHost.Y - Foundation.Math2D.Center(selfRect).Y) > (rootFrameworkElement.ActualHeight - (selfRect.Height*0.5))/RemovingGestureBorderDivider;
        }

        /// <summary>
        /// Maps the dragged item's container bounds into overlay coordinates and sizes and places
        /// the mark to cover it. Canvas.SetLeft and SetTop only take effect when the mark's parent
        /// is a Canvas.
        /// </summary>
        private void ShowRemovingMark(UIElement removingContainer)
        {
            if (_overlayContainer == null)
            {
                return;
            }
            if (_removingMark == null)
            {
                return;
            }
            var overlayContainerRenderingRect = removingContainer.TransformToVisual(_overlayContainer).TransformBounds(new Rect(0, 0, removingContainer.RenderSize.Width, removingContainer.RenderSize.Height));
            _removingMark.Width = overlayContainerRenderingRect.Width;
            _removingMark.Height = overlayContainerRenderingRect.Height;
            Canvas.SetLeft(_removingMark, overlayContainerRenderingRect.X);
            Canvas.SetTop(_removingMark, overlayContainerRenderingRect.Y);
            _removingMark.Visibility = Visibility.Visible;
        }

        private void HideRemovingMark()
        {
            if (_removingMark == null)
            {
                return;
            }
            _removingMark.Visibility = Visibility.Collapsed;
        }

        #endregion

        #endregion DraggedItemRemoving

        #region DraggedItemReordering

        /// <summary>
        /// Flat index of the container currently in the left reorder hint state; -1 means none.
        /// </summary>
        private int _frontHintingIndex;
        /// <summary>
        /// Flat index of the container currently in the right reorder hint state; -1 means none.
        /// </summary>
        private int _backHintingIndex;
        /// <summary>
        /// Handles drops on the view itself, which reorder the dragged item. A drop that would
        /// leave the item where it is only clears the hints.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            // 自ホストのみD&Dで、順序変更には、データを移さず、単にライブな状態操作で対応している。

            try
            {
                // The base GridView runs first. If it marks the drop handled, this view makes no
                // reorder of its own.
                base.OnDrop(e);
                if (e.Handled)
                {
                    return;
                }
                // This is null for packages this view did not start and for items without a
                // realized container; such drops stay unhandled.
                var draggingLocation = GetDraggingLocation(e.Data);
                if (draggingLocation == null)
                {
                    return;
                }
                var positionOnHost = e.GetPosition(null);
                var insertingLocation = GetInsertingLocation(positionOnHost, draggingLocation);
                if (insertingLocation == null)
                {
                    ResetReorderHintState(true);
                    e.Handled = true;
                    return;
                }
                if (!IsInsertingLocationChanged(draggingLocation, insertingLocation))
                {
                    ResetReorderHintState(true);
                    e.Handled = true;
                    return;
                }

                // Hints are cleared while the indices still refer to the containers that carry
                // them, before the reorder moves items.
                ResetReorderHintState(true);
                ReorderDraggingItem(draggingLocation, insertingLocation);
                e.Handled = true;
            }
            finally
            {
                EndDragItems();
            }
        }

        /// <summary>
        /// Unlike removal, the selection is restored by the item itself rather than by position, so
        /// the same item stays selected wherever it moves.
        /// </summary>
        private void ReorderDraggingItem(DraggingLocation draggingLocation, InsertingLocation insertingLocation)
        {
            var groupedView = ItemsSource as Windows.UI.Xaml.Data.ICollectionView;
            if (groupedView != null && groupedView.CollectionGroups != null && groupedView.CollectionGroups.Count > 0)
            {
                var currentItem = groupedView.CurrentItem;
                // Current is cleared during the edit so removing the selected item does not move
                // currency to a neighbour.
                groupedView.MoveCurrentTo(null);
                ReorderDraggingItemAtGroupSource(draggingLocation, insertingLocation, groupedView);
                groupedView.MoveCurrentTo(currentItem);
            }
            else
            {
                var selectedItem = SelectedItem;
                SelectedItem = null;
                var source = ItemsSource as System.Collections.IList;
                if (source != null)
                {
                    ReorderDraggingItemAtSource(draggingLocation, insertingLocation, source);
                }
                else
                {
                    ReorderDraggingItemAtItems(draggingLocation, insertingLocation);
                }
                SelectedItem = selectedItem;
            }
        }

        /// <summary>
        /// Removes the dragged item, then inserts it next to the target. Removal shifts every later
        /// index down by one, so targets that were after the dragged item are adjusted. Example:
        /// with items A B C D E, dropping B (1) in front of D (3) removes B to give A C D E, then
        /// inserts at 3-1=2 to give A C B D E.
        /// </summary>
        private void ReorderDraggingItemAtItems(DraggingLocation draggingLocation, InsertingLocation insertingLocation)
        {
            if (Items == null)
            {
                return;
            }
            Items.RemoveAt(draggingLocation.Index);
            switch (insertingLocation.Place)
            {
                case InsertingPlace.AtFront:
                    // Dragged item was before the target, so the target now sits at Index-1.
                    // Inserting there puts the item in front of it.
                    if (draggingLocation.Index < insertingLocation.Index)
                    {
                        Items.Insert(insertingLocation.Index - 1, draggingLocation.Item);
                    }
                    else
                    {
                        Items.Insert(insertingLocation.Index, draggingLocation.Item);
                    }
                    break;
                case InsertingPlace.AtBack:
                    // Dragged item was before the target, so the target now sits at Index-1 and
                    // Index is the slot right after it. Example: dropping B behind E (4) in A B C
                    // D E leaves Count 4, so 4 >= 4 appends, giving A C D E B.
                    if (draggingLocation.Index < insertingLocation.Index)
                    {
                        if (insertingLocation.Index >= Items.Count)
                        {
                            Items.Add(draggingLocation.Item);
                        }
                        else
                        {
                            Items.Insert(insertingLocation.Index, draggingLocation.Item);
                        }
                    }
                    else
                    {
                        // Dragged item was after the target, so the target's index is unchanged
                        // and the slot after it is Index+1. Example: dropping E (4) behind B (1)
                        // gives A B E C D.
                        if (insertingLocation.Index + 1 >= Items.Count)
                        {
                            Items.Add(draggingLocation.Item);
                        }
                        else
                        {
                            Items.Insert(insertingLocation.Index + 1, draggingLocation.Item);
                        }
                    }
                    break;
                default:
                    // Only the two InsertingPlace values exist, so this is reached only for an
                    // undefined enum value.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same remove-then-insert arithmetic as ReorderDraggingItemAtItems, applied to the IList
        /// ItemsSource. The flat container indices are used as list indices.
        /// </summary>
        private static void ReorderDraggingItemAtSource(DraggingLocation draggingLocation, InsertingLocation insertingLocation, System.Collections.IList source)
        {
            source.RemoveAt(draggingLocation.Index);
            switch (insertingLocation.Place)
            {
                case InsertingPlace.AtFront:
                    if (draggingLocation.Index < insertingLocation.Index)
                    {
                        source.Insert(insertingLocation.Index - 1, draggingLocation.Item);
                    }
                    else
                    {
                        source.Insert(insertingLocation.Index, draggingLocation.Item);
                    }
                    break;
                case InsertingPlace.AtBack:
                    if (draggingLocation.Index < insertingLocation.Index)
                    {
                        if (insertingLocation.Index >= source.Count)
                        {
                            source.Add(draggingLocation.Item);
                        }
                        else
                        {
                            source.Insert(insertingLocation.Index, draggingLocation.Item);
                        }
                    }
                    else
                    {
                        if (insertingLocation.Index + 1 >= source.Count)
                        {
                            source.Add(draggingLocation.Item);
                        }
                        else
                        {
                            source.Insert(insertingLocation.Index + 1, draggingLocation.Item);
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Group positions for both items are taken before anything is removed, so both in-group
        /// indices are pre-removal values.
        /// </summary>
        private void ReorderDraggingItemAtGroupSource(DraggingLocation draggingLocation, InsertingLocation insertingLocation, Windows.UI.Xaml.Data.ICollectionView view)
        {
            var draggingPosition = GroupLocationFromItem(draggingLocation.Item);
            var insertingPosition = GroupLocationFromItem(ItemFromContainer(insertingLocation.Container));
            // Within one group, the flat indices decide the before/after adjustment. Their order
            // matches the in-group order, and the in-group indices decide the insert slot.
            if (draggingPosition.GroupIndex == insertingPosition.GroupIndex)
            {
                var insertingGroup = (Windows.UI.Xaml.Data.ICollectionViewGroup)view.CollectionGroups[draggingPosition.GroupIndex];
                insertingGroup.GroupItems.RemoveAt(draggingPosition.GroupItemIndex);
                switch (insertingLocation.Place)
                {
                    case InsertingPlace.AtFront:
                        if (draggingLocation.Index < insertingLocation.Index)
                        {
                            insertingGroup.GroupItems.Insert(insertingPosition.GroupItemIndex - 1, draggingLocation.Item);
                        }
                        else
                        {
                            insertingGroup.GroupItems.Insert(insertingPosition.GroupItemIndex, draggingLocation.Item);
                        }
                        break;
                    case InsertingPlace.AtBack:
                        if (draggingLocation.Index < insertingLocation.Index)
                        {
                            if (insertingPosition.GroupItemIndex >= insertingGroup.GroupItems.Count)
                            {
                                insertingGroup.GroupItems.Add(draggingLocation.Item);
                            }
                            else
                            {
                                insertingGroup.GroupItems.Insert(insertingPosition.GroupItemIndex, draggingLocation.Item);
                            }
                        }
                        else
                        {
                            if (insertingPosition.GroupItemIndex + 1 >= insertingGroup.GroupItems.Count)
                            {
                                insertingGroup.GroupItems.Add(draggingLocation.Item);
                            }
                            else
                            {
                                insertingGroup.GroupItems.Insert(insertingPosition.GroupItemIndex + 1, draggingLocation.Item);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // The early return keeps the cross-group branch from running after a same-group
                // move.
                return;
            }
            else
            {
                ((Windows.UI.Xaml.Data.ICollectionViewGroup)view.CollectionGroups[draggingPosition.GroupIndex]).GroupItems.RemoveAt(draggingPosition.GroupItemIndex);
                // Across groups, removing from the source group leaves the target group's indices
                // untouched, so no adjustment is needed.
                var insertingGroup = (Windows.UI.Xaml.Data.ICollectionViewGroup)view.CollectionGroups[insertingPosition.GroupIndex];
                switch (insertingLocation.Place)
                {
                    case InsertingPlace.AtFront:
                        insertingGroup.GroupItems.Insert(insertingPosition.GroupItemIndex, draggingLocation.Item);
                        break;
                    case InsertingPlace.AtBack:
                        if (insertingPosition.GroupItemIndex + 1 >= insertingGroup.GroupItems.Count)
                        {
                            insertingGroup.GroupItems.Add(draggingLocation.Item);
                        }
                        else
                        {
                            insertingGroup.GroupItems.Insert(insertingPosition.GroupItemIndex + 1, draggingLocation.Item);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Clears any leftover hints without transitions when a drag enters the view.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            if (e.Handled)
            {
                return;
            }
            ResetReorderHintState(false);
            e.Handled = true;
        }

        /// <summary>
        /// Recomputes the insertion point on every move and updates the hint states. An insertion
        /// point that is missing or that would not move the item clears the hints instead.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (e.Handled)
            {
                return;
            }
            var draggingLocation = GetDraggingLocation(e.Data);
            if (draggingLocation == null)
            {
                // Drags this view did not start stay unhandled and get no hints.
                return;
            }
            var positionOnHost = e.GetPosition(null);
            var insertingLocation = GetInsertingLocation(positionOnHost, draggingLocation);
            if (insertingLocation == null)
            {
                ResetReorderHintState(true);
                e.Handled = true;
                return;
            }
            if (!IsInsertingLocationChanged(draggingLocation, insertingLocation))
            {
                ResetReorderHintState(true);
                e.Handled = true;
                return;
            }
            SetReorderHintState(insertingLocation);
            e.Handled = true;
        }

        /// <summary>
        /// Clears the hints with transitions when the drag leaves the view.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            if (e.Handled)
            {
                return;
            }
            ResetReorderHintState(true);
            e.Handled = true;
        }

        #region Helpers

        /// <summary>
        /// Builds the dragged item's context from the package, returning null at the first check
        /// that fails. A non-Move operation, a missing key, an item with no container in this view,
        /// and a negative index all yield null.
        /// </summary>
        private DraggingLocation GetDraggingLocation(DataPackage dataPackage)
        {
            if (dataPackage.RequestedOperation != DataPackageOperation.Move)
            {
                return null;
            }
            if (!dataPackage.Properties.ContainsKey(DraggingItemKey))
            {
                return null;
            }
            var draggingItem = dataPackage.Properties[DraggingItemKey];
            var draggingContainer = ContainerFromItem(draggingItem) as UIElement;
            if (draggingContainer == null)
            {
                return null;
            }
            var draggingIndex = IndexFromContainer(draggingContainer);
            if (draggingIndex < 0)
            {
                return null;
            }
            return new DraggingLocation(draggingItem, draggingContainer, draggingIndex);
        }

        /// <summary>
        /// Returns false only when the drop point is the gap the item already occupies. That is the
        /// front of the item right after it or the back of the item right before it. Example: an
        /// item at 2 dropped in front of item 3, or behind item 1, gives false. With grouping,
        /// in-group positions are compared, and any drop into another group counts as a change.
        /// </summary>
        private bool IsInsertingLocationChanged(DraggingLocation draggingLocation, InsertingLocation insertingLocation)
        {
            if (IsGrouping)
            {
                var draggingPosition = GroupLocationFromItem(draggingLocation.Item);
                var insertingPosition = GroupLocationFromItem(ItemFromContainer(insertingLocation.Container));
                if (draggingPosition.GroupIndex != insertingPosition.GroupIndex)
                {
                    return true;
                }
                switch (insertingLocation.Place)
                {
                    case InsertingPlace.AtFront:
                        if (draggingPosition.GroupItemIndex == insertingPosition.GroupItemIndex - 1)
                        {
                            return false;
                        }
                        break;
                    case InsertingPlace.AtBack:
                        if (draggingPosition.GroupItemIndex == insertingPosition.GroupItemIndex + 1)
                        {
                            return false;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return true;
            }
            else
            {
                switch (insertingLocation.Place)
                {
                    case InsertingPlace.AtFront:
                        if (draggingLocation.Index == insertingLocation.Index - 1)
                        {
                            return false;
                        }
                        break;
                    case InsertingPlace.AtBack:
                        if (draggingLocation.Index == insertingLocation.Index + 1)
                        {
                            return false;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return true;
            }
        }

        /// <summary>
        /// Puts both hinted containers back to NoReorderHint and forgets them. The parameter lets
        /// OnDragEnter skip the animation.
        /// </summary>
        private void ResetReorderHintState(bool useTransitions = true)
        {
            if (_frontHintingIndex != -1)
            {
                GoItemToState(_frontHintingIndex, "NoReorderHint", useTransitions);
                _frontHintingIndex = -1;
            }
            if (_backHintingIndex != -1)
            {
                GoItemToState(_backHintingIndex, "NoReorderHint", useTransitions);
                _backHintingIndex = -1;
            }
        }

        /// <summary>
        /// Picks the containers on either side of the insertion gap. The one before the gap goes to
        /// LeftReorderHint and the one after to RightReorderHint; -1 marks a gap at the start or
        /// end, of the group when grouping. Example: front of item 3 and back of item 2 both give
        /// the pair (2, 3).
        /// </summary>
        private void SetReorderHintState(InsertingLocation insertingLocation)
        {
            var prevFrontHintingIndex = _frontHintingIndex;
            var prevBackHintingIndex = _backHintingIndex;
            if (IsGrouping)
            {
                // Group bounds come from the in-group index and GroupItemCount, while the hint
                // indices stay flat container indices.
                GroupLocation insertingPositionInGroup = GroupLocationFromItem(ItemFromContainer(insertingLocation.Container));
                switch (insertingLocation.Place)
                {
                    case InsertingPlace.AtFront:
                        if (insertingPositionInGroup.GroupItemIndex > 0)
                        {
                            _frontHintingIndex = insertingLocation.Index - 1;
                            _backHintingIndex = insertingLocation.Index;
                            break;
                        }
                        else
                        {
                            // hint to far left-side of leftmost element.
                            _frontHintingIndex = -1;
                            _backHintingIndex = insertingLocation.Index;
                            break;
                        }
                    case InsertingPlace.AtBack:
                        _frontHintingIndex = insertingLocation.Index;
                        if (insertingPositionInGroup.GroupItemIndex < insertingPositionInGroup.GroupItemCount - 1)
                        {
                            _backHintingIndex = insertingLocation.Index + 1;
                            break;
                        }
                        else
                        {
                            // hint to far right-side of rightmost element.
                            _backHintingIndex = -1;
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                if (Items == null)
                {
                    _frontHintingIndex = -1;
                    _backHintingIndex = -1;
                }
                else
                {
                    switch (insertingLocation.Place)
                    {
                        case InsertingPlace.AtFront:
                            if (insertingLocation.Index > 0)
                            {
                                _frontHintingIndex = insertingLocation.Index - 1;
                                _backHintingIndex = insertingLocation.Index;
                                break;
                            }
                            else
                            {
                                _frontHintingIndex = -1;
                                _backHintingIndex = insertingLocation.Index;
                                break;
                            }
                        case InsertingPlace.AtBack:
                            _frontHintingIndex = insertingLocation.Index;
                            if (insertingLocation.Index < Items.Count - 1)
                            {
                                _backHintingIndex = insertingLocation.Index + 1;
                                break;
                            }
                            else
                            {
                                _backHintingIndex = -1;
                                break;
                            }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            // New states are applied only to containers that changed role. A container that stays
            // in the same slot is not re-triggered.
            if (_frontHintingIndex >= 0 && _frontHintingIndex != prevFrontHintingIndex)
            {
                GoItemToState(_frontHintingIndex, "LeftReorderHint");
            }
            if (_backHintingIndex >= 0 && _backHintingIndex != prevBackHintingIndex)
            {
                GoItemToState(_backHintingIndex, "RightReorderHint");
            }
            // A previously hinted container is reset only if it is in neither new slot. Example:
            // moving from (2, 3) to (3, 4) sets 3 Left and 4 Right and resets 2, while 3 is not
            // reset.
            if ((prevFrontHintingIndex != _frontHintingIndex) && (prevFrontHintingIndex != _backHintingIndex))
            {
                GoItemToState(prevFrontHintingIndex, "NoReorderHint");
            }
            if ((prevBackHintingIndex != _frontHintingIndex) && (prevBackHintingIndex != _backHintingIndex))
            {
                GoItemToState(prevBackHintingIndex, "NoReorderHint");
            }
        }

        /// <summary>
        /// Negative indices and containers that are not realized or are not a Control are skipped
        /// silently.
        /// </summary>
        private void GoItemToState(int index, string state, bool useTransitions = true)
        {
            if (index < 0)
            {
                return;
            }
            var control = ContainerFromIndex(index) as Control;
            if (control != null)
            {
                VisualStateManager.GoToState(control, state, useTransitions);
            }
        }

        /// <summary>
        /// Passes ItemsSource to CollectionViewHelper as an ICollectionView, which is null when the
        /// source is not one.
        /// </summary>
        private GroupLocation GroupLocationFromItem(object item)
        {
            return CollectionViewHelper.GroupLocationFromItem(ItemsSource as Windows.UI.Xaml.Data.ICollectionView, item);
        }

        /// <summary>
        /// The item the pointer is over: its container, its flat index, and which side of it the
        /// dragged item would go.
        /// </summary>
        private class InsertingLocation
        {
            public InsertingLocation(UIElement container, int index, InsertingPlace place)
            {
                _container = container;
                _index = index;
                _place = place;
            }
            private readonly UIElement _container;
            public UIElement Container
            {
                get
                {
                    return _container;
                }
            }
            private readonly InsertingPlace _place;
            public InsertingPlace Place
            {
                get
                {
                    return _place;
                }
            }
            private readonly int _index;
            public int Index
            {
                get
                {
                    return _index;
                }
            }
        }

        /// <summary>
        /// The dragged item, its container, and its flat index when looked up. The index is
        /// recomputed on every drag event.
        /// </summary>
        private class DraggingLocation
        {
            private readonly object _item;
            public object Item
            {
                get
                {
                    return _item;
                }
            }
            private readonly UIElement _container;
            public UIElement Container
            {
                get
                {
                    return _container;
                }
            }
            private readonly int _index;
            public int Index
            {
                get
                {
                    return _index;
                }
            }
            public DraggingLocation(object item, UIElement container, int index)
            {
                _item = item;
                _container = container;
                _index = index;
            }

        }

        #endregion

        /// <summary>
        /// Side of the target item where the dragged item is placed.
        /// </summary>
        private enum InsertingPlace
        {
            AtFront,
            AtBack
        }
        #endregion DraggedItemReordering

        #region Key handling approach

        /// <summary>
        /// Command run when the view is tapped. The default is null, which disables it.
        /// </summary>
        public static readonly DependencyProperty TouchControlCommandProperty = DependencyProperty.Register(
            "TouchControlCommand",
            typeof (System.Windows.Input.ICommand),
            typeof (CardSeriesThumbnailView),
            new PropertyMetadata(null)
            );

        public System.Windows.Input.ICommand TouchControlCommand
        {
            get { return (System.Windows.Input.ICommand) GetValue(TouchControlCommandProperty); }
            set { SetValue(TouchControlCommandProperty, value); }
        }

        // 制御層による、Input処理をタッチパネルに対して行うと、例えば入力禁止のレイヤーなどの取り扱いをするとき、
        // PCモードでキーボードが可動していて、キーボードに対する処理と、レイヤー禁止状態が入り乱れて、現状の把握が困難となる。
        // 集約して入力操作体系を簡潔にするために、キーボード処理もONにする。
        protected override void OnTapped(Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Runs after the base tap handling and passes null as the parameter to both CanExecute
            // and Execute.
            base.OnTapped(e);
            if (TouchControlCommand != null && TouchControlCommand.CanExecute(null))
            {
                TouchControlCommand.Execute(null);
            }
        }

        // 排他制御要素
        // 左右カーソルで、シーケンス内へのフォーカスの移行ができないように、どちらのキーが押されても無効にする。
        protected override void OnKeyDown(Windows.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            // Left and Right are swallowed before the base handler, so GridView never sees them.
            // Every other key still goes to the base.
            if (e.Key == Windows.System.VirtualKey.Left || e.Key == Windows.System.VirtualKey.Right)
            {
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        // 排他制御要素
        // キーアップの時点で、シーケンス内へのフォーカスの移行ができないように、どちらのキーが押されても無効にする。
        protected override void OnKeyUp(Windows.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            // The same keys are swallowed on key up, so neither half of the key press reaches the
            // base handler.
            if (e.Key == Windows.System.VirtualKey.Left || e.Key == Windows.System.VirtualKey.Right)
            {

                e.Handled = true;
                return;
            }
            base.OnKeyUp(e);
        }

        #endregion

    }
}
