/*
 * A templated control that shows a collection as a grid of cells the user can scroll and zoom, and
 * creates item containers only for cells that meet the viewport. Collection changes update _items
 * and the panel's children and mark _layoutState dirty. MeasureOverride then passes sizes to the
 * state. Wheel and manipulation input change the state's zoom and scroll and call
 * UpdateDisplayItems. That method recomputes cell rects when the state is dirty, shows or
 * collapses containers, and publishes the Pending, Previous and Current transform properties
 * through SetTransform. NotifyLayoutFixed tells every container the layout has settled, and a
 * shared counter lets a timer hide the scroll indicator once input stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using DravoNia.Foundation;

namespace DravoNia.UI.Lite
{
    public sealed partial class GridLayoutView : Control
    {
        private readonly GridLayoutCollectionViewProxy _collectionViewProxy;
        /// <summary>
        /// Runs the callback that the wheel and manipulation handlers pass to StartHook, which ends
        /// with NotifyLayoutFixed; NotifyLayoutFixed also calls StopHook, so any settle point stops
        /// the pending check.
        /// </summary>
        private readonly CompositeTargetHook _compositeTargetHook;
        /// <summary>
        /// Incremented on every wheel event and every manipulation delta or completion; the
        /// auto-hide timer compares snapshots of it to tell whether input happened between two
        /// ticks.
        /// </summary>
        private readonly Foundation.Counter _counter;
        /// <summary>
        /// One GridLayoutItem per source element, kept in source index order because inserts and
        /// removals use the vector change index directly; an item's Container stays null until the
        /// item is first shown or inserted.
        /// </summary>
        private readonly List<GridLayoutItem> _items;
        private readonly GridLayoutState _layoutState;
        private readonly DispatcherTimer _scrollBarAutoHideTimer;

        /// <summary>
        /// Counter snapshot taken at the previous timer tick; null only before the first tick,
        /// which just records a snapshot.
        /// </summary>
        private int? _capturedCounter;
        /// <summary>
        /// UTC time of the latest wheel or manipulation delta; the hook callback waits until 500 ms
        /// have passed since this value.
        /// </summary>
        private DateTime _layoutTimestamp;

        public GridLayoutView()
        {
            // The default style key makes the control look up its template by this type.
            DefaultStyleKey = typeof(GridLayoutView);
            _counter = new Foundation.Counter();
            _compositeTargetHook = new CompositeTargetHook();
            _items = new List<GridLayoutItem>();
            _layoutState = new GridLayoutState();

            // The panel is created here rather than taken from the template, so the containers
            // added in CreateContainer's callers always have a host before any template is
            // applied.
            ItemsPanel = new GridLayoutPanel
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            // The attached ItemsOwner value lets the panel, and each container from
            // CreateContainer, get back to this view through GetItemsOwner.
            SetItemsOwner(ItemsPanel, this);
            _collectionViewProxy = new GridLayoutCollectionViewProxy();

            // Ticks every 1.5 s while input is happening; see the tick handler for how many idle
            // ticks hide the indicator.
            _scrollBarAutoHideTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1.5)
            };
            _scrollBarAutoHideTimer.Tick += _scrollBarAutoHideTimer_Tick;
        }

        public GridLayoutPanel ItemsPanel { get; }

        public Size AvailableSize
        {
            // Reads the display size most recently given to the layout state in MeasureOverride
            // through SetSpec.
            get { return _layoutState.DisplaySize.ToSize(); }
        }

        public Size BaseCellSize
        {
            // The same value as MinimumCellSize, so it is never below 1 in either dimension.
            get { return MinimumCellSize; }
        }

        /// <summary>
        /// The indicator hides only after one full interval with no counter change. Example: input
        /// sets the counter to 5 and starts the timer; the tick at 1.5 s stores 5; if nothing
        /// happens, the tick at 3.0 s finds 5 again, stops the timer and sets the mode to None.
        /// Input in between moves the counter to 6, so the 3.0 s tick stores 6 and waits another
        /// interval.
        /// </summary>
        private void _scrollBarAutoHideTimer_Tick(object sender, object e)
        {
            if (!_capturedCounter.HasValue)
            {
                _capturedCounter = _counter.Current;
                return;
            }

            var capturedCount = _capturedCounter;
            var currentCount = _counter.Current;
            if (capturedCount == currentCount && capturedCount.HasValue)
            {
                _scrollBarAutoHideTimer.Stop();
                IndicatorMode = ScrollingIndicatorMode.None;
            }
            else
            {
                _capturedCounter = _counter.Current;
            }
        }

        /// <summary>
        /// When the layout state reports that the template is available, display items are built at
        /// once without animation and the containers are told the layout is fixed, so the first
        /// frame does not wait for input.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // notify template available or not
            if (_layoutState.NotifyTemplateAvailable())
            {
                UpdateDisplayItems(false);
                NotifyLayoutFixed();
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var baseSize = base.ArrangeOverride(finalSize);

            // update clip rect on arrange
            var oldClipRect = ClipRect;
            // ClipRect is replaced only when width or height differs by more than 1e-10, so
            // repeated arrange passes at the same size leave the dependency property alone.
            if (Math.Abs(oldClipRect.Width - baseSize.Width) > 0.0000000001 ||
                Math.Abs(oldClipRect.Height - baseSize.Height) > 0.0000000001)
            {
                ClipRect = new Rect(0, 0, baseSize.Width, baseSize.Height);
            }

            return baseSize;
        }

        /// <summary>
        /// Measure order: SetSpec first, so the state knows the size and item count; then display
        /// items are rebuilt only if the state is dirty, since the &amp;&amp; short-circuits and
        /// UpdateDisplayItems itself returns false when the state cannot lay out; then the base
        /// measure; and only after a rebuild are containers told the layout is fixed.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // update layout state
            _layoutState.SetSpec(availableSize, BaseItemSize, MinimumCellSize, _items.Count);

            // update display items
            var isDisplayItemUpdated = _layoutState.IsLayoutDirty && UpdateDisplayItems(false);

            // measure base size
            var baseSize = base.MeasureOverride(availableSize);

            // notify fixed if update occured
            if (isDisplayItemUpdated)
            {
                NotifyLayoutFixed();
            }

            return baseSize;
        }

        /// <summary>
        /// Inserts and removals update _items and the panel directly, recompute orders and mark the
        /// state dirty; InvalidateMeasure defers rect recomputation to the next MeasureOverride.
        /// </summary>
        private void CollectionView_VectorChanged(IObservableVector<object> sender, IVectorChangedEventArgs e)
        {
            switch (e.CollectionChange)
            {
                case CollectionChange.ItemInserted:
                {
                    // insert display item to order index

                    var index = (int) e.Index;
                    var item = new GridLayoutItem(sender[index]);
                    // An index at or past the end appends, so an insert reported at Count works
                    // the same as Add.
                    if (_items.Count <= index)
                    {
                        _items.Add(item);
                    }
                    else
                    {
                        _items.Insert(index, item);
                    }

                    // The new container starts collapsed (CreateContainer sets that); the next
                    // UpdateDisplayItems makes it visible if its cell meets the viewport.
                    var container = CreateContainer(item);
                    ItemsPanel.Children.Add(container);
                    item.Container = container;

                    UpdateItemOrders();
                    _layoutState.IsLayoutDirty = true;
                    InvalidateMeasure();
                    break;
                }
                case CollectionChange.ItemRemoved:
                {
                    // Assumes _items matches the sender's indexes before the removal, which holds
                    // because every insert and removal is mirrored here at the same index.
                    var index = (int) e.Index;
                    var item = _items[index];
                    _items.RemoveAt(index);

                    if (item.Container != null)
                    {
                        var container = item.Container;
                        // Bindings, content and the owner link are cleared before the container
                        // leaves the panel, so the detached element no longer refers to this view
                        // or the removed data.
                        ResetContainer(container);

                        item.Container = null;
                        ItemsPanel.Children.Remove(container);
                        container.Visibility = Visibility.Collapsed;
                    }

                    UpdateItemOrders();
                    _layoutState.IsLayoutDirty = true;
                    InvalidateMeasure();
                    break;
                }
                default:
                    // A reset or a replaced item takes every item of the view again.
                    ReloadItems(sender);
                    break;
            }
        }

        /// <summary>
        /// Selection works only in selecting mode. The tap position becomes an order index through
        /// the layout state, then a data object through the order resolver, so without a resolver
        /// GetItemAt returns null and taps do nothing.
        /// </summary>
        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);

            if (!IsSelectingMode) return;

            var order = _layoutState.GetOrderIndex(e.GetPosition(this));
            var data = GetItemAt(order);
            if (data == null) return;

            // Matching uses object ==, which is reference equality for object, so if the same
            // instance appears twice only the first item is toggled.
            var item = _items.FirstOrDefault(it => it.Data == data);
            var container = item?.Container;
            if (container == null) return;

            if (container.IsEnabled)
            {
                // Disabled containers are ignored; an enabled one flips its selection, and the
                // callback, if it implements IItemSelectionCallback, gets exactly one of
                // OnItemSelected or OnItemDeselected that matches the new state.
                container.IsSelected = !container.IsSelected;

                var callback = SelectionCallback as IItemSelectionCallback;
                if (callback != null)
                {
                    if (container.IsSelected)
                    {
                        callback.OnItemSelected(item.Data);
                        return;
                    }
                    callback.OnItemDeselected(item.Data);
                }
            }
        }

        protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
        {
            base.OnPointerWheelChanged(e);

            // check direction
            var delta = e.GetCurrentPoint(this).Properties.MouseWheelDelta;
            // Ctrl plus wheel zooms, a plain wheel scrolls; both animate, because
            // UpdateDisplayItems is called with transitions.
            if (e.KeyModifiers.HasFlag(VirtualKeyModifiers.Control))
            {
                _layoutState.Zoom(delta);
                UpdateDisplayItems(true);
            }
            else
            {
                _layoutState.Scroll(delta);
                UpdateDisplayItems(true);
            }

            _layoutTimestamp = DateTime.UtcNow;
            // The callback returns true to end the check: at once if the state can no longer lay
            // out, otherwise once 500 ms pass with no new wheel event, after calling
            // NotifyLayoutFixed. A newer event moves _layoutTimestamp forward, which delays that
            // point.
            _compositeTargetHook.StartHook(
                () =>
                {
                    if (!_layoutState.CanLayout) return true;
                    if ((DateTime.UtcNow - _layoutTimestamp).TotalMilliseconds < 500) return false;
                    NotifyLayoutFixed();
                    return true;
                });

            // Bumping the counter keeps the auto-hide timer from hiding the indicator while the
            // wheel is still turning.
            _counter.Increment();
            IndicatorMode = ScrollingIndicatorMode.TouchIndicator;
            if (!_scrollBarAutoHideTimer.IsEnabled)
            {
                _scrollBarAutoHideTimer.Start();
            }
        }

        /// <summary>
        /// Deltas are ignored until the state can lay out. The first accepted delta of a gesture,
        /// found by IsManipulating still being false, takes focus and shows the indicator; every
        /// delta then applies scale and translation around the pointer position and repositions
        /// items without animation.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            base.OnManipulationDelta(e);

            if (!_layoutState.CanLayout) return;

            if (!IsManipulating)
            {
                Focus(FocusState.Programmatic);
                IndicatorMode = ScrollingIndicatorMode.TouchIndicator;
                if (!_scrollBarAutoHideTimer.IsEnabled)
                {
                    _scrollBarAutoHideTimer.Start();
                }
            }

            IsManipulating = true;
            _counter.Increment();

            // The manipulation position is relative to e.Container, so it is mapped into this
            // control's coordinates before the state uses it as a zoom center.
            var position = e.Container.TransformToVisual(this).TransformPoint(e.Position);
            _layoutState.UpdateLayout(e.Delta.Scale, e.Delta.Translation, position);
            UpdateDisplayItems(false);

            if (e.IsInertial)
            {
                // Inertia stops as soon as the state reaches a limit, or when the gesture's
                // cumulative scale is not about 1.0. Example: an inertial pan with cumulative
                // scale 1.0 keeps gliding until a limit is hit; inertia after a pinch to 1.3 is
                // completed on its first inertial delta.
                if (_layoutState.IsReachLimit || !Math2D.AlmostEquals(1.0, e.Cumulative.Scale))
                {
                    e.Complete();
                    return;
                }
            }

            // check layout fixed
            _layoutTimestamp = DateTime.UtcNow;
            _compositeTargetHook.StartHook(
                () =>
                {
                    if (!_layoutState.CanLayout) return true;
                    if ((DateTime.UtcNow - _layoutTimestamp).TotalMilliseconds < 500) return false;
                    NotifyLayoutFixed();
                    return true;
                });
        }

        /// <summary>
        /// Runs only for a gesture that reached the delta handler; FixLayout has to come before the
        /// animated update so the items move to the settled layout, and then the containers are
        /// told the layout is fixed.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            base.OnManipulationCompleted(e);

            if (!IsManipulating) return;

            IsManipulating = false;
            _counter.Increment();

            _layoutState.FixLayout();
            UpdateDisplayItems(true);
            NotifyLayoutFixed();
        }

        private object GetItemAt(int order)
        {
            var resolver = OrderResolver as IGridLayoutViewOrderResolver;
            return resolver == null ? null : resolver.GetItemAt(order);
        }

        /// <summary>
        /// With no resolver the order is just the collection index; with one, the resolver's order
        /// for the data wins and the index is ignored.
        /// </summary>
        private int GetItemOrder(int index, object data)
        {
            var resolver = OrderResolver as IGridLayoutViewOrderResolver;
            return resolver == null ? index : resolver.GetItemOrder(data);
        }

        private void NotifyLayoutFixed()
        {
            // The pending settle check stops even when the state cannot lay out, so the hook never
            // calls back into a layout that is not ready.
            _compositeTargetHook.StopHook();

            if (!_layoutState.CanLayout) return;

            foreach (var item in _items)
            {
                if (item.Container != null)
                {
                    item.Container.OnLayoutFixed();
                }
            }
        }

        /// <summary>
        /// Returns false only when the state cannot lay out; otherwise it always returns true, even
        /// if no container changed. A dirty state first recomputes each item's rects from its Order
        /// and refreshes the scroll values; then every item is checked against the viewport and its
        /// container is created, shown, collapsed or moved.
        /// </summary>
        private bool UpdateDisplayItems(bool useTransitions)
        {
            if (!_layoutState.CanLayout) return false;

            // update display item cell sizes
            if (_layoutState.IsLayoutDirty)
            {
                // The flag is cleared before the rects are rebuilt, so MeasureOverride's check of
                // IsLayoutDirty will not rebuild them again until something marks the state dirty.
                _layoutState.IsLayoutDirty = false;

                var cellSize = _layoutState.CellSize;
                var contentSize = _layoutState.ContentSize;
                var padding = GridLayoutState.ContainerPadding;
                foreach (var item in _items)
                {
                    var position = _layoutState.GetCellPosition(item.Order);
                    // The cell rect is the grid cell inset by ContainerPadding on each side; the
                    // content rect is the content size centered in the cell. Example: a cell at
                    // (200, 0) sized 100x120 with content 80x80 gives a content rect of (210, 20,
                    // 80, 80).
                    item.CellRect = new Rect(
                        position.X + padding.Left, position.Y + padding.Top,
                        cellSize.Width - (padding.Left + padding.Right),
                        cellSize.Height - (padding.Top + padding.Bottom));

                    item.ContentRect = new Rect(
                        position.X + cellSize.Width * 0.5 - contentSize.Width * 0.5,
                        position.Y + cellSize.Height * 0.5 - contentSize.Height * 0.5,
                        contentSize.Width, contentSize.Height);
                }

                // update scroll bar
                ViewportHeight = _layoutState.DisplaySize.Height;
                // Total grid height minus the display height, never negative. Example: rows of 120
                // and 10 rows in a 600 high display give 600; 3 rows give 360 - 600, which is
                // clamped to 0.
                ScrollableHeight = Math.Max(0, _layoutState.CellSize.Height*_layoutState.GridSize.RowCount - _layoutState.DisplaySize.Height);
            }

            // get apply layout parameters
            var targetTranslation = _layoutState.LayoutTranslation;
            var duration = useTransitions ? TimeSpan.FromMilliseconds(500) : TimeSpan.Zero;
            // Both the viewport and each translated cell are mapped through the inverse of
            // OverTransform, so visibility is tested in the same space even while an
            // over-transform such as a pinch is applied.
            var inverseTransform = _layoutState.OverTransform.Inverse();
            var viewportRect = inverseTransform.TransformRect(
                new Rect(0, 0, _layoutState.DisplaySize.Width, _layoutState.DisplaySize.Height));

            foreach (var item in _items)
            {
                // get item rect and layout parameters
                var rect = item.CellRect;

                // get visible rect and check adding
                var visibleRect = inverseTransform.TransformRect(new Rect(
                    rect.X + targetTranslation.X, rect.Y + targetTranslation.Y,
                    rect.Width, rect.Height));
                visibleRect.Intersect(viewportRect);

                // don't add/remove now, because it can affect arrange operation is running
                var oldContainer = item.Container;
                // An item outside the viewport on both this pass and the last is collapsed and
                // skipped. An item that has just left stays shown and still gets its layout
                // transform this pass, so it is collapsed only on a later pass that finds it
                // outside again.
                var oldVisible = item.IsVisible;
                item.IsVisible = !visibleRect.IsEmpty;

                if (!oldVisible && !item.IsVisible)
                {
                    // mark removed
                    if (oldContainer != null)
                    {
                        oldContainer.Visibility = Visibility.Collapsed;
                    }
                    continue;
                }

                // add to layout
                var container = oldContainer;
                // A visible item without a container gets one here; its content rect is set
                // directly before the layout transform, while it is still new, so it does not
                // animate in from a default position.
                if (container == null)
                {
                    // add to display
                    container = CreateContainer(item);
                    ItemsPanel.Children.Add(container);
                    item.Container = container;
                    container.Visibility = Visibility.Visible;

                    // update content rect, because element is invisible
                    container.SetContentRect(item.ContentRect);
                }
                else if (container.Visibility == Visibility.Collapsed)
                {
                    // mark visible, if update content rect, because element is invisible
                    container.Visibility = Visibility.Visible;
                    container.SetContentRect(item.ContentRect);
                }

                // update transition and layout translation
                container.SetLayoutTransform(item.ContentRect, duration, useTransitions);
            }

            // set transition
            if (useTransitions)
            {
                // The view's own scroll and over-transform are published last, with the same
                // duration as the containers, so the grid and the items move together.
                SetTransform(targetTranslation, _layoutState.OverTransform, duration, true);
            }
            else
            {
                SetTransform(targetTranslation, _layoutState.OverTransform);
            }

            return true;
        }

        /// <summary>
        /// Each new container starts collapsed and is bound to this view's ItemTemplate,
        /// ItemTemplateSelector and IsSelectingMode, so changing any of them on the view reaches
        /// every container. The data is both Content and DataContext, and Item links back to the
        /// GridLayoutItem.
        /// </summary>
        private GridLayoutViewItem CreateContainer(GridLayoutItem item)
        {
            var container = new GridLayoutViewItem {Visibility = Visibility.Collapsed};
            SetItemsOwner(container, this);

            container.SetBinding(ContentControl.ContentTemplateProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("ItemTemplate")
            });
            container.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("ItemTemplateSelector")
            });
            container.SetBinding(GridLayoutViewItem.IsSelectingModeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsSelectingMode")
            });
            
            container.DataContext = item.Data;
            container.Content = item.Data;
            container.Item = item;

            return container;
        }

        /// <summary>
        /// Undoes CreateContainer: clears the item link, the data, the three bindings and the owner
        /// link. SafeClearValue is used for the values set there.
        /// </summary>
        private void ResetContainer(GridLayoutViewItem container)
        {
            container.Item = null;
            container.DataContext = null;
            container.SafeClearValue(ContentControl.ContentProperty);
            container.SafeClearValue(ContentControl.ContentTemplateProperty);
            container.SafeClearValue(ContentControl.ContentTemplateSelectorProperty);
            container.SafeClearValue(GridLayoutViewItem.IsSelectingModeProperty);
            SetItemsOwner(container, null);
        }

        #region ItemsOwner: GridLayoutView

        /// <summary>
        /// Attached property for the owning view, set on the panel and on every container, and
        /// cleared to null in ResetContainer.
        /// </summary>
        public static readonly DependencyProperty ItemsOwnerProperty
            = DependencyProperty.RegisterAttached(
                "ItemsOwner",
                typeof(GridLayoutView),
                typeof(GridLayoutView),
                new PropertyMetadata(null));

        public static void SetItemsOwner(UIElement element, GridLayoutView value)
        {
            element.SetValue(ItemsOwnerProperty, value);
        }

        public static GridLayoutView GetItemsOwner(UIElement element)
        {
            return (GridLayoutView) element.GetValue(ItemsOwnerProperty);
        }

        #endregion

        #region ItemsSource: object

        public static readonly DependencyProperty ItemsSourceProperty
            = DependencyProperty.Register(
                "ItemsSource",
                typeof(object),
                typeof(GridLayoutView),
                new PropertyMetadata(null, OnItemsSourcePropertyChanged));

        /// <summary>
        /// Forwards each ItemsSource change to the instance handler; a DependencyObject that is not
        /// a GridLayoutView is ignored.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GridLayoutView)?.OnItemsSourceChanged(e);
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        #region ItemTemplate: DataTemplate

        public static readonly DependencyProperty ItemTemplateProperty
            = DependencyProperty.Register(
                "ItemTemplate",
                typeof(DataTemplate),
                typeof(GridLayoutView),
                new PropertyMetadata(null));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate) GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        #endregion

        #region ItemTemplateSelector: DataTemplateSelector

        public static readonly DependencyProperty ItemTemplateSelectorProperty
            = DependencyProperty.Register(
                "ItemTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(GridLayoutView),
                new PropertyMetadata(null));

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector) GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        #endregion

        #region SelectionCallback: object

        public static readonly DependencyProperty SelectionCallbackProperty
            = DependencyProperty.Register(
                "SelectionCallback",
                typeof(object),
                typeof(GridLayoutView),
                new PropertyMetadata(null));

        public object SelectionCallback
        {
            get { return GetValue(SelectionCallbackProperty); }
            set { SetValue(SelectionCallbackProperty, value); }
        }

        #endregion

        #region ClipRect: Rect

        /// <summary>
        /// Read-only from outside; ArrangeOverride sets it to a rect at the origin with the
        /// arranged size.
        /// </summary>
        public static readonly DependencyProperty ClipRectProperty
            = DependencyProperty.Register(
                "ClipRect",
                typeof(Rect),
                typeof(GridLayoutView),
                new PropertyMetadata(default(Rect)));

        public Rect ClipRect
        {
            get { return (Rect) GetValue(ClipRectProperty); }
            private set { SetValue(ClipRectProperty, value); }
        }

        #endregion

        #region BaseItemSize: Size

        /// <summary>
        /// Its width-to-height ratio sets MinimumCellHeight, and it is passed to the layout state
        /// in every MeasureOverride.
        /// </summary>
        public static readonly DependencyProperty BaseItemSizeProperty
            = DependencyProperty.Register(
                "BaseItemSize",
                typeof(Size),
                typeof(GridLayoutView),
                new PropertyMetadata(default(Size)));

        public Size BaseItemSize
        {
            get { return (Size) GetValue(BaseItemSizeProperty); }
            set { SetValue(BaseItemSizeProperty, value); }
        }

        #endregion

        #region MinimumCellWidth: double

        public static readonly DependencyProperty MinimumCellWidthProperty
            = DependencyProperty.Register(
                "MinimumCellWidth",
                typeof(double),
                typeof(GridLayoutView),
                new PropertyMetadata(0.0));

        public double MinimumCellWidth
        {
            get { return (double) GetValue(MinimumCellWidthProperty); }
            set { SetValue(MinimumCellWidthProperty, value); }
        }

        /// <summary>
        /// Keeps the base item's aspect ratio at the minimum width. Example: MinimumCellWidth 150
        /// and BaseItemSize 300x200 give 150 / 300 * 200 = 100. A width below double.Epsilon falls
        /// back to MinimumCellWidth, which gives a square cell and avoids dividing by zero.
        /// </summary>
        private double MinimumCellHeight
        {
            get
            {
                if (Math.Abs(BaseItemSize.Width) < double.Epsilon) return MinimumCellWidth;
                return (MinimumCellWidth/BaseItemSize.Width)*BaseItemSize.Height;
            }
        }

        public Size MinimumCellSize
        {
            // Each dimension is clamped to at least 1, so the default MinimumCellWidth of 0 gives
            // a 1x1 size.
            get { return new Size(Math.Max(1, MinimumCellWidth), Math.Max(1, MinimumCellHeight)); }
        }

        #endregion

        #region PendingTransform: ScaleTranslation

        /// <summary>
        /// Pending, Previous and Current transforms are written only by SetTransform; Pending and
        /// Previous receive the outgoing Current value and Current receives the new one.
        /// </summary>
        public static readonly DependencyProperty PendingTransformProperty
            = DependencyProperty.Register(
                "PendingTransform",
                typeof(ScaleTranslation),
                typeof(GridLayoutView),
                new PropertyMetadata(ScaleTranslation.Identity));

        public ScaleTranslation PendingTransform
        {
            get { return (ScaleTranslation) GetValue(PendingTransformProperty); }
            private set { SetValue(PendingTransformProperty, value); }
        }

        #endregion

        #region PreviousTransform: ScaleTranslation

        public static readonly DependencyProperty PreviousTransformProperty
            = DependencyProperty.Register(
                "PreviousTransform",
                typeof(ScaleTranslation),
                typeof(GridLayoutView),
                new PropertyMetadata(ScaleTranslation.Identity));

        public ScaleTranslation PreviousTransform
        {
            get { return (ScaleTranslation) GetValue(PreviousTransformProperty); }
            private set { SetValue(PreviousTransformProperty, value); }
        }

        #endregion

        #region CurrentTransform: ScaleTranslation

        public static readonly DependencyProperty CurrentTransformProperty
            = DependencyProperty.Register(
                "CurrentTransform",
                typeof(ScaleTranslation),
                typeof(GridLayoutView),
                new PropertyMetadata(ScaleTranslation.Identity));

        public ScaleTranslation CurrentTransform
        {
            get { return (ScaleTranslation) GetValue(CurrentTransformProperty); }
            private set { SetValue(CurrentTransformProperty, value); }
        }

        #endregion

        #region TransformDuration: Duration

        public static readonly DependencyProperty TransformDurationProperty
            = DependencyProperty.Register(
                "TransformDuration",
                typeof(Duration),
                typeof(GridLayoutView),
                new PropertyMetadata(default(Duration)));

        /// <summary>
        /// Set by SetTransform to the duration of the latest transform change, or zero when it is
        /// not animated.
        /// </summary>
        public Duration TransformDuration
        {
            get { return (Duration) GetValue(TransformDurationProperty); }
            private set { SetValue(TransformDurationProperty, value); }
        }

        #endregion

        #region PendingScroll: Point

        public static readonly DependencyProperty PendingScrollProperty
            = DependencyProperty.Register(
                "PendingScroll",
                typeof(Point),
                typeof(GridLayoutView),
                new PropertyMetadata(new Point(0, 0)));

        /// <summary>
        /// Scroll offsets follow the same Pending, Previous, Current pattern as the transforms;
        /// CurrentScroll holds the layout translation given to SetTransform.
        /// </summary>
        public Point PendingScroll
        {
            get { return (Point) GetValue(PendingScrollProperty); }
            private set { SetValue(PendingScrollProperty, value); }
        }

        #endregion

        #region PreviousScroll: Point

        public static readonly DependencyProperty PreviousScrollProperty
            = DependencyProperty.Register(
                "PreviousScroll",
                typeof(Point),
                typeof(GridLayoutView),
                new PropertyMetadata(new Point(0, 0)));

        public Point PreviousScroll
        {
            get { return (Point) GetValue(PreviousScrollProperty); }
            private set { SetValue(PreviousScrollProperty, value); }
        }

        #endregion

        #region CurrentScroll: Point

        public static readonly DependencyProperty CurrentScrollProperty
            = DependencyProperty.Register(
                "CurrentScroll",
                typeof(Point),
                typeof(GridLayoutView),
                new PropertyMetadata(new Point(0, 0)));

        public Point CurrentScroll
        {
            get { return (Point) GetValue(CurrentScrollProperty); }
            private set { SetValue(CurrentScrollProperty, value); }
        }

        #endregion

        /// <summary>
        /// Pending values, the outgoing transform, are written before the switch to
        /// TransformUpdating without transitions. Previous and Current are written after it, and
        /// the switch to TransformDecided uses the caller's transitions flag. Changing this order
        /// changes which values each state sees when it starts.
        /// </summary>
        private void SetTransform(Point scroll, ScaleTranslation transform, TimeSpan duration, bool useTransitions)
        {
            // store current transform
            var currentBarOffset = Math.Max(0, Math.Min(ScrollableHeight, CurrentScrollBarOffset));
            PendingScrollBarOffset = currentBarOffset;
            PendingScroll = CurrentScroll;
            PendingTransform = CurrentTransform;
            VisualStateManager.GoToState(this, "TransformUpdating", false);

            TransformDuration = new Duration(duration);

            // restore pending transform
            PreviousScrollBarOffset = currentBarOffset;
            PreviousScroll = CurrentScroll;
            PreviousTransform = CurrentTransform;

            // set next transform
            CurrentScrollBarOffset = Math.Max(0, Math.Min(ScrollableHeight, -scroll.Y));
            CurrentScroll = scroll;
            CurrentTransform = transform;

            VisualStateManager.GoToState(this, "TransformDecided", useTransitions);
        }

        /// <summary>
        /// Applies the new scroll and transform with zero duration and switches states without
        /// transitions.
        /// </summary>
        private void SetTransform(Point scroll, ScaleTranslation transform)
        {
            SetTransform(scroll, transform, TimeSpan.Zero, false);
        }

        #region IsManipulating: bool

        /// <summary>
        /// True from the first accepted manipulation delta until ManipulationCompleted; while
        /// false, the completion handler does nothing.
        /// </summary>
        public static readonly DependencyProperty IsManipulatingProperty
            = DependencyProperty.Register(
                "IsManipulating",
                typeof(bool),
                typeof(GridLayoutView),
                new PropertyMetadata(false));

        public bool IsManipulating
        {
            get { return (bool) GetValue(IsManipulatingProperty); }
            private set { SetValue(IsManipulatingProperty, value); }
        }

        #endregion

        #region IsSelectingMode: bool

        /// <summary>
        /// Gates OnTapped selection, and is bound into each container's IsSelectingModeProperty by
        /// CreateContainer.
        /// </summary>
        public static readonly DependencyProperty IsSelectingModeProperty
            = DependencyProperty.Register(
                "IsSelectingMode",
                typeof(bool),
                typeof(GridLayoutView),
                new PropertyMetadata(false));

        public bool IsSelectingMode
        {
            get { return (bool) GetValue(IsSelectingModeProperty); }
            set { SetValue(IsSelectingModeProperty, value); }
        }

        #endregion

        #region OrderResolver: IGridLayoutViewOrderResolver

        /// <summary>
        /// Registered as object; only a value that implements IGridLayoutViewOrderResolver is used,
        /// and any other value acts like null in GetItemAt and GetItemOrder.
        /// </summary>
        public static readonly DependencyProperty OrderResolverProperty
            = DependencyProperty.Register(
                "OrderResolver",
                typeof(object),
                typeof(GridLayoutView),
                new PropertyMetadata(null, OnOrderResolverPropertyChanged));

        private static void OnOrderResolverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GridLayoutView)?.OnOrderResolverChanged(e);
        }

        /// <summary>
        /// Unsubscribes the old resolver before subscribing the new one, so a replaced resolver
        /// stops triggering reorders. It then reorders once, even when the new value is null or not
        /// a resolver.
        /// </summary>
        private void OnOrderResolverChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldResolver = e.OldValue as IGridLayoutViewOrderResolver;
            if (oldResolver != null)
            {
                oldResolver.OrderChanged -= OnOrderChanged;
            }

            var resolver = e.NewValue as IGridLayoutViewOrderResolver;
            if (resolver != null)
            {
                resolver.OrderChanged += OnOrderChanged;
            }

            OnOrderChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marking the state dirty makes UpdateDisplayItems rebuild every cell rect from the new
        /// orders, so items animate to their new cells before the containers are told the layout is
        /// fixed.
        /// </summary>
        private void OnOrderChanged(object sender, EventArgs e)
        {
            UpdateItemOrders();

            _layoutState.IsLayoutDirty = true;
            UpdateDisplayItems(true);
            NotifyLayoutFixed();
        }

        public object OrderResolver
        {
            get { return GetValue(OrderResolverProperty); }
            set { SetValue(OrderResolverProperty, value); }
        }

        #endregion

        #region ViewportHeight: double

        public static readonly DependencyProperty ViewportHeightProperty
            = DependencyProperty.Register(
                "ViewportHeight",
                typeof(double),
                typeof(GridLayoutView),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Updated only when UpdateDisplayItems rebuilds a dirty layout, so it follows the display
        /// size as of the last rebuild.
        /// </summary>
        public double ViewportHeight
        {
            get { return (double) GetValue(ViewportHeightProperty); }
            private set { SetValue(ViewportHeightProperty, value); }
        }

        #endregion

        #region ScrollableHeight: double

        public static readonly DependencyProperty ScrollableHeightProperty
            = DependencyProperty.Register(
                "ScrollableHeight",
                typeof(double),
                typeof(GridLayoutView),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Also the upper bound for the scroll bar offsets clamped in SetTransform.
        /// </summary>
        public double ScrollableHeight
        {
            get { return (double) GetValue(ScrollableHeightProperty); }
            private set { SetValue(ScrollableHeightProperty, value); }
        }

        #endregion

        #region PendingScrollBarOffset: double

        public static readonly DependencyProperty PendingScrollBarOffsetProperty
            = DependencyProperty.Register(
                "PendingScrollBarOffset",
                typeof(double),
                typeof(GridLayoutView),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Scroll bar offsets follow the Pending, Previous, Current pattern in SetTransform, and
        /// each written value is clamped to 0..ScrollableHeight.
        /// </summary>
        public double PendingScrollBarOffset
        {
            get { return (double) GetValue(PendingScrollBarOffsetProperty); }
            private set { SetValue(PendingScrollBarOffsetProperty, value); }
        }

        #endregion

        #region PreviousScrollBarOffset: double

        public static readonly DependencyProperty PreviousScrollBarOffsetProperty
            = DependencyProperty.Register(
                "PreviousScrollBarOffset",
                typeof(double),
                typeof(GridLayoutView),
                new PropertyMetadata(0.0));

        public double PreviousScrollBarOffset
        {
            get { return (double) GetValue(PreviousScrollBarOffsetProperty); }
            private set { SetValue(PreviousScrollBarOffsetProperty, value); }
        }

        #endregion

        #region CurrentScrollBarOffset: double

        public static readonly DependencyProperty CurrentScrollBarOffsetProperty
            = DependencyProperty.Register(
                "CurrentScrollBarOffset",
                typeof(double),
                typeof(GridLayoutView),
                new PropertyMetadata(0.0));

        public double CurrentScrollBarOffset
        {
            get { return (double) GetValue(CurrentScrollBarOffsetProperty); }
            set { SetValue(CurrentScrollBarOffsetProperty, value); }
        }

        #endregion

        #region IndicatorMode: ScrollingIndicatorMode

        public static readonly DependencyProperty IndicatorModeProperty
            = DependencyProperty.Register(
                "IndicatorMode",
                typeof(ScrollingIndicatorMode),
                typeof(GridLayoutView),
                new PropertyMetadata(ScrollingIndicatorMode.None));

        /// <summary>
        /// Set to TouchIndicator by wheel and manipulation input and back to None by the auto-hide
        /// timer after an idle interval.
        /// </summary>
        public ScrollingIndicatorMode IndicatorMode
        {
            get { return (ScrollingIndicatorMode) GetValue(IndicatorModeProperty); }
            private set { SetValue(IndicatorModeProperty, value); }
        }

        #endregion
    }
}
