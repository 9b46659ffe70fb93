/*
 * Shows items in an ItemsLayoutPanel grid and, while IsLayoutMode is on, lets the user drag items
 * with the pointer to swap their grid slots. Realized containers are tracked in _containers, and
 * each holds an Order slot that is separate from its position in the list. A press captures a
 * container under the pointer and records where the drag started. Each move translates the
 * container and sets the Spotlight properties to the slot it would drop into. Release, cancel or
 * capture loss swap Order with the container in that slot, animate both, and report a GridLayout
 * to an ItemsSource that implements IRealTimeLayoutObserver.
 */
using DravoNia.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    public sealed class RealTimeLayoutView : ItemsControl, ILayoutView
    {
        /// <summary>
        /// Supplies the width-to-height ratio that MinimumItemHeight uses to derive a height from
        /// MinimumItemWidth.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSizeProperty =
            DependencyProperty.Register("ItemTemplateSize", typeof(Size), typeof(RealTimeLayoutView),
                new PropertyMetadata(default(Size), OnItemTemplateSizePropertyChanged));

        /// <summary>
        /// Becomes true on the first MeasureOverride call. Until then the property callbacks skip
        /// InvalidateMeasure, so values set before the first layout pass request no extra measure.
        /// </summary>
        private bool _isMeasured;

        private static void OnItemTemplateSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as RealTimeLayoutView;
            if (target == null) return;
            if (!target._isMeasured) return;
            target.InvalidateMeasure();
        }

        public Size ItemTemplateSize
        {
            get { return (Size)GetValue(ItemTemplateSizeProperty); }
            set { SetValue(ItemTemplateSizeProperty, value); }
        }

        public static readonly DependencyProperty MinimumItemWidthProperty =
            DependencyProperty.Register("MinimumItemWidth", typeof(double), typeof(RealTimeLayoutView),
                new PropertyMetadata(0.0, OnMinimumItemWidthPropertyChanged));

        private static void OnMinimumItemWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as RealTimeLayoutView;
            if (target == null) return;
            if (!target._isMeasured) return;
            target.InvalidateMeasure();
        }

        public double MinimumItemWidth
        {
            get { return (double)GetValue(MinimumItemWidthProperty); }
            set { SetValue(MinimumItemWidthProperty, value); }
        }

        /// <summary>
        /// Keeps the template's aspect ratio: a MinimumItemWidth of 200 with a 400x300 template
        /// gives 200 / 400 * 300 = 150. A zero template width would divide by zero, so the height
        /// falls back to MinimumItemWidth.
        /// </summary>
        private double MinimumItemHeight
        {
            get
            {
                if (Math.Abs(ItemTemplateSize.Width) < double.Epsilon) return MinimumItemWidth;
                return MinimumItemWidth / ItemTemplateSize.Width * ItemTemplateSize.Height;
            }
        }

        /// <summary>
        /// Each side is clamped to at least 1, so the default MinimumItemWidth of 0 yields a 1x1
        /// size.
        /// </summary>
        public Size MinimumItemSize
        {
            get { return new Size(Math.Max(1, MinimumItemWidth), Math.Max(1, MinimumItemHeight)); }
        }

        public static readonly DependencyProperty IsLayoutModeProperty =
            DependencyProperty.Register("IsLayoutMode", typeof(bool), typeof(RealTimeLayoutView),
                new PropertyMetadata(false, OnIsLayoutModePropertyChanged));

        private static void OnIsLayoutModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as RealTimeLayoutView;
            if (target == null) return;
            target.OnIsLayoutModeChanged();
        }

        /// <summary>
        /// Passes the new mode to every tracked container with a second argument of true, whereas a
        /// newly prepared container gets false.
        /// </summary>
        private void OnIsLayoutModeChanged()
        {
            foreach (var entry in _containers)
            {
                entry.ChangeState(IsLayoutMode, true);
            }
        }

        public bool IsLayoutMode
        {
            get { return (bool)GetValue(IsLayoutModeProperty); }
            set { SetValue(IsLayoutModeProperty, value); }
        }

        /// <summary>
        /// The four Spotlight values have private setters and are written only in OnPointerMoved,
        /// where they receive the bounds of the slot under the dragged item.
        /// </summary>
        public static readonly DependencyProperty SpotlightXProperty =
            DependencyProperty.Register("SpotlightX", typeof(double), typeof(RealTimeLayoutView),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty SpotlightYProperty =
            DependencyProperty.Register("SpotlightY", typeof(double), typeof(RealTimeLayoutView),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty SpotlightWidthProperty =
            DependencyProperty.Register("SpotlightWidth", typeof(double), typeof(RealTimeLayoutView),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty SpotlightHeightProperty =
            DependencyProperty.Register("SpotlightHeight", typeof(double), typeof(RealTimeLayoutView),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Set to true on every drag move and back to false only once no pointer holds a captured
        /// container.
        /// </summary>
        public static readonly DependencyProperty IsLightingProperty =
            DependencyProperty.Register("IsLighting", typeof(bool), typeof(RealTimeLayoutView),
                new PropertyMetadata(false));

        public double SpotlightX
        {
            get { return (double)GetValue(SpotlightXProperty); }
            private set { SetValue(SpotlightXProperty, value); }
        }

        public double SpotlightY
        {
            get { return (double)GetValue(SpotlightYProperty); }
            private set { SetValue(SpotlightYProperty, value); }
        }

        public double SpotlightWidth
        {
            get { return (double)GetValue(SpotlightWidthProperty); }
            private set { SetValue(SpotlightWidthProperty, value); }
        }

        public double SpotlightHeight
        {
            get { return (double)GetValue(SpotlightHeightProperty); }
            private set { SetValue(SpotlightHeightProperty, value); }
        }

        public bool IsLighting
        {
            get { return (bool)GetValue(IsLightingProperty); }
            private set { SetValue(IsLightingProperty, value); }
        }

        public static readonly DependencyProperty RemoveItemCommandProperty =
            DependencyProperty.Register("RemoveItemCommand", typeof(ICommand), typeof(RealTimeLayoutView),
                new PropertyMetadata(null));

        public ICommand RemoveItemCommand
        {
            get { return (ICommand)GetValue(RemoveItemCommandProperty); }
            set { SetValue(RemoveItemCommandProperty, value); }
        }

        /// <summary>
        /// This is null when the items panel is not an ItemsLayoutPanel, and every method that
        /// reads it then returns early.
        /// </summary>
        private ItemsLayoutPanel LayoutPanel
        {
            get { return ItemsPanelRoot as ItemsLayoutPanel; }
        }

        /// <summary>
        /// The measure size minus horizontal and vertical padding, written in MeasureOverride.
        /// </summary>
        public Size AvailableSize { get; private set; }

        /// <summary>
        /// Lists containers in the order they were prepared. A container's Z index is its position
        /// in this list when added, while its grid slot is held separately in Order.
        /// </summary>
        private readonly List<RealTimeLayoutViewItem> _containers;
        /// <summary>
        /// Maps each pointer to the single container it is dragging, with keys compared by
        /// PointerEqualityComparer instead of by reference.
        /// </summary>
        private readonly Dictionary<Pointer, RealTimeLayoutViewItem> _capturedContainers;

        public RealTimeLayoutView()
        {
            DefaultStyleKey = typeof(RealTimeLayoutView);

            _containers = new List<RealTimeLayoutViewItem>();
            _capturedContainers = new Dictionary<Pointer, RealTimeLayoutViewItem>(new PointerEqualityComparer());
        }

        private ItemCollection _itemsCache;

        private ScrollViewer _scrollViewer;

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part is optional; without it, NotifyCurrentLayout reports nothing and
            // drags leave the scroll mode unchanged.
            _scrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            if (_scrollViewer != null)
            {
                _scrollViewer.ViewChanged += scrollViewer_ViewChanged;
            }
        }

        private void scrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            NotifyCurrentLayout();
        }

        /// <summary>
        /// Builds a GridLayout from the panel's grid size, the scroll extent, and a viewport
        /// rectangle positioned at the current scroll offsets. It skips the report when ItemsSource
        /// is not an observer, the panel or scroll viewer is missing, or the grid size is empty.
        /// </summary>
        private void NotifyCurrentLayout()
        {
            var observer = ItemsSource as IRealTimeLayoutObserver;
            if (observer == null) return;

            var panel = LayoutPanel;
            if (panel == null || _scrollViewer == null) return;

            var gridSize = panel.GridSize;
            if (gridSize.IsEmpty) return;

            var extentSize = new Size(_scrollViewer.ExtentWidth, _scrollViewer.ExtentHeight);
            var viewportBounds = new Rect(_scrollViewer.HorizontalOffset, _scrollViewer.VerticalOffset, _scrollViewer.ViewportWidth, _scrollViewer.ViewportHeight);
            var layout = new GridLayout(gridSize, extentSize, viewportBounds);
            observer.NotifyLayoutChanged(layout);
        }

        /// <summary>
        /// Given to every container as RemoveItemAction. It resolves the container's data item and
        /// passes it to RemoveItemCommand without checking CanExecute.
        /// </summary>
        private void RemoveItem(RealTimeLayoutViewItem item)
        {
            var command = RemoveItemCommand;
            if (command == null) return;

            var model = ItemFromContainer(item);
            command.Execute(model);
        }

        /// <summary>
        /// The first Items instance seen is remembered. On a later call where Items is a different
        /// instance, the tracked containers are cleared before base handling runs.
        /// </summary>
        protected override void OnItemsChanged(object e)
        {
            if (_itemsCache == null)
            {
                _itemsCache = Items;
            }
            else if (_itemsCache != Items)
            {
                _containers.Clear();
            }

            base.OnItemsChanged(e);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RealTimeLayoutViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RealTimeLayoutViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var container = (RealTimeLayoutViewItem)element;
            // DataContext is set only for generated containers; an item that is its own container
            // keeps its existing DataContext.
            if (element != item)
            {
                container.DataContext = item;
            }

            container.RemoveItemAction = RemoveItem;

            container.ChangeState(IsLayoutMode, false);

            // Gives the new container the lowest free Order. For example, with three tracked
            // containers holding orders 0, 2 and 5, the bits set are 0 and 2, so the new one gets
            // 1. When orders 0, 1 and 2 are all taken, it gets 3, which is the count.
            if (_containers.Count == 0)
            {
                container.Order = 0;
            }
            else
            {
                var orderStates = new BitArray(_containers.Count);
                foreach (var entry in _containers)
                {
                    // Orders at or beyond the count are ignored, because they would fall outside
                    // the BitArray and cannot be the lowest free slot anyway.
                    if (entry.Order < _containers.Count)
                    {
                        orderStates[entry.Order] = true;
                    }
                }

                var orderFound = false;
                for (var entryOrder = 0; entryOrder < _containers.Count; entryOrder++)
                {
                    if (orderStates[entryOrder]) continue;

                    container.Order = entryOrder;
                    orderFound = true;
                    break;
                }

                if (!orderFound)
                {
                    container.Order = _containers.Count;
                }
            }

            // The Z index is set to the count before the Add, so each newly prepared container
            // stacks above the earlier ones.
            Canvas.SetZIndex(container, _containers.Count);

            _containers.Add(container);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var container = (RealTimeLayoutViewItem)element;

            _containers.Remove(container);

            var panel = LayoutPanel;
            // Renumbers orders to 0..n-1 while keeping their relative sequence, but only when the
            // panel reports that the remaining count changes the grid size. For example, orders 0,
            // 2 and 5 become 0, 1 and 2.
            if (_containers.Count > 0 && panel != null && panel.IsGridSizeChanging(_containers.Count))
            {
                var sortedList = _containers.OrderBy(entry => entry.Order).ToList();
                for (var order = 0; order < sortedList.Count; order++)
                {
                    sortedList[order].Order = order;
                }
            }

            // Z indexes are trimmed once the tracked containers again match the number of items.
            if (Items != null && _containers.Count == Items.Count)
            {
                _containers.TrimZIndex();
            }
        }

        /// <summary>
        /// Padding is subtracted only from finite, non-zero sides and is capped so a side never
        /// goes below zero. A width of 300 with padding 10 + 10 becomes 280, and a width of 15 with
        /// padding 20 becomes 0. The base class still receives the original size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _isMeasured = true;

            var w = availableSize.Width;
            var h = availableSize.Height;
            if (!Math2D.IsNaNOrInfinityOrZero(w))
            {
                w -= Math.Min(w, Padding.Left + Padding.Right);
            }

            if (!Math2D.IsNaNOrInfinityOrZero(h))
            {
                h -= Math.Min(h, Padding.Top + Padding.Bottom);
            }

            AvailableSize = new Size(w, h);

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Dragging starts only in layout mode and only if no earlier handler took the event. Hit
        /// testing uses the pointer position relative to the window, restricted to the panel's
        /// subtree.
        /// </summary>
        protected override void OnPointerPressed(PointerRoutedEventArgs e)
        {
            base.OnPointerPressed(e);

            if (e.Handled) return;
            if (!IsLayoutMode) return;

            var panel = LayoutPanel;
            if (panel == null) return;

            var elements = VisualTreeHelper.FindElementsInHostCoordinates(e.GetCurrentPoint(null).Position, panel);
            foreach (var element in elements)
            {
                var container = element as RealTimeLayoutViewItem;
                // Skips containers already held by another pointer. If this pointer already holds
                // a container, every element is skipped and the press does nothing.
                if (container == null ||
                    _capturedContainers.Values.Contains(container) ||
                    _capturedContainers.Keys.Contains(e.Pointer)) continue;

                e.Handled = true;
                if (_scrollViewer != null)
                {
                    // Vertical scrolling is turned off so the drag moves the item instead of
                    // panning the list.
                    _scrollViewer.VerticalScrollMode = ScrollMode.Disabled;
                }

                CapturePointer(e.Pointer);
                _containers.BringToFront(container);
                // These three start values are the reference point for every later move and for
                // the drop; Order itself stays unchanged until release.
                container.DragStartOrder = container.Order;
                container.DragStartTranslation = container.DragTemplateSettings.CurrentTranslation;
                container.DragStartPointerPosition = e.GetCurrentPoint(this).Position;
                _capturedContainers.Add(e.Pointer, container);
                break;
            }
        }

        protected override void OnPointerMoved(PointerRoutedEventArgs e)
        {
            base.OnPointerMoved(e);

            if (e.Handled) return;

            var panel = LayoutPanel;
            if (panel == null) return;

            RealTimeLayoutViewItem container;
            if (!_capturedContainers.TryGetValue(e.Pointer, out container)) return;

            var position = e.GetCurrentPoint(this).Position;
            var dx = position.X - container.DragStartPointerPosition.X;
            var dy = position.Y - container.DragStartPointerPosition.Y;
            // The translation is the starting translation plus the pointer's movement since the
            // press.
            var translation = new Point(container.DragStartTranslation.X + dx, container.DragStartTranslation.Y + dy);
            container.Translate(translation);

            // The target slot comes from the center of the starting slot shifted by the pointer
            // delta. For a starting slot at (0,0) sized 100x100 and a delta of (130,10), the
            // center is (180,60), and the panel maps that point to an index whose bounds feed the
            // spotlight.
            var startBounds = panel.GetContainerBounds(container.DragStartOrder);
            var centerX = startBounds.X + dx + startBounds.Width / 2;
            var centerY = startBounds.Y + dy + startBounds.Height / 2;
            var newIndex = panel.GetContainerIndex(new Point(centerX, centerY));
            var newBounds = panel.GetContainerBounds(newIndex);

            SpotlightX = newBounds.X;
            SpotlightY = newBounds.Y;
            SpotlightWidth = newBounds.Width;
            SpotlightHeight = newBounds.Height;
            IsLighting = true;
        }

        /// <summary>
        /// Shared by release, cancel and capture loss. A pointer without a captured container
        /// returns at once, so a second call for the same pointer does nothing. Spotlight and
        /// scrolling are restored only when the last captured pointer ends.
        /// </summary>
        private void OnPointerUp(PointerRoutedEventArgs e)
        {
            RealTimeLayoutViewItem container;
            if (!_capturedContainers.TryGetValue(e.Pointer, out container)) return;

            _capturedContainers.Remove(e.Pointer);
            if (_capturedContainers.Count <= 0)
            {
                IsLighting = false;
                if (_scrollViewer != null)
                {
                    _scrollViewer.VerticalScrollMode = ScrollMode.Auto;
                }
            }

            var panel = LayoutPanel;
            if (panel == null) return;

            var position = e.GetCurrentPoint(this).Position;
            var dx = position.X - container.DragStartPointerPosition.X;
            var dy = position.Y - container.DragStartPointerPosition.Y;
            var startTranslation = new Point(container.DragStartTranslation.X + dx, container.DragStartTranslation.Y + dy);
            // First snaps the container to the exact drop position so the animation below starts
            // from there.
            container.Translate(startTranslation);

            var startBounds = panel.GetContainerBounds(container.DragStartOrder);
            var centerX = startBounds.X + dx + startBounds.Width / 2;
            var centerY = startBounds.Y + dy + startBounds.Height / 2;
            var targetIndex = panel.GetContainerIndex(new Point(centerX, centerY));
            var targetBounds = panel.GetContainerBounds(targetIndex);
            // Animates over 768 ms to the starting translation plus the offset from the start slot
            // to the target slot, landing the item on the target cell.
            container.Translate(new Point(container.DragStartTranslation.X + targetBounds.X - startBounds.X, container.DragStartTranslation.Y + targetBounds.Y - startBounds.Y),
                TimeSpan.FromMilliseconds(768));

            // Dropping on its own slot moves it back into place with no swap and no layout report.
            if (container.Order == targetIndex) return;

            // The container occupying the target slot takes the dragged item's old Order. If no
            // pointer is dragging that container, it is animated from its current translation by
            // the offset between its new slot and the target slot. For example, a target slot at x
            // 200 and an old slot at x 0 shift it by -200.
            var targetContainer = _containers.FirstOrDefault(entry => entry.Order == targetIndex);
            if (targetContainer != null)
            {
                targetContainer.Order = container.Order;
                if (!_capturedContainers.ContainsValue(targetContainer))
                {
                    var targetOriginalBounds = panel.GetContainerBounds(targetContainer.Order);
                    targetContainer.Translate(new Point(
                            targetContainer.DragTemplateSettings.CurrentTranslation.X + targetOriginalBounds.X - targetBounds.X,
                            targetContainer.DragTemplateSettings.CurrentTranslation.Y + targetOriginalBounds.Y - targetBounds.Y),
                        TimeSpan.FromMilliseconds(768));
                }
            }
            // Order is assigned after the swap so the FirstOrDefault lookup above still finds the
            // previous occupant.
            container.Order = targetIndex;
            NotifyCurrentLayout();
        }

        /// <summary>
        /// Lets outside code request the same layout report that scrolling and drops send.
        /// </summary>
        public void OnNotifyLayoutChanged()
        {
            NotifyCurrentLayout();
        }

        protected override void OnPointerCanceled(PointerRoutedEventArgs e)
        {
            base.OnPointerCanceled(e);

            OnPointerUp(e);
        }

        /// <summary>
        /// Losing capture counts as a drop, so the container still settles into a slot and
        /// scrolling is restored.
        /// </summary>
        protected override void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            base.OnPointerCaptureLost(e);

            OnPointerUp(e);
        }

        protected override void OnPointerReleased(PointerRoutedEventArgs e)
        {
            base.OnPointerReleased(e);

            OnPointerUp(e);
        }
    }
}
