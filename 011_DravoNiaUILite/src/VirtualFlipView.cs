/*
 * A horizontal flip view control that shows one item of a collection view at a time. It moves its
 * content by rewriting the X animations of two visual states, "PositionUpdating" and
 * "PositionDecided". It keeps item containers only for a window of CacheCount items around the
 * current position. When the current item changes, UpdateDisplayItems scrolls to it and creates,
 * reuses or removes containers, keeping _items, _containerIndex and _itemIndex in step. A drag
 * runs from OnManipulationStarted through OnManipulationDelta, which moves the offset live and
 * raises limit commands, to OnManipulationCompleted and EndFlipping, which pick the new index or
 * run a source command. Scrolling needs OnApplyTemplate and a MeasureOverride with a finite size
 * to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
    public sealed partial class VirtualFlipView : Control
    {
        #region Constructor

        /// <summary>
        /// Builds the collections, the panel, the accumulator and the timer; the three template
        /// animations are only filled in later by OnApplyTemplate.
        /// </summary>
        public VirtualFlipView()
        {
            // Makes the default style for this type supply the template; that template must hold
            // the "Root" element and the states OnApplyTemplate looks up.
            this.DefaultStyleKey = typeof(VirtualFlipView);

            _workItems = new List<VirtualFlipItem>();
            _workIndex = new List<KeyValuePair<VirtualFlipItem, VirtualFlipViewItem>>();
            _containerIndex = new Dictionary<VirtualFlipItem, VirtualFlipViewItem>();
            _itemIndex = new Dictionary<VirtualFlipViewItem, VirtualFlipItem>();
            _items = new List<VirtualFlipItem>();

            // The panel is created in code and exposed through ItemsPanel. Containers are added to
            // and removed from its Children by UpdateDisplayItems and ReleaseContainer.
            this.ItemsPanel = new VirtualFlipPanel
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // ref. ItemsContainer.SetOwner(element);
            SetItemsOwner(this.ItemsPanel, this);

            // Both objects are created once and kept for the control's lifetime, since the fields
            // are readonly.
            _collectionViewProxy = new VirtualFlipCollectionViewProxy();
            _flipAccumulator = new VirtualFlipAccumulator();
            // Started in OnManipulationCompleted when a drag ends at a limit. Stopped when a new
            // drag is handled or detection is suspended, so the flags clear five seconds after the
            // last drag.
            _resetLimitDetectionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            _resetLimitDetectionTimer.Tick += _resetLimitDetectionTimer_Tick;
        }

        #endregion

        #region Constants

        /// <summary>
        /// Length of every animated scroll to an item, used by UpdateDisplayItems,
        /// OnManipulationDelta and EndFlipping.
        /// </summary>
        private const double AnimationDurationMillis = 400.0;

        #endregion

        #region Fields

        /// <summary>
        /// Set only when MeasureOverride receives a finite width and height. AvailableSize.Width
        /// divides offsets, so index-based scrolling and UpdateDisplayItems do nothing while this
        /// is false.
        /// </summary>
        private bool _isSizeAvailable;

        /// <summary>
        /// Becomes true at the end of OnApplyTemplate; before that the animation fields are null
        /// and every scroll method returns early.
        /// </summary>
        private bool _isTemplateAvailable;

        // VisualState "PositionUpdating"
        private DoubleAnimationUsingKeyFrames _positionUpdatingAnimationX;

        // VisualState "PositionDecided"
        private DoubleAnimationUsingKeyFrames _positionDecidedAnimationX;

        /// <summary>
        /// The first transition of the PositioningStates group. Each scroll rewrites its From, To
        /// and Duration so the move into "PositionDecided" animates from the old offset to the new
        /// one.
        /// </summary>
        private DoubleAnimation _positionDecidedTransitionAnimationX;

        // 表示位置
        private double _currentOffset;

        // 移動先
        private double _nextIndex;

        // 1: 左へ, -1: 右へ
        private int _moveDirection;

        // Manipulationが起動しているか
        private bool _inManipulation;
        /// <summary>
        /// Set on the first delta this control drives. It is cleared when an IManipulationOverride
        /// container takes over, when the current item starts changing, or in EndFlipping. While it
        /// is set, InTransition turning false leaves IsFlipping alone.
        /// </summary>
        private bool _isManipulationHandled;

        /// <summary>
        /// Fed with each X translation of a drag. BeginAccumulation starts at the current offset,
        /// Report turns the sum into an offset using the panel width, the viewport width and a 0.3
        /// factor, and EndAccumulation closes the drag.
        /// </summary>
        private readonly VirtualFlipAccumulator _flipAccumulator;

        // Binding または FlipView に対する Manipulation の監視
        private readonly VirtualFlipCollectionViewProxy _collectionViewProxy;

        /// <summary>
        /// One wrapper per element of the collection view, in the same order, so a CurrentPosition
        /// is also an index into this list.
        /// </summary>
        private readonly List<VirtualFlipItem> _items;

        /// <summary>
        /// Container of each item that currently has one; _itemIndex is its reverse. Every add and
        /// remove touches both maps, and item.IsLoaded is true exactly for the keys here.
        /// </summary>
        private readonly Dictionary<VirtualFlipItem, VirtualFlipViewItem> _containerIndex;

        /// <summary>
        /// Reverse lookup used by IndexFromContainer to map a container back to its item.
        /// </summary>
        private readonly Dictionary<VirtualFlipViewItem, VirtualFlipItem> _itemIndex;

        // ワークメモリ(毎回アロケーションしないように)
        private readonly List<VirtualFlipItem> _workItems;
        /// <summary>
        /// Containers to drop in one UpdateDisplayItems pass. They are collected first and removed
        /// afterwards so that _containerIndex is not changed while it is being enumerated.
        /// </summary>
        private readonly List<KeyValuePair<VirtualFlipItem, VirtualFlipViewItem>> _workIndex;

        /// <summary>
        /// Clears the limit flags once, five seconds after a drag has ended at a limit.
        /// </summary>
        private readonly DispatcherTimer _resetLimitDetectionTimer;

        #endregion

        #region Item Container's Parent

        /// <summary>
        /// Attached property that links the panel and each container back to the owning view;
        /// ResetContainer sets it to null when a container is dropped.
        /// </summary>
        public static readonly DependencyProperty ItemsOwnerProperty = DependencyProperty.RegisterAttached(
            "ItemsOwner", typeof(VirtualFlipView), typeof(VirtualFlipView), new PropertyMetadata(default(VirtualFlipView)));

        // ref.
        public static void SetItemsOwner(UIElement element, VirtualFlipView value)
        {
            element.SetValue(ItemsOwnerProperty, value);
        }

        public static VirtualFlipView GetItemsOwner(UIElement element)
        {
            return (VirtualFlipView)element.GetValue(ItemsOwnerProperty);
        }

        #endregion

        #region InTransition Property

        /// <summary>
        /// Public and settable from outside; this control only reacts when it becomes false.
        /// </summary>
        public static readonly DependencyProperty InTransitionProperty = DependencyProperty.Register(
            "InTransition", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false, OnInTransitionPropertyChanged));

        private static void OnInTransitionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VirtualFlipView)?.OnInTransitionChanged();
        }

        /// <summary>
        /// IsFlipping is set to true only by OnManipulationDelta. It is cleared here once the
        /// transition ends, but not while a drag is still being driven by this control.
        /// </summary>
        private void OnInTransitionChanged()
        {
            if (!this.InTransition)
            {
                if (!_isManipulationHandled)
                {
                    this.IsFlipping = false;
                }
            }
        }

        public bool InTransition
        {
            get { return (bool)this.GetValue(InTransitionProperty); }
            set { this.SetValue(InTransitionProperty, value); }
        }

        #endregion

        #region Animation Management Methods

        /// <summary>
        /// Derives the shown index from the offset. For example, width 400 and offset -820 give
        /// 2.05, which rounds to 2. The result is clamped to 0..Count-1; with no items Min gives -1
        /// and Max raises it to 0. It fails only when the template or the size is missing.
        /// </summary>
        private bool TryGetDisplayIndex(out int index)
        {
            if (!_isTemplateAvailable || !_isSizeAvailable)
            {
                index = -1;
                return false;
            }

            index = (int)Math.Round(Math.Max(0, Math.Min(_items.Count - 1, -_currentOffset / this.AvailableSize.Width)));
            return true;
        }

        // かなりのスピードで flip する場合は animation を省略する
        private void ScrollToItem(int position, TimeSpan duration)
        {
            // TryGetDisplayIndex already requires both the template and the size, so this overload
            // needs no separate guard.
            int displayIndex;
            if (!this.TryGetDisplayIndex(out displayIndex))
            {
                return;
            }

            // 2つ以上離れていたら animation を省略
            if (Math.Abs(position - displayIndex) > 1)
            {
                // For a jump of two or more items, for example from shown item 0 to item 3, the
                // move is made at once instead of animating across the items in between.
                ScrollToItem(position);
                return;
            }

            // Target offset: item n sits at -Width*n, so width 400 and position 3 give -1200.
            var to = -this.AvailableSize.Width * position;

            // PositionUpdating 最初のフレームで _currentOffset にアニメーションを開始
            _positionUpdatingAnimationX.KeyFrames[0].Value = _currentOffset;
            // Entering PositionUpdating without a transition pins X at the old offset, so the
            // following transition starts from where the content is now.
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            // アニメーションへの入力値確定
            _positionDecidedTransitionAnimationX.Duration = new Duration(duration);
            // From is the old offset, so the transition animates between the old and the new
            // position.
            _positionDecidedTransitionAnimationX.From = _currentOffset;
            _positionDecidedTransitionAnimationX.To = to;
            _positionDecidedAnimationX.KeyFrames[0].Value = to;
            // _currentOffset is set to the target before the animation plays, so
            // TryGetDisplayIndex and later drags already see the destination.
            _currentOffset = to;

            // PositionDecided アニメーションを開始
            VisualStateManager.GoToState(this, "PositionDecided", true);
        }

        /// <summary>
        /// Same two-state sequence as the animated overload, but with a zero transition duration
        /// and without visual-state transitions, so the content lands on the item at once.
        /// </summary>
        private void ScrollToItem(int position)
        {
            if (!_isTemplateAvailable || !_isSizeAvailable)
            {
                return;
            }

            var to = -this.AvailableSize.Width * position;

            // PositionUpdating 最初のフレームで _currentOffset にアニメーションを開始
            _positionUpdatingAnimationX.KeyFrames[0].Value = _currentOffset;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            // アニメーションへの入力値確定
            _positionDecidedTransitionAnimationX.Duration = new Duration(TimeSpan.Zero);
            _positionDecidedTransitionAnimationX.From = _currentOffset;
            _positionDecidedTransitionAnimationX.To = to;
            _positionDecidedAnimationX.KeyFrames[0].Value = to;
            _currentOffset = to;

            // PositionDecided アニメーションを開始
            VisualStateManager.GoToState(this, "PositionDecided", false); // No transition
        }

        /// <summary>
        /// Used while dragging to follow the finger to any pixel offset. Only the template is
        /// required, since nothing here divides by the width.
        /// </summary>
        private void ScrollToOffset(double to)
        {
            if (!_isTemplateAvailable)
            {
                return;
            }

            // PositionUpdating 最初のフレームで _currentOffset にアニメーションを開始
            _positionUpdatingAnimationX.KeyFrames[0].Value = _currentOffset;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            // アニメーションへの入力使用
            _positionDecidedTransitionAnimationX.Duration = new Duration(TimeSpan.Zero);
            _positionDecidedTransitionAnimationX.From = _currentOffset;
            _positionDecidedTransitionAnimationX.To = to;
            _positionDecidedAnimationX.KeyFrames[0].Value = to;
            _currentOffset = to;

            // PositionDecided アニメーションを開始
            VisualStateManager.GoToState(this, "PositionDecided", false); // No transition
        }

        #endregion

        #region Limit notification Properties

        /// <summary>
        /// Executed from OnManipulationDelta when a drag goes before the first item, only on the
        /// change of IsLowLimitReached from false to true.
        /// </summary>
        public static readonly DependencyProperty ReachLowLimitCommandProperty = DependencyProperty.Register(
            "ReachLowLimitCommand", typeof(ICommand), typeof(VirtualFlipView), new PropertyMetadata(default(ICommand)));

        public ICommand ReachLowLimitCommand
        {
            get { return (ICommand)this.GetValue(ReachLowLimitCommandProperty); }
            set { this.SetValue(ReachLowLimitCommandProperty, value); }
        }

        /// <summary>
        /// Executed from OnManipulationDelta when a drag goes past the last item, only on the
        /// change of IsHighLimitReached from false to true.
        /// </summary>
        public static readonly DependencyProperty ReachHighLimitCommandProperty = DependencyProperty.Register(
            "ReachHighLimitCommand", typeof(ICommand), typeof(VirtualFlipView), new PropertyMetadata(default(ICommand)));

        public ICommand ReachHighLimitCommand
        {
            get { return (ICommand)this.GetValue(ReachHighLimitCommandProperty); }
            set { this.SetValue(ReachHighLimitCommandProperty, value); }
        }

        /// <summary>
        /// Run whenever the limit flags are cleared: by the timer, when detection is suspended, and
        /// on every drag delta that stays within the item range.
        /// </summary>
        public static readonly DependencyProperty ResetLimitDetectionCommandProperty = DependencyProperty.Register(
            "ResetLimitDetectionCommand", typeof(ICommand), typeof(VirtualFlipView), new PropertyMetadata(default(ICommand)));

        public ICommand ResetLimitDetectionCommand
        {
            get { return (ICommand)this.GetValue(ResetLimitDetectionCommandProperty); }
            set { this.SetValue(ResetLimitDetectionCommandProperty, value); }
        }

        /// <summary>
        /// Privately set; true while a drag shows space before the first item and detection is not
        /// suspended.
        /// </summary>
        public static readonly DependencyProperty IsLowLimitReachedProperty = DependencyProperty.Register(
            "IsLowLimitReached", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false));

        public bool IsLowLimitReached
        {
            get { return (bool)this.GetValue(IsLowLimitReachedProperty); }
            private set { this.SetValue(IsLowLimitReachedProperty, value); }
        }

        public static readonly DependencyProperty IsHighLimitReachedProperty = DependencyProperty.Register(
            "IsHighLimitReached", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false));

        /// <summary>
        /// Privately set; true while a drag shows space past the last item and detection is not
        /// suspended.
        /// </summary>
        public bool IsHighLimitReached
        {
            get { return (bool)this.GetValue(IsHighLimitReachedProperty); }
            private set { this.SetValue(IsHighLimitReachedProperty, value); }
        }

        public static readonly DependencyProperty IsLimitDetectionSuspendedProperty = DependencyProperty.Register(
            "IsLimitDetectionSuspended", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false, OnIsLimitDetectionSuspendedPropertyChanged));

        private static void OnIsLimitDetectionSuspendedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VirtualFlipView)?.OnIsLimitDetectionSuspendedChanged();
        }

        /// <summary>
        /// Suspending stops the pending reset, clears both flags and runs the reset command.
        /// Resuming does nothing here, and the flags are recomputed on the next drag delta.
        /// </summary>
        private void OnIsLimitDetectionSuspendedChanged()
        {
            // Do not listen.
            if (this.IsLimitDetectionSuspended)
            {
                _resetLimitDetectionTimer.Stop();
                this.IsLowLimitReached = false;
                this.IsHighLimitReached = false;
                this.ResetLimitDetectionCommand?.Execute(null);
            }
        }

        public bool IsLimitDetectionSuspended
        {
            get { return (bool)this.GetValue(IsLimitDetectionSuspendedProperty); }
            set { this.SetValue(IsLimitDetectionSuspendedProperty, value); }
        }

        #endregion

        #region Item Operation Properties

        /// <summary>
        /// When true, OnManipulationStarted and OnManipulationDelta return early, so dragging
        /// cannot move the view; selection can still change through SelectedIndex.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false));

        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Executed by OnTapped with a VirtualFlipViewItemTapCommandParameter that carries this
        /// view and the shown index.
        /// </summary>
        public static readonly DependencyProperty ItemTapCommandProperty = DependencyProperty.Register(
            "ItemTapCommand", typeof(ICommand), typeof(VirtualFlipView), new PropertyMetadata(default(ICommand)));

        public ICommand ItemTapCommand
        {
            get { return (ICommand)this.GetValue(ItemTapCommandProperty); }
            set { this.SetValue(ItemTapCommandProperty, value); }
        }

        /// <summary>
        /// Defaults to true; when false, OnTapped ignores taps.
        /// </summary>
        public static readonly DependencyProperty IsItemTapCommandEnabledProperty = DependencyProperty.Register(
            "IsItemTapCommandEnabled", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(true));

        public bool IsItemTapCommandEnabled
        {
            get { return (bool)this.GetValue(IsItemTapCommandEnabledProperty); }
            set { this.SetValue(IsItemTapCommandEnabledProperty, value); }
        }

        #endregion

        #region Appearance Properties

        /// <summary>
        /// When true, CollectionView_CurrentChanged jumps to the new current item instead of
        /// animating.
        /// </summary>
        public static readonly DependencyProperty IsAnimationSuspendedProperty = DependencyProperty.Register(
            "IsAnimationSuspended", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false));

        public bool IsAnimationSuspended
        {
            get { return (bool)this.GetValue(IsAnimationSuspendedProperty); }
            set { this.SetValue(IsAnimationSuspendedProperty, value); }
        }

        /// <summary>
        /// Privately set to true on the first drag delta that this control drives.
        /// </summary>
        public static readonly DependencyProperty IsFlippingProperty = DependencyProperty.Register(
            "IsFlipping", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false));

        public bool IsFlipping
        {
            get { return (bool)this.GetValue(IsFlippingProperty); }
            private set { this.SetValue(IsFlippingProperty, value); }
        }

        /// <summary>
        /// Kept equal to the arranged size by ArrangeOverride.
        /// </summary>
        public static readonly DependencyProperty ClipBoundsProperty = DependencyProperty.Register(
            "ClipBounds", typeof(Rect), typeof(VirtualFlipView), new PropertyMetadata(default(Rect)));

        public Rect ClipBounds
        {
            get { return (Rect)this.GetValue(ClipBoundsProperty); }
            private set { this.SetValue(ClipBoundsProperty, value); }
        }

        /// <summary>
        /// Size of the window of items that keep containers. The default of 5 holds the current
        /// item plus two on each side, as worked out in TryGetLoadingIndexes.
        /// </summary>
        public static readonly DependencyProperty CacheCountProperty = DependencyProperty.Register(
            "CacheCount", typeof(int), typeof(VirtualFlipView), new PropertyMetadata(5));

        public int CacheCount
        {
            get { return (int)this.GetValue(CacheCountProperty); }
            set { this.SetValue(CacheCountProperty, value); }
        }

        /// <summary>
        /// Bound into every container by CreateContainer, so a later change reaches containers that
        /// already exist.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            "ItemTemplate", typeof(DataTemplate), typeof(VirtualFlipView), new PropertyMetadata(null));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)this.GetValue(ItemTemplateProperty); }
            set { this.SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register(
            "ItemTemplateSelector", typeof(DataTemplateSelector), typeof(VirtualFlipView), new PropertyMetadata(null));

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(ItemTemplateSelectorProperty); }
            set { this.SetValue(ItemTemplateSelectorProperty, value); }
        }

        public static readonly DependencyProperty IsSingleViewModeProperty = DependencyProperty.Register(
            "IsSingleViewMode", typeof(bool), typeof(VirtualFlipView), new PropertyMetadata(false));

        public bool IsSingleViewMode
        {
            get { return (bool)this.GetValue(IsSingleViewModeProperty); }
            set { this.SetValue(IsSingleViewModeProperty, value); }
        }

        #endregion

        #region Item handling methods

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VirtualFlipView)?.OnItemsSourceChanged(e);
        }

        /// <summary>
        /// Changes are handed to OnItemsSourceChanged on the instance.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(VirtualFlipView), new PropertyMetadata(default(object), OnItemsSourcePropertyChanged));

        public object ItemsSource
        {
            get { return this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public int ItemCount
        {
            get
            {
                return _items.Count;
            }
        }

        /// <summary>
        /// Reads and writes the collection view's CurrentPosition, and gives -1 when there is no
        /// view. The view may refuse a move, which is why EndFlipping reads the value again after
        /// setting it.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                var collectionView = _collectionViewProxy.CollectionView;
                if (collectionView == null)
                {
                    return -1;
                }
                return collectionView.CurrentPosition;
            }
            set
            {
                _collectionViewProxy.CollectionView?.MoveCurrentToPosition(value);
            }
        }

        /// <summary>
        /// Keeps _items index-aligned with the collection view and invalidates the panel's measure
        /// after every change.
        /// </summary>
        private void CollectionView_VectorChanged(Windows.Foundation.Collections.IObservableVector<object> sender, Windows.Foundation.Collections.IVectorChangedEventArgs e)
        {
            switch (e.CollectionChange)
            {
                case Windows.Foundation.Collections.CollectionChange.ItemInserted:
                    {
                        int index = (int)e.Index;
                        object value = sender[index];
                        // An index at or past the end of the list appends the item instead of
                        // inserting it.
                        if (_items.Count <= index)
                        {
                            _items.Add(new VirtualFlipItem(value));
                        }
                        else
                        {
                            _items.Insert(index, new VirtualFlipItem(value));
                        }
                        this.ItemsPanel.InvalidateMeasure();
                    }
                    break;

                case Windows.Foundation.Collections.CollectionChange.ItemRemoved:
                    {
                        int index = (int)e.Index;
                        // The wrapper is taken before it is removed so its container can still be
                        // found and released.
                        VirtualFlipItem item = _items[index];
                        _items.RemoveAt(index);
                        this.ReleaseContainer(item);
                        this.ItemsPanel.InvalidateMeasure();
                    }
                    break;

                case Windows.Foundation.Collections.CollectionChange.ItemChanged:
                    {
                        int index = (int)e.Index;
                        // The new value gets a new wrapper that starts unloaded. The old wrapper's
                        // container is released, so the next UpdateDisplayItems pass creates a
                        // fresh container.
                        VirtualFlipItem item = _items[index];
                        _items[index] = new VirtualFlipItem(sender[index]);
                        this.ReleaseContainer(item);
                        this.ItemsPanel.InvalidateMeasure();
                    }
                    break;

                case Windows.Foundation.Collections.CollectionChange.Reset:
                    {
                        // A reset rebuilds the whole list from the view.
                        this.ReloadItems(sender);
                        this.ItemsPanel.InvalidateMeasure();
                    }
                    break;
            }
        }

        /// <summary>
        /// Tears down the container of an item that has left the view, if it has one.
        /// </summary>
        private void ReleaseContainer(VirtualFlipItem item)
        {
            VirtualFlipViewItem viewItem;
            if (_containerIndex.TryGetValue(item, out viewItem))
            {
                _itemIndex.Remove(viewItem);
                _containerIndex.Remove(item);
                item.IsLoaded = false;
                this.ResetContainer(viewItem);
                this.ItemsPanel.Children.Remove(viewItem);
            }
        }

        #endregion

        #region UI manupulation helper methods

        /// <summary>
        /// Picks the window of item indexes that keep containers. With maxCount 5 and 10 items,
        /// current 1 gives 0..4 and current 9 gives 5..9. The recalculation shifts the window back
        /// near the end so it stays maxCount wide. It fails when there are no items, maxCount is
        /// zero or less, or there is no current position.
        /// </summary>
        private static bool TryGetLoadingIndexes(int maxCount, int itemCount, int currentIndex, out int firstIndex, out int lastIndex)
        {
            if (itemCount <= 0 || maxCount <= 0 || currentIndex < 0)
            {
                firstIndex = -1;
                lastIndex = -1;
                return false;
            }

            // Integer division puts the extra slot of an even count before the current item;
            // maxCount 4 gives two before and one after.
            var endLength = (maxCount - 1) / 2;
            var beginLength = Math.Max(0, maxCount - 1 - endLength);

            firstIndex = Math.Max(0, currentIndex - beginLength);
            lastIndex = Math.Min(itemCount - 1, firstIndex + maxCount - 1);

            // recalc firstIndex
            firstIndex = Math.Max(0, lastIndex - (maxCount - 1));

            return true;
        }

        private VirtualFlipViewItem CreateContainer(object item)
        {
            // Each call makes a new container; reuse happens only through the maps in
            // UpdateDisplayItems.
            var container = new VirtualFlipViewItem();

            // ref.
            SetItemsOwner(container, this);

            // Binding
            container.SetBinding(VirtualFlipViewItem.ContentTemplateProperty, new Binding { Source = this, Path = new PropertyPath("ItemTemplate") });
            // Bindings use this control as the source, so template, selector and single-view-mode
            // changes flow into live containers.
            container.SetBinding(VirtualFlipViewItem.ContentTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath("ItemTemplateSelector") });
            container.SetBinding(VirtualFlipViewItem.IsSingleViewModeProperty, new Binding { Source = this, Path = new PropertyPath("IsSingleViewMode") });

            // Prepare
            container.DataContext = item;
            // The data item serves both as DataContext and as Content, so templates can bind
            // either way.
            container.Content = item;

            return container;
        }

        /// <summary>
        /// Undoes what CreateContainer set up and collapses the container before it is taken out of
        /// the panel.
        /// </summary>
        private void ResetContainer(VirtualFlipViewItem container)
        {
            container.Visibility = Visibility.Collapsed;
            container.DataContext = null;
            container.SafeClearValue(VirtualFlipViewItem.ContentProperty);
            container.SafeClearValue(VirtualFlipViewItem.ContentTemplateProperty);
            container.SafeClearValue(VirtualFlipViewItem.ContentTemplateSelectorProperty);
            container.SafeClearValue(VirtualFlipViewItem.IsSingleViewModeProperty);

            // ref.
            SetItemsOwner(container, null);
        }

        /// <summary>
        /// Gives the pair of indexes i+1 steps from startIndex, with -1 for a side outside
        /// firstIndex..lastIndex, and fails once both sides are out. For the window 0..4 and start
        /// 1: i=0 gives 0 and 2, i=1 gives -1 and 3, i=2 gives -1 and 4, and i=3 fails.
        /// </summary>
        private static bool TryGetBesides(int firstIndex, int lastIndex, int startIndex, int i, out int lowIndex, out int highIndex)
        {
            // Note: i + 1 th besides
            var plus = i + 1;
            lowIndex = startIndex - plus;
            if (firstIndex > lowIndex)
            {
                lowIndex = -1;
            }
            highIndex = startIndex + plus;
            if (lastIndex < highIndex)
            {
                highIndex = -1;
            }
            return (lowIndex >= 0 || highIndex >= 0);
        }

        #endregion

        #region UI manipulation methods

        /// <summary>
        /// Brings position and containers in line with the current item. It scrolls to the item,
        /// marks the items in the window, creates or reuses their containers, sends preloading
        /// hints, then drops the containers of every item outside the window.
        /// </summary>
        private void UpdateDisplayItems(bool useTransition)
        {
            if (!_isSizeAvailable || !_isTemplateAvailable) { return; }

            var view = _collectionViewProxy.CollectionView;
            if (view == null) { return; }
            int currentIndex = view.CurrentPosition;
            if (currentIndex < 0) { return; }

            if (useTransition)
            {
                // Animates only when useTransition is set; ScrollToItem still jumps when the move
                // covers two or more items.
                this.ScrollToItem(currentIndex, TimeSpan.FromMilliseconds(AnimationDurationMillis));
            }
            else
            {
                this.ScrollToItem(currentIndex);
            }

            int beginIndex, endIndex;
            // The scroll has already happened, so a failure here only skips the container work.
            if (!TryGetLoadingIndexes(this.CacheCount, _items.Count, currentIndex, out beginIndex, out endIndex)) { return; }

            // [Work operation] getting work items.
            _workItems.Clear();
            _workIndex.Clear();
            try
            {
                // IsLoading marks the items to keep during this pass. IsStandby marks those that
                // get PrepareLoading: the current item and the one right after it.
                var displayItem = _items[currentIndex];
                displayItem.IsLoading = true;
                _workItems.Add(displayItem);
                displayItem.IsStandby = true;

                // loading and getting next & previous items.
                var index = 0;
                int lowIndex;
                int highIndex;
                // Walks outward from the current item, next side first, so _workItems is ordered
                // current, next, previous, next+1, previous-1, and so on.
                while (TryGetBesides(beginIndex, endIndex, currentIndex, index, out lowIndex, out highIndex))
                {
                    // loading and getting next item.
                    if (highIndex >= 0)
                    {
                        var nextItem = _items[highIndex];
                        nextItem.IsLoading = true;
                        _workItems.Add(nextItem);
                        // Only the directly following item is preloaded; items further ahead are
                        // not.
                        nextItem.IsStandby = (highIndex == currentIndex + 1);
                    }
                    // loading and getting previous item.
                    if (lowIndex >= 0)
                    {
                        var prevItem = _items[lowIndex];
                        prevItem.IsLoading = true;
                        _workItems.Add(prevItem);
                        prevItem.IsStandby = false;
                    }

                    index++;
                }

                // Ex and IsLoading property is false.
                foreach (var entry in _containerIndex.Where(entry => !entry.Key.IsLoading))
                {
                    // Any container whose item was not marked above lies outside the window. This
                    // has to run after the marking and before the loop below clears IsLoading.
                    _workIndex.Add(entry);
                }

                // Create or Reuse
                foreach (var item in _workItems)
                {
                    VirtualFlipViewItem viewItem;
                    // An item without a container gets a new one, added to the panel and to both
                    // maps.
                    if (!item.IsLoaded)
                    {
                        viewItem = this.CreateContainer(item.Value);
                        this.ItemsPanel.Children.Add(viewItem);
                        _containerIndex.Add(item, viewItem);
                        _itemIndex.Add(viewItem, item);
                        item.IsLoaded = true;
                    }
                    else
                    {
                        // IsLoaded without a map entry means the two views of state disagree, and
                        // the pass stops with UnexpectedException.
                        if (!_containerIndex.TryGetValue(item, out viewItem))
                        {
                            // Unexpected
                            throw new UnexpectedException();
                        }
                    }
                    // Only the shown item's container is selected; all others in the window are
                    // cleared.
                    viewItem.IsSelected = (item == displayItem);
                    // Cleared here so the marks do not carry into the next pass.
                    item.IsLoading = false;
                    if (item.IsStandby)
                    {
                        // Items that implement ISupportPreloading are told to prepare or to cancel
                        // preparing; other values get neither call.
                        item.IsStandby = false;
                        (item.Value as ISupportPreloading)?.PrepareLoading();
                    }
                    else
                    {
                        (item.Value as ISupportPreloading)?.CancelPrepareLoading();
                    }
                }

                // Remove
                foreach (var pair in _workIndex)
                {
                    // State
                    _containerIndex.Remove(pair.Key);
                    // Both maps and IsLoaded are cleared together, keeping the invariant kept by
                    // ReleaseContainer.
                    _itemIndex.Remove(pair.Value);
                    pair.Key.IsLoaded = false;

                    // Reset
                    this.ResetContainer(pair.Value);
                    this.ItemsPanel.Children.Remove(pair.Value);
                }
            }
            finally
            {
                // The work lists are cleared even when the pass throws, so they do not hold
                // references between passes.
                _workItems.Clear();
                _workIndex.Clear();
            }
        }

        #endregion

        #region Virtualization methods

        /// <summary>
        /// Returns -1 for a container this view does not track; otherwise finds the item's position
        /// by a linear search of _items.
        /// </summary>
        public int IndexFromContainer(VirtualFlipViewItem container)
        {
            VirtualFlipItem item;
            if (!_itemIndex.TryGetValue(container, out item))
            {
                return -1;
            }
            return _items.IndexOf(item);
        }

        /// <summary>
        /// Fails for an index out of range or for an item that has no container, for example one
        /// outside the cached window.
        /// </summary>
        public bool TryGetContainerFromIndex(int index, out VirtualFlipViewItem viewItem)
        {
            if (index < 0 || _items.Count <= index)
            {
                viewItem = null;
                return false;
            }
            var item = _items[index];
            return _containerIndex.TryGetValue(item, out viewItem);
        }

        #endregion

        #region Collection View

        /// <summary>
        /// Ends the handling of any drag under way, so later deltas of that gesture call Complete
        /// and EndFlipping returns at once.
        /// </summary>
        private void CollectionView_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            _inManipulation = false;
            _isManipulationHandled = false;
        }

        /// <summary>
        /// Every change of the current item, whether from a drag or from SelectedIndex, ends up
        /// here.
        /// </summary>
        private void CollectionView_CurrentChanged(object sender, object e)
        {
            this.UpdateDisplayItems(!this.IsAnimationSuspended);
        }

        #endregion

        #region FlipOption 設定

        /// <summary>
        /// Run by EndFlipping instead of changing the selection when a drag toward earlier items
        /// ends more than 100 pixels before the first item. For example, width 400 and _nextIndex
        /// -0.3 give -120. The selection is kept only if CanExecute allows the command.
        /// </summary>
        public static readonly DependencyProperty GoToPrevSourceCommandProperty = DependencyProperty.Register(
            "GoToPrevSourceCommand", typeof(ICommand), typeof(VirtualFlipView), new PropertyMetadata(default(ICommand)));

        public ICommand GoToPrevSourceCommand
        {
            get
            {
                return (ICommand)this.GetValue(GoToPrevSourceCommandProperty);
            }
            set
            {
                this.SetValue(GoToPrevSourceCommandProperty, value);
            }
        }

        /// <summary>
        /// Counterpart for the end: run when a drag toward later items ends more than 100 pixels
        /// past the last item, for example 5 items, width 400 and _nextIndex 4.3 give 120.
        /// </summary>
        public static readonly DependencyProperty GoToNextSourceCommandProperty = DependencyProperty.Register(
            "GoToNextSourceCommand", typeof(ICommand), typeof(VirtualFlipView), new PropertyMetadata(default(ICommand)));

        public ICommand GoToNextSourceCommand
        {
            get
            {
                return (ICommand)this.GetValue(GoToNextSourceCommandProperty);
            }
            set
            {
                this.SetValue(GoToNextSourceCommandProperty, value);
            }
        }

        #endregion

        #region Misc

        // ScrollExtension のための util members
        public VirtualFlipPanel ItemsPanel { get; }

        // ScrollExtension のための util members
        public Size AvailableSize { get; private set; }

        /// <summary>
        /// Stops itself on the first tick, so the flags are cleared and the reset command runs once
        /// per start.
        /// </summary>
        private void _resetLimitDetectionTimer_Tick(object sender, object e)
        {
            if (!_resetLimitDetectionTimer.IsEnabled) { return; }
            _resetLimitDetectionTimer.Stop();
            this.IsLowLimitReached = false;
            this.IsHighLimitReached = false;
            this.ResetLimitDetectionCommand?.Execute(null);
        }

        /// <summary>
        /// ClipBounds is written only when the arranged size differs, which avoids setting the
        /// property on every arrange.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var baseSize = base.ArrangeOverride(finalSize);

            if (Math.Abs(this.ClipBounds.Width - baseSize.Width) > 1.0E-10 ||
                Math.Abs(this.ClipBounds.Height - baseSize.Height) > 1.0E-10)
            {
                this.ClipBounds = new Rect(0, 0, baseSize.Width, baseSize.Height);
            }
            return baseSize;
        }

        /// <summary>
        /// An infinite or NaN size, as given by an unbounded parent, marks the size unavailable and
        /// leaves the layout alone.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Math2D.IsNaNOrInfinity(availableSize.Width) || Math2D.IsNaNOrInfinity(availableSize.Height))
            {
                _isSizeAvailable = false;
            }
            else
            {
                if (_isSizeAvailable && this.AvailableSize != availableSize)
                {
                    // A size change after a valid measure makes the panel measure again for the
                    // new width.
                    this.ItemsPanel.InvalidateMeasure();
                }
                this.AvailableSize = availableSize;
                _isSizeAvailable = true;
                // Re-places the current item at the new width without animation; at index 2, going
                // from width 400 to 500 moves the offset from -800 to -1000.
                this.UpdateDisplayItems(false);
            }

            return base.MeasureOverride(availableSize);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The template needs a "Root" element with a "PositioningStates" group, its
        /// "PositionUpdating" and "PositionDecided" states, and one or more transitions. The first
        /// storyboard child of each must be the X animation; otherwise the dictionary lookups or
        /// casts throw.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var root = this.GetTemplateChild("Root") as FrameworkElement;
            var positioningStates = VisualStateManager.GetVisualStateGroups(root).ToDictionary(entry => entry.Name)["PositioningStates"];
            var index = positioningStates.States.ToDictionary(entry => entry.Name);

            var positionUpdating = index["PositionUpdating"];
            _positionUpdatingAnimationX = (DoubleAnimationUsingKeyFrames)positionUpdating.Storyboard.Children[0];

            var positionDecided = index["PositionDecided"];
            _positionDecidedAnimationX = (DoubleAnimationUsingKeyFrames)positionDecided.Storyboard.Children[0];

            var transition = positioningStates.Transitions[0];
            _positionDecidedTransitionAnimationX = (DoubleAnimation)transition.Storyboard.Children[0];

            // Set last, so a template that throws above leaves the scroll methods disabled.
            _isTemplateAvailable = true;
        }

        /// <summary>
        /// Arms a new drag. Real handling and IsFlipping start only with the first delta, since an
        /// override container may still take the gesture.
        /// </summary>
        protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs e)
        {
            // ref.
            base.OnManipulationStarted(e);

            if (this.IsReadOnly) { return; }

            _inManipulation = true;
            _moveDirection = 0;
        }

        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            // ref.
            base.OnManipulationDelta(e);

            if (e.Handled) { return; }
            if (this.IsReadOnly) { return; }
            // A gesture whose handling was ended, by a change of current item or because it
            // started while read-only, is completed here.
            if (!_inManipulation)
            {
                e.Complete();
                return;
            }

            var collectionView = _collectionViewProxy.CollectionView;
            if (collectionView == null) { return; }

            // When the container reports the gesture as handled elsewhere, this control lets go;
            // if it had already moved the content, it closes the accumulation and animates back to
            // the current item.
            var manipulationOverride = e.Container as IManipulationOverride;
            if (manipulationOverride != null && manipulationOverride.IsManipulationHandled)
            {
                if (_isManipulationHandled)
                {
                    _isManipulationHandled = false;

                    // update
                    _flipAccumulator.EndAccumulation(this.ItemsPanel.ActualWidth, this.AvailableSize.Width);
                    this.ScrollToItem(collectionView.CurrentPosition, TimeSpan.FromMilliseconds(AnimationDurationMillis));
                }
                return;
            }

            // First delta this control drives: accumulation starts from the current offset,
            // IsFlipping goes true and a pending limit reset is cancelled.
            if (!_isManipulationHandled)
            {
                _isManipulationHandled = true;
                _flipAccumulator.BeginAccumulation(_currentOffset);
                this.IsFlipping = true;
                _resetLimitDetectionTimer.Stop();
            }

            _flipAccumulator.Accumulate(e.Delta.Translation.X);
            // The offset for this drag, computed by the accumulator from all translations so far.
            var offset = _flipAccumulator.Report(this.ItemsPanel.ActualWidth, this.AvailableSize.Width, 0.3);

            // For inertia, a clear X velocity picks the neighbouring item; otherwise the
            // fractional index of the offset is kept. The gesture is then completed so inertia
            // does not scroll further, and EndFlipping settles on _nextIndex.
            if (e.IsInertial)
            {
                if (e.Velocities.Linear.X > 1.0)
                {
                    // →
                    _moveDirection = 1;
                    // Positive X velocity moves the content right, toward the previous item; at
                    // the first item this gives -1, which EndFlipping treats as before the first
                    // item.
                    _nextIndex = this.SelectedIndex - 1;
                }
                else if (e.Velocities.Linear.X < -1.0)
                {
                    // ←
                    _moveDirection = -1;
                    _nextIndex = this.SelectedIndex + 1;
                }
                else
                {
                    // A zero difference keeps the previous direction instead of setting it to
                    // zero.
                    var direction = Math.Sign(offset - _currentOffset);
                    if (direction != 0)
                    {
                        _moveDirection = direction;
                    }
                    _nextIndex = -offset / this.AvailableSize.Width;
                }
                // animation
                this.ScrollToOffset(offset);
                // disable inertia frip
                e.Complete();
                return;
            }

            // Move - determine direction
            var flipDirection = Math.Sign(offset - _currentOffset);
            // The sign of the change in offset is the direction: positive when the content moves
            // right, toward earlier items.
            if (flipDirection != 0)
            {
                _moveDirection = flipDirection;
            }

            // Applied at once, without a transition, so the content follows the finger.
            this.ScrollToOffset(offset);

            // Fractional index under the viewport, for example offset -600 at width 400 gives 1.5.
            var nextIndex = -offset / this.AvailableSize.Width;
            // Before the first item. The flag is set only when detection is not suspended, and the
            // command runs only when the flag turns from false to true.
            if (nextIndex < 0)
            {
                var beforeValue = this.IsLowLimitReached;
                this.IsLowLimitReached = !this.IsLimitDetectionSuspended;
                this.IsHighLimitReached = false;

                if (!beforeValue && this.IsLowLimitReached)
                {
                    this.ReachLowLimitCommand?.Execute(null);
                }
            }
            else if (nextIndex > _items.Count - 1)
            {
                // Past the last item, handled in the same way as the low side.
                var beforeValue = this.IsHighLimitReached;
                this.IsLowLimitReached = false;
                this.IsHighLimitReached = !this.IsLimitDetectionSuspended;

                if (!beforeValue && this.IsHighLimitReached)
                {
                    this.ReachHighLimitCommand?.Execute(null);
                }
            }
            else
            {
                // Within range: both flags are cleared and the reset command runs on every such
                // delta.
                this.IsLowLimitReached = false;
                this.IsHighLimitReached = false;
                this.ResetLimitDetectionCommand?.Execute(null);
            }

            // EndFlipping reads this value when the gesture completes.
            _nextIndex = nextIndex;
        }

        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            base.OnManipulationCompleted(e);

            if (e.Handled) { return; }

            // EndFlipping is reached from here only; it settles the selection using the last
            // _nextIndex and _moveDirection.
            this.EndFlipping();

            if (this.IsLowLimitReached || this.IsHighLimitReached)
            {
                // A flag still set means the drag ended at a limit; the timer clears it later
                // unless a new drag stops the timer first.
                _resetLimitDetectionTimer.Start();
            }
        }

        /// <summary>
        /// Returns early unless a drag was armed and actually driven by this control, clearing each
        /// flag as it goes, so a second call does nothing.
        /// </summary>
        private void EndFlipping()
        {
            if (!_inManipulation) { return; }
            _inManipulation = false;
            if (!_isManipulationHandled) { return; }
            _isManipulationHandled = false;

            var collectionView = _collectionViewProxy.CollectionView;
            if (collectionView == null) { return; }

            // The accumulation is closed before choosing the target, matching the closing done
            // when an override container takes over.
            _flipAccumulator.EndAccumulation(this.ItemsPanel.ActualWidth, this.AvailableSize.Width);
            int nextPosition;
            if (_nextIndex < 0.0)
            {
                // A source command is considered only when the drag was moving toward the side it
                // went past, and by more than 100 pixels. Otherwise, or when the command is
                // missing or refuses, the code falls through to the clamp.
                if (_moveDirection > 0)
                {
                    if (_nextIndex * this.AvailableSize.Width < -100.0)
                    {
                        var command = this.GoToPrevSourceCommand;
                        if (command != null && command.CanExecute(null))
                        {
                            command.Execute(null);
                            return;
                        }
                    }
                }
            }
            else if (_nextIndex > _items.Count - 1)
            {
                if (_moveDirection < 0)
                {
                    if ((_nextIndex - _items.Count + 1) * this.AvailableSize.Width > 100.0)
                    {
                        var command = this.GoToNextSourceCommand;
                        if (command != null && command.CanExecute(null))
                        {
                            command.Execute(null);
                            return;
                        }
                    }
                }
            }
            // Rounds and clamps the fractional index: 1.6 gives 2, -0.3 gives 0, and with 5 items
            // 4.4 gives 4.
            nextPosition = Math.Max(0, Math.Min(_items.Count - 1, (int)Math.Round(_nextIndex)));

            // The current position does not change, so CurrentChanged will not fire; the content
            // is animated back onto the current item here.
            if (this.SelectedIndex == nextPosition)
            {
                // Invoke animation...
                this.ScrollToItem(collectionView.CurrentPosition, TimeSpan.FromMilliseconds(AnimationDurationMillis));
                return;
            }

            // Invoke flip and animation...
            this.SelectedIndex = nextPosition;

            // The view refused the move, so the content animates back to the position it kept.
            // When the move succeeds, CurrentChanged runs UpdateDisplayItems, which animates
            // instead.
            if (this.SelectedIndex != nextPosition)
            {
                // Invoke animation...
                this.ScrollToItem(collectionView.CurrentPosition, TimeSpan.FromMilliseconds(AnimationDurationMillis));
            }
        }

        /// <summary>
        /// Executes ItemTapCommand only for taps that land on the rendered content of the shown
        /// item, and marks the tap handled only when the command ran.
        /// </summary>
        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            // ref.
            base.OnTapped(e);

            if (e.Handled) { return; }
            if (!this.IsItemTapCommandEnabled) { return; }

            var command = this.ItemTapCommand;
            if (command == null) { return; }

            // 表示中の項目の範囲内でTapされた場合のみ実行する。
            int displayIndex;
            // The tapped item is the one derived from the offset, which already points at the
            // destination during a scroll animation.
            if (!this.TryGetDisplayIndex(out displayIndex)) { return; }

            VirtualFlipViewItem container;
            if (!this.TryGetContainerFromIndex(displayIndex, out container)) { return; }
            // A container whose template has not produced its root yet cannot be hit-tested, so
            // the tap is ignored.
            if (container.ContentTemplateRoot == null) { return; } // not ready.

            // The tap point is taken in window coordinates, GetPosition(null), and hit-tested
            // against the shown item's template root; taps on padding or empty space find nothing.
            if (!VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), container.ContentTemplateRoot).Any())
            {
                // 範囲外
                return;
            }

            var parameter = new VirtualFlipViewItemTapCommandParameter(this, displayIndex);
            if (!command.CanExecute(parameter)) { return; }
            command.Execute(parameter);
            // Marked handled only after the command ran, so refused or missed taps keep routing.
            e.Handled = true;
        }

        #endregion
    }
}
