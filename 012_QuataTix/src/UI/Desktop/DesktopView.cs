/*
 * Hosts the card desktop: an ItemsControl whose containers are CardFrameView instances laid out on
 * a pannable, zoomable surface described by a ScaleTranslation from desktop coordinates to screen
 * pixels. Container preparation and clearing feed an auto-layout service, a z-order and a list of
 * newly added cards, and UpdateDesktop then recomputes content bounds, refits the view, refreshes
 * connection ports and marks card sizes dirty once every item has a container. Wheel and
 * manipulation events drive the zoom and pan through a DesktopScaleTranslationAccumulator. Pointer
 * press, move and release drive card, group-grip and connector drags through a
 * CardFrameDraggingManager keyed by pointer. When a drag ends, the CardDrop handler is awaited and
 * the cards are then sent to an entrance spot, rolled back or left where they were dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;

namespace QuataTix.UI.Desktop
{
    public sealed class DesktopView : ItemsControl, IDesktopView
    {
        #region Class

        /// <summary>
        /// Pairs the handler's drop result with the entrance key it chose, so the drop-notify
        /// methods can return both from one await.
        /// </summary>
        private class CardDropResultContainer
        {
            public CardDropResultContainer(CardDropHandleResult dropResult, string entranceKey)
            {
                DropResult = dropResult;
                EntranceKey = entranceKey;
            }

            public CardDropHandleResult DropResult { get; }
            public string EntranceKey { get; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// True while at least one card or group is being dragged; it is recomputed from the
        /// dragging manager when a pointer is released or a container is cleared.
        /// </summary>
        public static readonly DependencyProperty IsCardDraggingProperty =
            DependencyProperty.Register(
                nameof(IsCardDragging),
                typeof(bool),
                typeof(DesktopView),
                new PropertyMetadata(false));

        public static readonly DependencyProperty EditCardFrameCommandProperty =
            DependencyProperty.Register(
                nameof(EditCardFrameCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(DesktopView),
                new PropertyMetadata(null));

        /// <summary>
        /// Pending, Previous and Current hold the desktop transform in three slots, all written
        /// together by SetDesktopScaleTranslation so visual states can animate from the old value
        /// to the new one.
        /// </summary>
        public static readonly DependencyProperty PendingDesktopScaleTranslationProperty =
            DependencyProperty.Register(
                nameof(PendingDesktopScaleTranslation),
                typeof(ScaleTranslation),
                typeof(DesktopView),
                new PropertyMetadata(ScaleTranslation.Identity));

        public static readonly DependencyProperty PreviousDesktopScaleTranslationProperty =
            DependencyProperty.Register(
                nameof(PreviousDesktopScaleTranslation),
                typeof(ScaleTranslation),
                typeof(DesktopView),
                new PropertyMetadata(ScaleTranslation.Identity));

        public static readonly DependencyProperty CurrentDesktopScaleTranslationProperty =
            DependencyProperty.Register(
                nameof(CurrentDesktopScaleTranslation),
                typeof(ScaleTranslation),
                typeof(DesktopView),
                new PropertyMetadata(ScaleTranslation.Identity));

        public static readonly DependencyProperty DesktopDurationProperty =
            DependencyProperty.Register(
                nameof(DesktopDuration),
                typeof(Duration),
                typeof(DesktopView),
                new PropertyMetadata(default(Duration)));

        public static readonly DependencyProperty ScreenBoundsProperty =
            DependencyProperty.Register(
                nameof(ScreenBounds),
                typeof(Rect),
                typeof(DesktopView),
                new PropertyMetadata(Rect.Empty));

        /// <summary>
        /// Recomputes the connection ports of cards after connecting, disconnecting, moving or
        /// regrouping them.
        /// </summary>
        private readonly CardConnectionPortUpdater _cardConnectionPortUpdater;
        /// <summary>
        /// Coalesces requests to recompute on-screen card sizes; UpdateCardScale is its callback
        /// and clears the flag before it does any work.
        /// </summary>
        private readonly DirtyHandler _cardScaleHandler;

        /// <summary>
        /// Drag thresholds in screen pixels, cached from the display calibration; MoveThreshold and
        /// PixelThreshold convert them to desktop units at the current zoom.
        /// </summary>
        private double _baseMoveThreshold;
        private double _basePixelThreshold;
        /// <summary>
        /// True only when ActualWidth and ActualHeight are both finite and nonzero; most layout
        /// methods return early without it, because Viewport is Empty until then.
        /// </summary>
        private bool _isSizeAvailable;

        /// <summary>
        /// Zoom level at or above which a finished pinch over a card opens that card for editing;
        /// it is set from the touch slop for the current size.
        /// </summary>
        private double _editThresholdScale;
        private readonly DesktopScaleTranslationAccumulator _desktopAccumulator;
        /// <summary>
        /// Number of containers prepared and not yet cleared; UpdateDesktop waits until it equals
        /// Items.Count, so layout runs once per batch and not on every container.
        /// </summary>
        private int _itemContainerCount;

        /// <summary>
        /// Watches ItemsSource so that a new source resets the layout rows, the first-fit flag and
        /// the desktop transform.
        /// </summary>
        private readonly DependencyPropertyReference _itemsSourceReference;
        /// <summary>
        /// Cards prepared since the last UpdateDesktopBounds that may need the view to zoom out to
        /// show them; the list is cleared after each bounds pass.
        /// </summary>
        private readonly List<CardFrameView> _newItems;
        private readonly CardFrameLayoutService _layoutService;
        /// <summary>
        /// Private latch that lets the fit-all-content step run only once per ItemsSource, after
        /// the public IsItemsInitialized turns true.
        /// </summary>
        private bool _isItemsInitialized;

        /// <summary>
        /// While true, UpdateDesktop does nothing; the change callback runs UpdateDesktop again so
        /// the skipped work happens once loading ends.
        /// </summary>
        public static readonly DependencyProperty IsItemsLoadingProperty =
            DependencyProperty.Register(
                nameof(IsItemsLoading),
                typeof(bool),
                typeof(DesktopView),
                new PropertyMetadata(false, OnIsItemsLoadingPropertyChanged));

        public static readonly DependencyProperty IsItemsInitializedProperty =
            DependencyProperty.Register(
                nameof(IsItemsInitialized),
                typeof(bool),
                typeof(DesktopView),
                new PropertyMetadata(false));
        /// <summary>
        /// Tracks which pointer drags which card, group grip or connector, which pointers refer to
        /// a view or to the desktop, and whether zooming is enabled.
        /// </summary>
        private readonly CardFrameDraggingManager _draggingManager;
        private readonly HashSet<uint> _pressedPointers;

        /// <summary>
        /// True from the first non-inertial manipulation delta until the accumulation is ended by a
        /// wheel event, a non-zoom delta or the completion event.
        /// </summary>
        private bool _isDesktopManipulating;
        /// <summary>
        /// Set during inertia when the accumulator reports the horizontal or vertical limit; while
        /// set, that axis is pulled back instead of following the inertial delta.
        /// </summary>
        private bool _reachLimitH;
        private bool _reachLimitV;

        /// <summary>
        /// Named spots that give where new cards enter from and where dropped cards are sent to,
        /// looked up by entrance key.
        /// </summary>
        public static readonly DependencyProperty EntranceSpotsProperty =
            DependencyProperty.Register(
                nameof(EntranceSpots),
                typeof(EntranceSpotCollection),
                typeof(DesktopView),
                new PropertyMetadata(null));

        #endregion

        #region Properties

        /// <summary>
        /// ItemsPanelRoot exists only after the template is applied, so pointer and manipulation
        /// handling checks for it first.
        /// </summary>
        private bool IsDesktopPanelAvailable => ItemsPanelRoot != null;

        /// <summary>
        /// Converts the move threshold from screen pixels to desktop units by dividing by ScaleY;
        /// for example a base of 12 pixels at ScaleY 2 gives 6. A NaN, infinite or zero scale gives
        /// 0, which turns the threshold off instead of dividing by zero.
        /// </summary>
        private double MoveThreshold
        {
            get
            {
                double scale = CurrentDesktopScaleTranslation.ScaleY;
                if(Math2D.IsNaNOrInfinityOrZero(scale)) return 0;
                return _baseMoveThreshold / scale;
            }
        }

        /// <summary>
        /// Same conversion as MoveThreshold, applied to the one-physical-pixel base; for example a
        /// base of 0.5 at ScaleY 0.25 gives 2 desktop units.
        /// </summary>
        private double PixelThreshold {
            get
            {
                double scale = CurrentDesktopScaleTranslation.ScaleY;
                if(Math2D.IsNaNOrInfinityOrZero(scale)) return 0;
                return _basePixelThreshold / scale;
            }
        }

        public Panel DesktopPanel => ItemsPanelRoot;

        /// <summary>
        /// Kept as a dependency property so bindings can react while a drag is in progress; it is
        /// set only from inside the control.
        /// </summary>
        public bool IsCardDragging
        {
            get { return (bool)GetValue(IsCardDraggingProperty); }
            private set { SetValue(IsCardDraggingProperty, value); }
        }

        /// <summary>
        /// Raised on each pointer move of a card or group drag with the area in window coordinates
        /// that the drag covers.
        /// </summary>
        public event CardDraggingEventHander CardDragging;

        /// <summary>
        /// Awaited when a moved card or group is released; the handler's Result and EntranceSpot
        /// choose whether the cards are sent to an entrance spot, rolled back or left in place.
        /// </summary>
        public event CardDropEventHandler CardDrop;

        /// <summary>
        /// Invoked on a tap of a card and when a pinch ends over a card zoomed past the edit
        /// threshold.
        /// </summary>
        public IAsyncCommand<EditCardFrameCommandArgs> EditCardFrameCommand
        {
            get { return (IAsyncCommand<EditCardFrameCommandArgs>)GetValue(EditCardFrameCommandProperty); }
            set { SetValue(EditCardFrameCommandProperty, value); }
        }

        /// <summary>
        /// 次に遷移する DesktopScaleTranslation。
        /// </summary>
        public ScaleTranslation PendingDesktopScaleTranslation
        {
            get { return (ScaleTranslation)GetValue(PendingDesktopScaleTranslationProperty); }
            private set { SetValue(PendingDesktopScaleTranslationProperty, value); }
        }

        /// <summary>
        /// トランジション前の DesktopScaleTranslation。
        /// </summary>
        public ScaleTranslation PreviousDesktopScaleTranslation
        {
            get { return (ScaleTranslation)GetValue(PreviousDesktopScaleTranslationProperty); }
            private set { SetValue(PreviousDesktopScaleTranslationProperty, value); }
        }

        /// <summary>
        /// 現在表示しているの DesktopScaleTranslation。
        /// </summary>
        public ScaleTranslation CurrentDesktopScaleTranslation
        {
            get { return (ScaleTranslation)GetValue(CurrentDesktopScaleTranslationProperty); }
            private set { SetValue(CurrentDesktopScaleTranslationProperty, value); }
        }

        /// <summary>
        /// Length of the transition into the DesktopDecided visual state; 500 ms for committed
        /// zooms, 16 ms for live manipulation frames and zero for immediate jumps.
        /// </summary>
        public Duration DesktopDuration
        {
            get { return (Duration)GetValue(DesktopDurationProperty); }
            private set { SetValue(DesktopDurationProperty, value); }
        }

        /// <summary>
        /// Only writer of the desktop transform. Pending and Previous both take the old Current
        /// before Current is overwritten; if these lines ran after the assignment of next, both
        /// would equal the new value. The DesktopUpdating state is entered without transitions
        /// before the values change, and DesktopDecided is entered with useTransitions afterwards,
        /// so a transition runs only for the overloads that pass a duration.
        /// </summary>
        private void SetDesktopScaleTranslation(ScaleTranslation next, bool useTransitions, TimeSpan duration)
        {
            PendingDesktopScaleTranslation = CurrentDesktopScaleTranslation;
            VisualStateManager.GoToState(this, "DesktopUpdating", false); // 現在値を固定
            DesktopDuration = new Duration(duration);
            // Previous still holds the pre-change value here because Current is written on the
            // next line.
            PreviousDesktopScaleTranslation = CurrentDesktopScaleTranslation;
            CurrentDesktopScaleTranslation = next;
            VisualStateManager.GoToState(this, "DesktopDecided", useTransitions);
            // Card view sizes depend on the transform, so they are recomputed after every change.
            _cardScaleHandler.SetDirty();
        }

        /// <summary>
        /// Immediate jump with no transition and zero duration.
        /// </summary>
        private void SetDesktopScaleTranslation(ScaleTranslation next)
        {
            SetDesktopScaleTranslation(next, false, TimeSpan.Zero);
        }

        /// <summary>
        /// Animated change over the given duration.
        /// </summary>
        private void SetDesktopScaleTranslation(ScaleTranslation next, TimeSpan duration)
        {
            SetDesktopScaleTranslation(next, true, duration);
        }

        /// <summary>
        /// Control rectangle in screen pixels at origin (0, 0), set by UpdateScreenBounds;
        /// UpdateScreenBounds reads the previous value to detect a resize.
        /// </summary>
        public Rect ScreenBounds
        {
            get { return (Rect)GetValue(ScreenBoundsProperty); }
            private set { SetValue(ScreenBoundsProperty, value); }
        }

        /// <summary>
        /// Union of all non-empty card frames and group grips in desktop coordinates, recomputed on
        /// each UpdateDesktopBounds; an Empty value disables manipulation.
        /// </summary>
        public Rect ContentBounds { get; private set; }

        /// <summary>
        /// Area of the desktop currently on screen, in desktop coordinates, found by mapping the
        /// control rectangle through the inverse transform. For example at scale 2 and translation
        /// (-100, 0), a 800 by 600 control shows the desktop rectangle (50, 0, 400, 300).
        /// </summary>
        public Rect Viewport
        {
            get
            {
                if(!_isSizeAvailable) return Rect.Empty;
                ScaleTranslation st = CurrentDesktopScaleTranslation;
                st = st.Inverse();
                return st.TransformRect(new Rect(0, 0, ActualWidth, ActualHeight));
            }
        }

        /// <summary>
        /// Union of the new cards' frames, each widened by (24, 24) and joined with its group grip
        /// when it has one; Empty when there are no new cards or all are in the Empty node state.
        /// </summary>
        private Rect GetNewItemBounds()
        {
            if(_newItems.Count <= 0) return Rect.Empty;
            Rect bounds = Rect.Empty;
            foreach(CardFrameView newItem in _newItems)
            {
                // Cards in the Empty node state have no frame to show, so they add nothing to the
                // bounds.
                if(newItem.NodeState == NodeState.Empty) continue;
                Rect rect = newItem.FrameBounds;
                // カードの間にあるパディングは LayoutRoot に含まれない。
                rect = Math2D.Inflate(rect, new Point(24, 24));
                if(newItem.HasGroupGrip) rect.Union(newItem.GripBounds);
                bounds.Union(rect);
            }
            return bounds;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Square of 15 by 15 centred on the pointer, so hit tests tolerate a few pixels of error;
        /// a pointer at (100, 50) gives (92.5, 42.5, 15, 15).
        /// </summary>
        private static Rect GetPointerHitArea(Point pointerPosition)
        {
            return new Rect(pointerPosition.X - 7.5, pointerPosition.Y - 7.5, 15, 15);
        }

        /// <summary>
        /// Recomputes the cached thresholds when the display DPI changes, since both depend on the
        /// display calibration.
        /// </summary>
        private void DesktopView_DpiChanged(DisplayInformation sender, object args)
        {
            CacheDisplayCalibration();
        }

        private void CacheDisplayCalibration()
        {
            // Move threshold is 3 millimetres on the current display, in pixels; the pixel
            // threshold is one physical pixel in view pixels, for example 1 / 1.5 at a resolution
            // scale of 1.5.
            this._baseMoveThreshold = DisplayCallibration.MillimetersToPixels(3);
            this._basePixelThreshold = 1.0 / DisplayCallibration.ResolutionScale;
        }

        /// <summary>
        /// Screen bounds are updated before UpdateDesktop so that any scale clamp or recentring is
        /// already applied when the viewport and content bounds are used.
        /// </summary>
        private void DesktopView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _isSizeAvailable = !(Math2D.IsNaNOrInfinityOrZero(ActualWidth) || Math2D.IsNaNOrInfinityOrZero(ActualHeight));
            UpdateScreenBounds();
            UpdateDesktop();
        }

        /// <summary>
        /// Static callback; returning false from UpdateDesktop's guard while loading means the
        /// update is made up here once IsItemsLoading changes.
        /// </summary>
        private static void OnIsItemsLoadingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var desktop = d as DesktopView;
            desktop?.UpdateDesktop();
        }

        public bool IsItemsLoading
        {
            get { return (bool)GetValue(IsItemsLoadingProperty); }
            set { SetValue(IsItemsLoadingProperty, value); }
        }
        public bool IsItemsInitialized
        {
            get { return (bool)GetValue(IsItemsInitializedProperty); }
            set { SetValue(IsItemsInitializedProperty, value); }
        }

        public EntranceSpotCollection EntranceSpots
        {
            get { return (EntranceSpotCollection)GetValue(EntranceSpotsProperty); }
            set { SetValue(EntranceSpotsProperty, value); }
        }

        /// <summary>
        /// Returns null when the item has no realized container or the container is not a
        /// CardFrameView.
        /// </summary>
        public CardFrameView CardFrameViewFromItem(ICardViewModel item)
        {
            return ContainerFromItem(item) as CardFrameView;
        }

        public CardFrameView CardFrameViewFromIndex(int index)
        {
            return ContainerFromIndex(index) as CardFrameView;
        }

        /// <summary>
        /// Yields the realized card views in item order, skipping indexes whose container is
        /// missing or of another type; yields nothing when Items is null.
        /// </summary>
        private IEnumerable<CardFrameView> EnumerateFrameViews()
        {
            if(Items == null) yield break;
            for(int i = 0; i < Items.Count; ++i)
            {
                CardFrameView view = CardFrameViewFromIndex(i);
                if(view == null) continue;
                yield return view;
            }
        }

        /// <summary>
        /// Pointer and manipulation input is processed only with a panel, a usable size and at
        /// least one card frame on the desktop.
        /// </summary>
        private bool CanManipulating => IsDesktopPanelAvailable && _isSizeAvailable && (!ContentBounds.IsEmpty);

        /// <summary>
        /// Each new container is linked back to this control through Owner, which
        /// ClearContainerForItemOverride resets to null.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CardFrameView { Owner = this };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Check item is CardFrameView type.
            return item is CardFrameView;
        }

        /// <summary>
        /// Returns the centre, in DesktopPanel coordinates, of the element named by the entrance
        /// spot with the given key. It falls back to the centre of Viewport when the key has no
        /// spot, the name finds no UIElement, or the element's render size is NaN or infinite.
        /// </summary>
        private Point GetEntrancePosition(string entranceKey)
        {
            EntranceSpot entry = EntranceSpots.FirstOrDefault(entry_ => string.Equals(entry_.EntranceKey, entranceKey));
            if(entry == null) return Math2D.Center(Viewport);
            var target = FindName(entry.TargetName) as UIElement;
            if(target == null) return Math2D.Center(Viewport);
            if(Math2D.IsNaNOrInfinity(target.RenderSize.Width) || (Math2D.IsNaNOrInfinity(target.RenderSize.Height)))
            {
                return Math2D.Center(Viewport);
            }
            // Maps the element's centre in its own coordinates into the panel, so the point is in
            // the same desktop space as card positions.
            return target
                .TransformToVisual(DesktopPanel)
                .TransformPoint(
                    new Point(
                        target.RenderSize.Width / 2,
                        target.RenderSize.Height / 2));
        }

        /// <summary>
        /// Chooses the entrance point and first position of a newly shown card and records it in
        /// one of two auto-layout rows: "Received" when received is true, otherwise "Traditional".
        /// Cards fill a row beside the last placed frame and start a new row below when the row is
        /// full or a folded group top is involved; the first card of an empty layout is placed to
        /// the right of the entrance point.
        /// </summary>
        private void SetTradisionalLayoutTo(CardFrameView frameView, bool received)
        {
            // A folded card whose previous card is in the same group sits inside its group, so it
            // gets no entrance animation and no layout slot.
            if(frameView.ViewModel.IsFolded &&
               frameView.ViewModel.Prev != null &&
               (!frameView.ViewModel.Prev.AsDifferentGroup))
            {
                frameView.ViewModel.EntranceTransition = CardEntranceTransition.None;
                return;
            }

            // Without a size the viewport and entrance point cannot be computed, so the card
            // appears with no entrance transition.
            if(!_isSizeAvailable)
            {
                frameView.ViewModel.EntranceTransition = CardEntranceTransition.None;
                return;
            }

            string entranceKey = frameView.ViewModel.EntranceSpot;
            string traditional = received ? "Received" : "Traditional";

            // Lets the layout service drop its layout when it is no longer visible, judged against
            // the current viewport; otherwise the stored row positions are used.
            _layoutService.ClearIfUnvisible(traditional, Viewport);

            Point entrancePosition = GetEntrancePosition(entranceKey);

            CardFrameLayoutEndPoints endPoints;
            if(_layoutService.TryGetEndPoints(traditional, out endPoints))
            {
                ICardViewModel lastViewModel = endPoints.LastFrame.ViewModel;
                // A new row is started once the last row's column index reaches 3, or when either
                // the new card or the last placed card is the top of a folded group.
                if((endPoints.ColIndex >= 3) ||
                   (frameView.ViewModel.State.IsTopOfFoldedGroup()) ||
                   (lastViewModel.State.IsTopOfFoldedGroup()))
                {
                    double bottom = _layoutService.GetLastRowBottom(traditional);
                    // The new row's index is one past the last row, and its position is taken from
                    // the first bounds of the layout and the bottom of its last row.
                    int rowIndex = endPoints.RowIndex + 1;
                    // 新規に配置するために上(左)の位置を調整
                    Point nextPosition = CardFrameAutoLayout.GetBottomBesidePosition(endPoints.FirstBounds, bottom);
                    frameView.ViewModel.EntrancePoint = entrancePosition;
                    frameView.ViewModel.Position = nextPosition;
                    _layoutService.Add(traditional, rowIndex, frameView);
                }
                else
                {
                    // Otherwise the card goes beside the last placed frame in the same row.
                    Point nextPosition = CardFrameAutoLayout.GetLeftBesidePosition(endPoints.LastFrame.FrameBounds);
                    frameView.ViewModel.EntrancePoint = entrancePosition;
                    frameView.ViewModel.Position = nextPosition;
                    _layoutService.Add(traditional, endPoints.RowIndex, frameView);
                }
            }
            else
            {
                // With no layout yet, the card is placed on the right of the entrance point by a
                // distance that keeps about the same screen distance at any zoom.
                const double CardSize = 110.0; // 160.0 * 0.6875
                // A scale within 1e-10 of zero is treated as 1 so the division below stays finite.
                double scale = Math.Abs(CurrentDesktopScaleTranslation.ScaleY) < 1e-10 ? 1 : CurrentDesktopScaleTranslation.ScaleY;
                double radius1 = CardSize / scale;
                var random = new Random(new Random().Next());
                // The X offset is CardSize / scale + 68 plus 0 to 29 at random; at ScaleY 0.5 that
                // is 220 + 68 = 288 to 317 desktop units, and Y is unchanged.
                Point diff = new Point(radius1 + 50 + 18 + random.Next(30), 0);
                Point position = Math2D.Add(entrancePosition, diff);
                frameView.ViewModel.EntrancePoint = entrancePosition;
                frameView.ViewModel.Position = position;
                _layoutService.Add(traditional, 0, frameView);
            }
        }

        /// <summary>
        /// Runs for each realized item. Besides the base preparation, it places the card's
        /// connection and connector views in the panel beside the card, lays out cards that enter
        /// with a transition, sets the z-index from the item index and queues the card for viewport
        /// fitting.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Counted even when the container is not a CardFrameView, so the count keeps matching
            // Items.Count for UpdateDesktop's guard.
            _itemContainerCount++;
            var frameView = element as CardFrameView;
            if(frameView != null && DesktopPanel != null)
            {
                // Connection and connector views are children of the panel rather than of the
                // card, so they must be added here and removed again when the container is
                // cleared.
                DesktopPanel.Children.Add(frameView.ConnectionView);
                DesktopPanel.Children.Add(frameView.ConnectorView);
                // Only the Tradisional and Receive transitions get an auto-layout position; other
                // values keep the card's existing position.
                switch(frameView.ViewModel.EntranceTransition)
                {
                    case CardEntranceTransition.Tradisional:
                        SetTradisionalLayoutTo(frameView, false);
                        break;
                    case CardEntranceTransition.Receive:
                        SetTradisionalLayoutTo(frameView, true);
                        break;
                }
                int index = IndexFromContainer(frameView);
                Canvas.SetZIndex(frameView, index);
                ICardViewModel viewModel = frameView.ViewModel;
                // Cards whose view model suspends viewport adjusting never make the view zoom out
                // to show them.
                if((viewModel != null) && (!viewModel.SuspendViewportAdjusting))
                {
                    _newItems.Add(frameView);
                }
                // Does nothing until every item has a container, so a batch of new cards is fitted
                // in one pass.
                UpdateDesktop();
            }
        }

        /// <summary>
        /// Undoes what PrepareContainerForItemOverride did: it drops the card from the pending
        /// list, ends every drag that involves it, removes it from auto-layout, takes its
        /// connection and connector views out of the panel and detaches it, then compacts the
        /// z-order once the counts match again.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var frameView = element as CardFrameView;
            if(frameView != null)
            {
                _newItems.RemoveAll(view => view == frameView);
                // Releases capture for every pointer the dragging manager still associated with
                // this card, so no drag keeps pointing at a removed view.
                foreach(Pointer releasingPointer in _draggingManager.Remove(frameView))
                {
                    ReleasePointerCapture(releasingPointer);
                }
                // Recomputed after the removal because the removed card may have been the only one
                // being dragged.
                IsCardDragging = _draggingManager.AnyViewDragging;
                _layoutService.Remove(frameView);
                if(DesktopPanel != null)
                {
                    DesktopPanel.Children.Remove(frameView.ConnectorView);
                    DesktopPanel.Children.Remove(frameView.ConnectionView);
                }
                frameView.Owner = null;
                frameView.Visibility = Visibility.Collapsed;
            }
            var fe = element as FrameworkElement;
            if(fe != null)
            {
                fe.DataContext = null;
            }
            base.ClearContainerForItemOverride(element, item);
            _itemContainerCount--;

            // Runs only when the prepared containers again match the item count, that is once a
            // removal batch has finished.
            if((Items != null) && (_itemContainerCount == Items.Count))
            {
                // Renumbers z-indexes to 0..n-1 while keeping their order; for example indexes 0,
                // 3 and 5 become 0, 1 and 2.
                List<CardFrameView> views = EnumerateFrameViews().OrderBy(Canvas.GetZIndex).ToList();
                for(int i = 0; i < views.Count; ++i)
                {
                    Canvas.SetZIndex(views[i], i);
                }
                UpdateDesktop();
            }
        }

        #endregion

        /// <summary>
        /// Creates the helper objects, subscribes to ItemsSource changes and caches the display
        /// thresholds so pointer moves have valid thresholds before any DPI event.
        /// </summary>
        public DesktopView()
        {
            _desktopAccumulator = new DesktopScaleTranslationAccumulator();
            _draggingManager = new CardFrameDraggingManager();
            _pressedPointers = new HashSet<uint>();

            _newItems = new List<CardFrameView>();
            _layoutService = new CardFrameLayoutService();
            _cardConnectionPortUpdater = new CardConnectionPortUpdater();
            // UpdateCardScale is the callback that runs after SetDirty.
            _cardScaleHandler = new DirtyHandler(UpdateCardScale);
            _itemsSourceReference = new DependencyPropertyReference(this, ItemsSourceProperty);
            _itemsSourceReference.ValueChanged += ItemsSourceReferencePropertyChanged;
            CacheDisplayCalibration();
        }

        /// <summary>
        /// A new item source starts a new desktop: the first-fit latch is reset, the layout rows
        /// are forgotten and the transform jumps back to identity.
        /// </summary>
        private void ItemsSourceReferencePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _isItemsInitialized = false;
            _layoutService.Clear();
            SetDesktopScaleTranslation(ScaleTranslation.Identity);
        }

        /// <summary>
        /// Shared refresh entry point, called after size, loading, item and drag changes. It does
        /// nothing until the size is usable, Items exists, every item has a container and loading
        /// has ended; then it refits the view, refreshes connection ports in every group and
        /// schedules a card size update.
        /// </summary>
        private void UpdateDesktop()
        {
            if(!_isSizeAvailable || (Items == null) ||
               (_itemContainerCount != Items.Count) || IsItemsLoading)
            {
                return;
            }
            UpdateDesktopBounds();
            UpdateAllConnectionPorts();
            _cardScaleHandler.SetDirty();
        }

        /// <summary>
        /// Keeps the transform valid for a new control size. It clamps the zoom to the maximum for
        /// that size, and on a resize keeps the centre of what was visible at the centre of the
        /// screen.
        /// </summary>
        private void UpdateScreenBounds()
        {
            if(!_isSizeAvailable) return;

            // The edit threshold depends on the screen size, so it is refreshed on every size
            // change.
            _editThresholdScale = DesktopScaleTranslationAccumulator.GetTouchSlop(ActualWidth, ActualHeight);

            // The old viewport is captured before ScreenBounds is overwritten; it is Empty on the
            // first call.
            Rect prevScreenBounds = ScreenBounds;
            Rect prevViewport = prevScreenBounds.IsEmpty
                ? Rect.Empty
                : CurrentDesktopScaleTranslation.Inverse().TransformRect(prevScreenBounds);

            ScreenBounds = new Rect(0, 0, ActualWidth, ActualHeight);

            ScaleTranslation st = CurrentDesktopScaleTranslation;
            double maxScale = DesktopScaleTranslationAccumulator.GetMaxScale(ActualWidth, ActualHeight);
            // Exceeding the maximum on either axis clamps both axes to the same maximum.
            bool isExceedScale = (st.ScaleX > maxScale) || (st.ScaleY > maxScale);
            // A change of more than 1e-10 in width or height counts as a resize; the first call
            // never counts, because there are no previous bounds.
            bool isSizeChanged = (!prevScreenBounds.IsEmpty) &&
                                 ((Math.Abs(prevScreenBounds.Width - ScreenBounds.Width) > 1e-10) ||
                                  (Math.Abs(prevScreenBounds.Height - ScreenBounds.Height) > 1e-10));

            if(isExceedScale || isSizeChanged)
            {
                double scaleX = st.ScaleX;
                double scaleY = st.ScaleY;
                if(isExceedScale)
                {
                    scaleX = maxScale;
                    scaleY = maxScale;
                }
                double translateX;
                double translateY;
                // Recentres on the previous viewport's centre. For example centre (500, 300) at
                // scale 2 on an 800 by 600 control gives translation (-1000 + 400, -600 + 300) =
                // (-600, -300).
                if(!prevViewport.IsEmpty)
                {
                    Point center = Math2D.Center(prevViewport);
                    translateX = -center.X * scaleX + ActualWidth * 0.5;
                    translateY = -center.Y * scaleY + ActualHeight * 0.5;
                }
                else
                {
                    // With no previous viewport, the centre of the desktop area now under the new
                    // screen bounds is kept instead.
                    st = CurrentDesktopScaleTranslation;
                    st = st.Inverse();
                    Point center = Math2D.Center(st.TransformRect(ScreenBounds));
                    translateX = -center.X * scaleX + ActualWidth * 0.5;
                    translateY = -center.Y * scaleY + ActualHeight * 0.5;
                }

                var next = new ScaleTranslation(scaleX, scaleY, new Point(translateX, translateY));

                // Applied immediately, without animation, so the transform follows the resize.
                SetDesktopScaleTranslation(next);
            }
        }

        /// <summary>
        /// Recomputes ContentBounds and may move the view. Once per item source, after
        /// IsItemsInitialized turns true, it zooms to fit all content; at other times it zooms out
        /// just enough to show newly added cards that fall outside the viewport.
        /// </summary>
        private void UpdateDesktopBounds()
        {
            if(!_isSizeAvailable || (Items == null)) return;

            ContentBounds = GetContentBounds();

            // The public IsItemsInitialized is set from outside; the private latch keeps this fit
            // from running again until ItemsSource changes.
            if(IsItemsInitialized && (!_isItemsInitialized))
            {
                _isItemsInitialized = true;
                if(!ContentBounds.IsEmpty)
                {
                    // A strip of 82 pixels on the left is kept free, and the content is centred in
                    // the remaining width.
                    const double Spacing = 82.0;

                    double vw = ActualWidth - Spacing;
                    double vh = ActualHeight;
                    double scale = DesktopScaleTranslationAccumulator.GetMinScale(ActualWidth, ActualHeight, ContentBounds);
                    Point origin = Math2D.Center(ContentBounds);

                    // For example on a 1000 by 600 control, content centred at (0, 0) and scale 1
                    // gives translation (82 + 459, 300) = (541, 300).
                    double translateX = -origin.X * scale + Spacing + vw * 0.5;
                    double translateY = -origin.Y * scale + vh * 0.5;
                    var st = new ScaleTranslation(scale, scale, new Point(translateX, translateY));

                    SetDesktopScaleTranslation(st, TimeSpan.FromMilliseconds(500));
                }
            }
            else if(_newItems.Count > 0)
            {
                // Reached only when there are queued new cards and the first fit is not pending.
                Rect viewport = Viewport;
                Rect newItemBounds = GetNewItemBounds();
                if((!newItemBounds.IsEmpty) && (!viewport.IsEmpty))
                {
                    // The view moves only if some part of the new cards lies outside the current
                    // viewport.
                    if((newItemBounds.Left < viewport.Left) ||
                        (newItemBounds.Top < viewport.Top) ||
                        (newItemBounds.Right > viewport.Right) ||
                        (newItemBounds.Bottom > viewport.Bottom))
                    {
                        // The union keeps what is visible now on screen while also taking in the
                        // new cards.
                        newItemBounds.Union(viewport);

                        // Each axis ratio says how much the visible area must shrink to fit the
                        // union, but never below the minimum scale for the content.
                        double minScale = DesktopScaleTranslationAccumulator.GetMinScale(
                            ActualWidth, ActualHeight, ContentBounds);
                        double scaleX = Math.Max(viewport.Width / newItemBounds.Width, minScale);
                        double scaleY = Math.Max(viewport.Height / newItemBounds.Height, minScale);
                        // The axis that needs more zooming out decides, and the other dimension is
                        // widened about its centre to the screen's aspect ratio. For example
                        // viewport (0, 0, 1000, 600) and union (0, 0, 1500, 600) give ratios 0.667
                        // and 1, so the height becomes 900 starting at Y = -150.
                        if(scaleX < scaleY)
                        {
                            double h = viewport.Height / scaleX;
                            newItemBounds.Y = newItemBounds.Y + newItemBounds.Height * 0.5 - h * 0.5;
                            newItemBounds.Height = h;
                        }
                        else
                        {
                            double w = viewport.Width / scaleY;
                            newItemBounds.X = newItemBounds.X + newItemBounds.Width * 0.5 - w * 0.5;
                            newItemBounds.Width = w;
                        }

                        // The absolute scale fits the adjusted height to the control; in the
                        // example 600 / 900 = 0.667, centre (750, 300), translation (0, 100).
                        double scale = ActualHeight / newItemBounds.Height;
                        Point center = Math2D.Center(newItemBounds);
                        double translateX = -center.X * scale + ActualWidth * 0.5;
                        double translateY = -center.Y * scale + ActualHeight * 0.5;

                        var st = new ScaleTranslation(scale, scale, new Point(translateX, translateY));
                        SetDesktopScaleTranslation(st, TimeSpan.FromMilliseconds(500));
                    }
                }
            }
            // Cleared on every path, so each batch of new cards is considered for fitting only
            // once.
            _newItems.Clear();
        }

        /// <summary>
        /// Returns Empty when there are no items or no realized, non-empty card views.
        /// </summary>
        private Rect GetContentBounds()
        {
            if(Items == null) return Rect.Empty;

            Rect rect = Rect.Empty;
            foreach(CardFrameView frameView in EnumerateFrameViews())
            {
                if(frameView.NodeState == NodeState.Empty) continue;
                rect.Union(frameView.FrameBounds);
                if(frameView.HasGroupGrip) rect.Union(frameView.GripBounds);
            }
            return rect;
        }

        /// <summary>
        /// Refreshes connection ports group by group. Each view whose node state starts a group or
        /// stands alone is collected as a starting view, and UpdatePortsInGroup is called once for
        /// each.
        /// </summary>
        private void UpdateAllConnectionPorts()
        {
            if(!_isSizeAvailable || (Items == null)) return;

            // Views are collected before any update, so the updates cannot change the enumeration
            // they come from.
            var topViews = new List<CardFrameView>();
            foreach(CardFrameView frameView in EnumerateFrameViews())
            {
                switch(frameView.NodeState)
                {
                    case NodeState.None:
                        break;
                    case NodeState.Empty:
                        break;
                    case NodeState.GroupTop:
                        topViews.Add(frameView);
                        break;
                    case NodeState.Unfolded:
                        topViews.Add(frameView);
                        break;
                    case NodeState.FoldedTop:
                        topViews.Add(frameView);
                        break;
                    case NodeState.FoldedEnd:
                        topViews.Add(frameView);
                        break;
                    case NodeState.Middle:
                        break;
                    case NodeState.End:
                        break;
                    case NodeState.Follower:
                        break;
                    case NodeState.OnUnfolded:
                        topViews.Add(frameView);
                        break;
                    case NodeState.OffUnfolded:
                        topViews.Add(frameView);
                        break;
                    // A node state outside the listed values throws ArgumentOutOfRangeException,
                    // which reaches the caller of UpdateDesktop.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            foreach(var topView in topViews)
            {
                _cardConnectionPortUpdater.UpdatePortsInGroup(topView);
            }
        }

        /// <summary>
        /// Gives each card its size on screen when its frame overlaps the viewport and Size.Empty
        /// when it does not or when it is in the Empty node state.
        /// </summary>
        private void UpdateCardScale()
        {
            // The dirty flag is cleared first, so a SetDirty made while the sizes are computed
            // schedules another run.
            _cardScaleHandler.ClearDirty();
            if(Items == null) return;

            Rect viewport = Viewport;
            ScaleTranslation st = CurrentDesktopScaleTranslation;
            foreach(CardFrameView frameView in EnumerateFrameViews())
            {
                if(frameView.NodeState == NodeState.Empty)
                {
                    frameView.SetViewSize(Size.Empty);
                    continue;
                }
                Rect frameBounds = frameView.FrameBounds;
                Rect intersection = RectHelper.Intersect(viewport, frameBounds);
                // Only cards that overlap the viewport get a real size; for example a 200 by 100
                // frame at scale 0.5 gets 100 by 50.
                if(!intersection.IsEmpty)
                {
                    Rect trUnion = st.TransformRect(frameBounds);
                    frameView.SetViewSize(Math2D.Size(trUnion));
                }
                else
                {
                    frameView.SetViewSize(Size.Empty);
                }
            }
        }

        /// <summary>
        /// Wheel zoom about the pointer. Any touch manipulation still running is committed first so
        /// its accumulation does not mix with the wheel step; exceptions are logged and not
        /// rethrown.
        /// </summary>
        protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerWheelChanged(e);
                if(e.Handled) return;
                if(!CanManipulating) return;
                // Ends the touch manipulation with its own 500 ms commit before the wheel zoom
                // starts.
                if(_isDesktopManipulating)
                {
                    _isDesktopManipulating = false;
                    if(_desktopAccumulator.IsProcessing)
                    {
                        ScaleTranslation st = _desktopAccumulator.EndAccumulation();
                        SetDesktopScaleTranslation(st, TimeSpan.FromMilliseconds(500));
                        UpdateDesktop();
                    }
                }
                PointerPoint pp = e.GetCurrentPoint(this);
                // One notch is 120 units; integer division turns smaller deltas into 0, which
                // gives scale 1 and no zoom.
                int rolling = pp.Properties.MouseWheelDelta / 120;
                double scale = 1 + (0.3 * Math.Abs(rolling));
                // Each notch adds 0.3 to the factor, and scrolling down uses the inverse; 240
                // gives 1.6 and -240 gives 1 / 1.6 = 0.625.
                if(rolling < 0) scale = 1 / scale;

                // One begin, accumulate and end cycle, with the pointer as pivot and no
                // translation, lets the accumulator apply its limits to a single zoom step.
                _desktopAccumulator.BeginAccumulation(ActualWidth, ActualHeight, Viewport, ContentBounds, CurrentDesktopScaleTranslation, pp.Position);
                _desktopAccumulator.Accumulate(pp.Position, scale, new Point(0, 0));
                ScaleTranslation st2 = _desktopAccumulator.EndAccumulation();
                SetDesktopScaleTranslation(st2, TimeSpan.FromMilliseconds(500));
                UpdateDesktop();
                // Marked handled so the wheel does not also reach parent scrollers.
                e.Handled = true;
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        /// <summary>
        /// async void so the pointer and manipulation handlers can start the command without
        /// awaiting it; it does nothing without a command or when CanExecute refuses the arguments.
        /// </summary>
        private async void RunEditCardFrameCommand(CardFrameView frameView)
        {
            if(EditCardFrameCommand == null) return;

            var args = new EditCardFrameCommandArgs(this, frameView.ViewModel);
            if(EditCardFrameCommand.CanExecute(args))
            {
                await EditCardFrameCommand.ExecuteAsync(args);
            }
        }

        /// <summary>
        /// Zooms out, never in, so that focusBounds scaled by the target scale about targetPivot
        /// fits within 85% of the screen. While the focus is visible, it then shifts the view so a
        /// margin around the focus (120 pixels on the left, 30 on the other sides) is on screen,
        /// and clips the result before applying it immediately.
        /// </summary>
        private void AdjustLayout(Rect focusBounds, double targetScaleX, double targetScaleY, Point targetPivot)
        {
            if(focusBounds.IsEmpty) return;

            Rect viewport = Viewport;
            if(viewport.IsEmpty) return;

            // Scales the focus by the target scale and pivot, so the fit uses the size the card
            // will reach rather than its current size.
            Rect rect = Math2D.Scale(focusBounds, targetScaleX, targetScaleY, targetPivot);
            if(rect.IsEmpty) return;

            // Each side is at least 1 pixel, so a zero-size screen does not give a zero fit scale.
            var frameBoundsMax = new Size(
                Math.Max(1, ScreenBounds.Width * 0.85),
                Math.Max(1, ScreenBounds.Height * 0.85));
            double scale = Math.Min(frameBoundsMax.Width / rect.Width, frameBoundsMax.Height / rect.Height);
            ScaleTranslation st = CurrentDesktopScaleTranslation;
            // Taking the minimum with the current scale means the view only ever zooms out. For
            // example a 400 by 300 rect on a 1000 by 800 screen fits at min(850 / 400, 680 / 300)
            // = 2.125, so a current scale of 3 becomes 2.125.
            double vw = Math.Min(scale, st.ScaleX);
            double vh = Math.Min(scale, st.ScaleY);
            // Ratios of 1 or more by which the viewport grows about its centre to match the
            // reduced scale; 3 / 2.125 is about 1.41.
            double prx = st.ScaleX / vw;
            double pry = st.ScaleY / vh;
            viewport = Math2D.Scale(viewport, prx, pry, new Point(0.5, 0.5));

            if(viewport.IsEmpty) return;

            double adjustL = 0;
            double adjustR = 0;
            double adjustT = 0;
            double adjustB = 0;
            // Margins are applied only when the grown viewport still overlaps the focus.
            if(!RectHelper.Intersect(viewport, focusBounds).IsEmpty)
            {
                // The margins are screen pixels divided by the new scale, so they stay 120 and 30
                // pixels on screen at any zoom.
                Rect shrinkHandleBounds = Math2D.Inflate(focusBounds, new Thickness(120 / vw, 30 / vh, 30 / vw, 30 / vh));
                adjustL = Math.Max(viewport.Left - shrinkHandleBounds.Left, 0) * vw;
                adjustR = Math.Min(viewport.Right - shrinkHandleBounds.Right, 0) * vw;
                adjustT = Math.Max(viewport.Top - shrinkHandleBounds.Top, 0) * vh;
                adjustB = Math.Min(viewport.Bottom - shrinkHandleBounds.Bottom, 0) * vh;
            }

            // Each adjustment is the amount in screen pixels by which the margin box sticks out of
            // that side of the viewport. Positive left and top values move the content right and
            // down, and negative right and bottom values move it left and up.
            Point center = Math2D.Center(viewport);
            double translateX = -center.X * vw + ActualWidth * 0.5 + adjustL + adjustR;
            double translateY = -center.Y * vh + ActualHeight * 0.5 + adjustT + adjustB;
            var next = new ScaleTranslation(vw, vh, new Point(translateX, translateY));
            // Clip keeps the new transform within the accumulator's limits for this size, viewport
            // and content.
            ScaleTranslation adjusted = DesktopScaleTranslationAccumulator.Clip(ActualWidth, ActualHeight, viewport, ContentBounds, next);
            SetDesktopScaleTranslation(adjusted);
        }

        #region Invoke from outer

        /// <summary>
        /// Returns the screen rectangle of a card's view, optionally after moving the desktop so
        /// that the card is in view. It returns Empty when the view model has no realized card.
        /// </summary>
        internal Rect QueryScreenRect(QueryScreenRectEventArgs e)
        {
            CardFrameView frameView = CardFrameViewFromItem(e.ViewModel);
            if(frameView == null) return Rect.Empty;

            bool isEmpty = false;
            // A card in the Empty node state has no frame of its own, so its group's top view is
            // used instead.
            if(frameView.NodeState == NodeState.Empty)
            {
                isEmpty = true; // MainView で遷移アニメーションを設定するために使用
                frameView = frameView.GetTopOfGroupView(); // 親カードビューを検索
            }

            // The card is brought to the top of the z-order before its rectangle is reported.
            BringToFront(frameView);
            // AdjustLayout changes the current transform, so the rectangle below is computed with
            // the adjusted view.
            if(e.AdjustLayout)
            {
                AdjustLayout(frameView.FrameBounds, e.ScaleX, e.ScaleY, e.Pivot);
            }
            Rect bounds;
            // A 1 by 1 rectangle at the group's centre lets the appearing card start from a point.
            if(isEmpty)
            {
                // 遷移ビューを解決していないメモには Opacity フェードアニメーション。
                // Bounds 内に単一点を含む矩形を設定し、ImageBrush.Opacity が変化して現れるようにする
                Point center = Math2D.Center(frameView.FrameBounds);
                bounds = new Rect(center.X, center.Y, 1, 1);
            }
            else
            {
                bounds = Math2D.Scale(frameView.FrameBounds, e.ScaleX, e.ScaleY, e.Pivot);
            }
            // Converts from desktop to screen coordinates with the transform in effect after any
            // adjustment.
            return CurrentDesktopScaleTranslation.TransformRect(bounds);
        }

        /// <summary>
        /// Called from outside the control: it clamps the zoom to the maximum for the current size,
        /// keeping the viewport centre fixed, and then runs the regular refresh.
        /// </summary>
        internal void OnUpdateDesktopRequested()
        {
            ScaleTranslation st = CurrentDesktopScaleTranslation;
            double maxScale = DesktopScaleTranslationAccumulator.GetMaxScale(ActualWidth, ActualHeight);
            if((st.ScaleX > maxScale) || (st.ScaleY > maxScale))
            {
                double scaleX = maxScale;
                double scaleY = maxScale;
                double translateX = 0;
                double translateY = 0;
                Rect viewport = Viewport;
                // With an empty viewport the translation stays (0, 0) and only the scale is
                // clamped.
                if(!viewport.IsEmpty)
                {
                    Point center = Math2D.Center(viewport);
                    translateX = -center.X * scaleX + ActualWidth * 0.5;
                    translateY = -center.Y * scaleY + ActualHeight * 0.5;
                }
                var next = new ScaleTranslation(scaleX, scaleY, new Point(translateX, translateY));
                SetDesktopScaleTranslation(next);
            }
            UpdateDesktop();
        }
        #endregion

        #region Manipulation

        /// <summary>
        /// Handles pinch, pan and inertia for the desktop. Live deltas are accumulated and applied
        /// in 16 ms steps, inertia is damped once a limit is reached, and a manipulation is
        /// committed when the dragging manager stops allowing zoom and no desktop capture remains.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            try
            {
                base.OnManipulationDelta(e);
                if(e.Handled) return;
                if(!CanManipulating) return;
                if(e.Container == null) return;

                // Inertia continues only for a manipulation this control started.
                if(e.IsInertial && _isDesktopManipulating)
                {
                    // Past a limit the inertial delta is replaced by a pull back of one tenth of
                    // the overshoot; an overshoot of 50 on X gives -5 for that frame.
                    double translateX = _reachLimitH ? _desktopAccumulator.OverX * -0.1 : e.Delta.Translation.X;
                    double translateY = _reachLimitV ? _desktopAccumulator.OverY * -0.1 : e.Delta.Translation.Y;
                    var translation = new Point(translateX, translateY);
                    ScaleTranslation st = _desktopAccumulator.Accumulate(e.Position, e.Delta.Scale, translation);
                    _reachLimitH = _desktopAccumulator.IsDetectReachLimitX;
                    _reachLimitV = _desktopAccumulator.IsDetectReachLimitY;
                    // Inertia is stopped once both axes have reached their limits, and the last
                    // accumulated transform is not applied.
                    if(_reachLimitH && _reachLimitV)
                    {
                        e.Complete();
                        e.Handled = true;
                        return;
                    }
                    // 16 ms matches about one frame, so each delta animates smoothly into the next
                    // one.
                    SetDesktopScaleTranslation(st, TimeSpan.FromMilliseconds(16));
                    e.Handled = true;
                    return;
                }

                // The manipulation ends when zoom is off and the desktop is no longer captured,
                // for example after the last desktop pointer is released.
                if(!_draggingManager.IsZoomEnabled && !_draggingManager.IsDesktopCaptured)
                {
                    if(_isDesktopManipulating)
                    {
                        _isDesktopManipulating = false;
                        if(_desktopAccumulator.IsProcessing)
                        {
                            ScaleTranslation st = _desktopAccumulator.EndAccumulation();
                            // The manipulation position is relative to the container, while
                            // FindElementsInHostCoordinates works in window coordinates, so it is
                            // converted first. If an edit starts, the ended transform is not
                            // applied and the view keeps its last live frame.
                            if(HandleZoomOver(e.Container.TransformToVisual(null).TransformPoint(e.Position)))
                            {
                                e.Handled = true;
                                return;
                            }
                            SetDesktopScaleTranslation(st, TimeSpan.FromMilliseconds(500));
                        }
                        e.Handled = true;
                    }
                }
                else if(!e.IsInertial)
                {
                    // The first non-inertial delta begins the accumulation from the current
                    // transform and resets the limit flags.
                    if(!_isDesktopManipulating)
                    {
                        _desktopAccumulator.BeginAccumulation(ActualWidth, ActualHeight, Viewport, ContentBounds, CurrentDesktopScaleTranslation, e.Position);
                        _isDesktopManipulating = true;
                        _reachLimitH = false;
                        _reachLimitV = false;
                    }
                    // Each delta carries the pinch scale and pan translation since the previous
                    // event, and the accumulator returns the resulting transform.
                    ScaleTranslation st = _desktopAccumulator.Accumulate(e.Position, e.Delta.Scale, e.Delta.Translation);
                    SetDesktopScaleTranslation(st, TimeSpan.FromMilliseconds(16));
                    e.Handled = true;
                }
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        /// <summary>
        /// Commits a running desktop manipulation: the accumulated transform is animated in over
        /// 500 ms and the desktop refreshed, unless the end position lands on a card zoomed past
        /// the edit threshold, which starts editing instead.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            try
            {
                base.OnManipulationCompleted(e);
                if(e.Handled) return;
                if(!CanManipulating) return;
                if(e.Container == null) return;
                // Manipulations that this control did not start, or that have already ended, are
                // left to others.
                if(!_isDesktopManipulating) return;

                _isDesktopManipulating = false;
                if(_desktopAccumulator.IsProcessing)
                {
                    ScaleTranslation st = _desktopAccumulator.EndAccumulation();
                    if(HandleZoomOver(e.Container.TransformToVisual(null).TransformPoint(e.Position)))
                    {
                        e.Handled = true;
                        return;
                    }
                    SetDesktopScaleTranslation(st, TimeSpan.FromMilliseconds(500));
                    UpdateDesktop();
                }
                e.Handled = true;
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        /// <summary>
        /// Returns true and runs the edit command for the topmost card under a 15 by 15 area at a
        /// window position, but only when the zoom is at or above the edit threshold. Written as a
        /// negated comparison, the check also returns false for a NaN scale.
        /// </summary>
        private bool HandleZoomOver(Point positionOnHost)
        {
            if(!(CurrentDesktopScaleTranslation.ScaleY >= _editThresholdScale)) return false;

            // Hits are sorted by z-index with the highest first, so the card drawn on top is
            // picked; other element types are passed over.
            IEnumerable<UIElement> elements = VisualTreeHelper
                .FindElementsInHostCoordinates(GetPointerHitArea(positionOnHost), DesktopPanel)
                .OrderByDescending(Canvas.GetZIndex);
            foreach(UIElement element in elements)
            {
                var frameView = element as CardFrameView;
                if(frameView != null)
                {
                    RunEditCardFrameCommand(frameView);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Pointer

        /// <summary>
        /// Both overloads raise the given views above the rest of the realized cards.
        /// </summary>
        private void BringToFront(CardFrameView topView)
        {
            UIElementExtension.BringToFront(EnumerateFrameViews(), topView);
        }

        private void BringToFront(IEnumerable<CardFrameView> topViews)
        {
            UIElementExtension.BringToFront(EnumerateFrameViews(), topViews);
        }

        /// <summary>
        /// Hit-tests a 15 by 15 area around the pointer's window position within DesktopPanel.
        /// </summary>
        private IEnumerable<UIElement> EnumeratePointingElements(PointerRoutedEventArgs e)
        {
            return VisualTreeHelper.FindElementsInHostCoordinates(GetPointerHitArea(e.GetCurrentPoint(null).Position), DesktopPanel);
        }

        /// <summary>
        /// Starts a drag on press. The first element in hit-test order that is a connection line,
        /// connector roll, group grip or card decides the kind of drag. A second pointer on a card
        /// already being dragged is added as an extra reference, and a press on empty desktop
        /// registers the pointer with no view. The pointer is captured in all these cases, and
        /// exceptions are logged.
        /// </summary>
        protected override void OnPointerPressed(PointerRoutedEventArgs e)
        {
            try
            {
                // The pointer id is recorded before any early return, and OnPointerUpAsync removes
                // it.
                if(!_pressedPointers.Contains(e.Pointer.PointerId))
                {
                    _pressedPointers.Add(e.Pointer.PointerId);
                }
                base.OnPointerPressed(e);
                if(!CanManipulating) return;
                // A pointer that already owns a drag is not handled twice.
                if(_draggingManager.ContainsKey(e.Pointer)) return;

                // Stops any direct manipulation in progress, so the pointer goes to the card or
                // desktop drag rather than a parent scroller.
                CancelDirectManipulations();
                IEnumerable<UIElement> elements = EnumeratePointingElements(e);
                // Marked handled before the loop, so the press is handled whichever branch
                // returns.
                e.Handled = true;
                foreach(UIElement element in elements)
                {
                    var connectionView = element as CardConnectionView;
                    if(connectionView != null)
                    {
                        // A connection, roll or grip of a card that another pointer already drags
                        // is ignored, and that pointer is not captured.
                        if(_draggingManager.ContainsViewReference(connectionView.Owner)) return;
                        StartConnectorDragging(e, connectionView.Owner);
                        return;
                    }
                    var rollView = element as CardConnectorRollView;
                    if(rollView != null)
                    {
                        if(_draggingManager.ContainsViewReference(rollView.Owner)) return;
                        StartConnectorDragging(e, rollView.Owner);
                        return;
                    }
                    var gripView = element as CardGroupGripView;
                    if(gripView != null)
                    {
                        if(_draggingManager.ContainsViewReference(gripView.Owner)) return;
                        StartGroupGripDragging(e, gripView.Owner);
                        return;
                    }
                    var frameView = element as CardFrameView;
                    if(frameView != null)
                    {
                        // A second pointer on a card already being dragged is added as a reference
                        // to that card, without a second container.
                        if(_draggingManager.ContainsViewReference(frameView))
                        {
                            _draggingManager.AddViewReference(frameView, e.Pointer);
                            CapturePointer(e.Pointer);
                            return;
                        }
                        StartCardDragging(e, frameView);
                        return;
                    }
                }
                // No draggable element was hit, so the pointer is tracked as a desktop pointer
                // with a null view.
                _draggingManager.AddViewReference(null, e.Pointer);
                CapturePointer(e.Pointer);
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        /// <summary>
        /// Detaches a card from the next card so its connector can be dragged to a new target. The
        /// next visible view is read before Disconnect because the link is gone afterwards, and the
        /// ports of both resulting series are then refreshed.
        /// </summary>
        private void DisconnectForConnectorDragging(CardFrameView frameView)
        {
            CardFrameView nextView = frameView.GetVisibleNextView();
            frameView.Disconnect();
            _cardConnectionPortUpdater.UpdatePortsInSeries(frameView);
            if(nextView != null)
            {
                _cardConnectionPortUpdater.UpdatePortsInSeries(nextView);
            }
        }

        /// <summary>
        /// A connector drag moves no cards, so there are no connection or moving views to update.
        /// </summary>
        private CardFrameDraggingContainer CreateConnectorDraggingContainer(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            Point position = e.GetCurrentPoint(DesktopPanel).Position;
            return new CardFrameDraggingContainer(DesktopPointingItem.Connector, position, frameView, null, null);
        }

        /// <summary>
        /// The disconnect happens before the container is created, and the connector's end is
        /// placed at the press position before it is shown, so it does not appear at a stale
        /// position.
        /// </summary>
        private void StartConnectorDragging(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            DisconnectForConnectorDragging(frameView);
            CardFrameDraggingContainer container = CreateConnectorDraggingContainer(e, frameView);
            _draggingManager.AddContainer(e.Pointer, container);
            BringToFront(frameView.EnumerateUntilEndOfGroupView());
            CapturePointer(e.Pointer);
            // The start position is in DesktopPanel coordinates, as are the later positions from
            // DragConnector.
            frameView.ConnectorView.SetDestinationPosition(container.DragStartPointerPosition);
            frameView.ShowConnector();
        }

        /// <summary>
        /// A folded group moves as its single top view with the connection lines touching it. An
        /// unfolded group moves as the whole list of views from this one to the end of the group.
        /// </summary>
        private CardFrameDraggingContainer CreateGroupGripDraggingContainer(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            Point position = e.GetCurrentPoint(DesktopPanel).Position;
            if(frameView.ViewModel.IsFolded)
            {
                List<CardConnectionView> connectionViews = GetUpdatingConnectionViews(frameView).ToList();
                return new CardFrameDraggingContainer(DesktopPointingItem.GroupGrip, position, frameView, connectionViews, null);
            }
            // The list is taken once at press time and later used for moving, rolling back and
            // retrieving.
            List<CardFrameView> movingViews = frameView.EnumerateUntilEndOfGroupView().ToList();
            return new CardFrameDraggingContainer(DesktopPointingItem.GroupGrip, position, frameView, null, movingViews);
        }

        private void StartGroupGripDragging(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            CardFrameDraggingContainer container = CreateGroupGripDraggingContainer(e, frameView);
            _draggingManager.AddContainer(e.Pointer, container);
            BringToFront(frameView.EnumerateUntilEndOfGroupView());
            CapturePointer(e.Pointer);
        }

        /// <summary>
        /// A card drag moves one view and keeps its own connection line and its visible previous
        /// card's line up to date.
        /// </summary>
        private CardFrameDraggingContainer CreateCardDraggingContainer(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            Point position = e.GetCurrentPoint(DesktopPanel).Position;
            List<CardConnectionView> connectionViews = GetUpdatingConnectionViews(frameView).ToList();
            return new CardFrameDraggingContainer(DesktopPointingItem.Card, position, frameView, connectionViews, null);
        }

        /// <summary>
        /// Only the pressed card is raised, not its group.
        /// </summary>
        private void StartCardDragging(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            CardFrameDraggingContainer container = CreateCardDraggingContainer(e, frameView);
            _draggingManager.AddContainer(e.Pointer, container);
            BringToFront(frameView);
            CapturePointer(e.Pointer);
        }

        /// <summary>
        /// Yields the dragged card's own connection view and, when there is one, the connection
        /// view of the visible previous card, since both lines end at the moved card.
        /// </summary>
        private IEnumerable<CardConnectionView> GetUpdatingConnectionViews(CardFrameView target)
        {
            yield return target.ConnectionView;
            CardFrameView prevView = target.GetVisiblePrevView();
            if(prevView != null)
            {
                yield return prevView.ConnectionView;
            }
        }

        /// <summary>
        /// Routes the move of a pointer that owns a drag to the card, group or connector handler;
        /// exceptions are logged.
        /// </summary>
        protected override void OnPointerMoved(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerMoved(e);
                if(e.Handled) return;
                if(!CanManipulating) return;

                CardFrameDraggingContainer container;
                if(!_draggingManager.TryGetContainer(e.Pointer, out container)) return;
                // While zoom is enabled, pointer moves are ignored here so the manipulation
                // handlers deal with the pinch.
                if(_draggingManager.IsZoomEnabled) return;

                e.Handled = true;
                switch(container.DraggingItem)
                {
                    case DesktopPointingItem.Card:
                        DragCard(e, container);
                        break;
                    case DesktopPointingItem.GroupGrip:
                        DragGroupGrip(e, container);
                        break;
                    case DesktopPointingItem.Connector:
                        DragConnector(e, container);
                        break;
                }
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        /// <summary>
        /// The connector's end follows the pointer in DesktopPanel coordinates.
        /// </summary>
        private void DragConnector(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            Point position = e.GetCurrentPoint(DesktopPanel).Position;
            container.DraggingView.ConnectorView.SetDestinationPosition(position);
        }

        /// <summary>
        /// Moves the whole group, marks the control as dragging and raises CardDragging.
        /// </summary>
        private void DragGroupGrip(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if(!IsCardDragging) IsCardDragging = true;

            MoveMultipleCards(e, container);
            // The first real movement takes the moved views out of auto-layout, so they no longer
            // act as row ends for new cards; later moves skip this step.
            if(!container.IsMoveDetected && container.IsMoved)
            {
                container.IsMoveDetected = true;
                // A folded group is placed only through its top view, while each view of an
                // unfolded group has its own place.
                if(container.DraggingView.ViewModel.IsFolded)
                {
                    _layoutService.Remove(container.DraggingView);
                }
                else
                {
                    foreach(CardFrameView view in container.MovingViews)
                    {
                        _layoutService.Remove(view);
                    }
                }
            }
            NotifyGroupGripDragging(e, container);
        }

        /// <summary>
        /// Moves every view of an unfolded group by the same delta; a folded group moves as one
        /// card. Line updates are suspended for the batch and resumed in finally even if a move
        /// throws.
        /// </summary>
        private void MoveMultipleCards(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if(container.DraggingView.ViewModel.IsFolded)
            {
                MoveSingleCard(e, container);
                return;
            }
            for(int i = 0; i < container.MovingViews.Count; ++i)
            {
                container.MovingViews[i].ConnectionView.SuspendLineUpdating();
            }
            try
            {
                Point position = e.GetCurrentPoint(DesktopPanel).Position;
                Point delta;
                // The delta exists only after the thresholds, in desktop units at the current
                // zoom, have been passed.
                if(container.TryGetTranslationDelta(position, MoveThreshold, PixelThreshold, out delta))
                {
                    bool isMoved = false;
                    for(int i = 0; i < container.MovingViews.Count; ++i)
                    {
                        CardFrameView view = container.MovingViews[i];
                        Point current = view.ViewModelPosition;
                        var next = new Point(current.X + delta.X, current.Y + delta.Y);
                        if(view.MoveTo(next)) isMoved = true;
                    }
                    // Ports are updated once for the whole group, from its top to its end view,
                    // and only if at least one view actually moved.
                    if(isMoved)
                    {
                        _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView.GetEndOfGroupView());
                    }
                }
            }
            finally
            {
                for(int i = 0; i < container.MovingViews.Count; ++i)
                {
                    container.MovingViews[i].ConnectionView.ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// The reported bounds are the pointer area joined with the dragged frame, both in window
        /// coordinates; nothing is computed when CardDragging has no handlers.
        /// </summary>
        private void NotifyGroupGripDragging(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if(CardDragging == null) return;

            Rect bounds = GetPointerHitArea(e.GetCurrentPoint(null).Position);
            // The frame is in panel coordinates and is converted to window coordinates before it
            // is joined with the pointer area.
            Rect frameBounds = DesktopPanel.TransformToVisual(null).TransformBounds(container.DraggingView.FrameBounds);
            bounds.Union(frameBounds);
            container.CardDraggingEventArgs.Bounds = bounds;
            CardDragging.Invoke(this, container.CardDraggingEventArgs);
        }

        /// <summary>
        /// Moves one card and raises CardDragging with the pointer area only.
        /// </summary>
        private void DragCard(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if(!container.DraggingView.IsDragging) container.DraggingView.IsDragging = true;
            if(!IsCardDragging) IsCardDragging = true;

            MoveSingleCard(e, container);
            // On the first real movement the card leaves auto-layout.
            if(!container.IsMoveDetected && container.IsMoved)
            {
                container.IsMoveDetected = true;
                _layoutService.Remove(container.DraggingView);
            }
            NotifyCardDragging(e, container);
        }

        /// <summary>
        /// Same threshold logic as MoveMultipleCards for one view; only the connection lines
        /// touching the card are suspended and then resumed in finally.
        /// </summary>
        private void MoveSingleCard(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            for(int i = 0; i < container.UpdatingConnectionViews.Count; ++i)
            {
                container.UpdatingConnectionViews[i].SuspendLineUpdating();
            }
            try
            {
                Point position = e.GetCurrentPoint(DesktopPanel).Position;
                Point delta;
                if(container.TryGetTranslationDelta(position, MoveThreshold, PixelThreshold, out delta))
                {
                    Point current = container.DraggingView.ViewModelPosition;
                    var next = new Point(current.X + delta.X, current.Y + delta.Y);
                    // Ports are refreshed only when MoveTo reports that the card actually moved.
                    if(container.DraggingView.MoveTo(next))
                    {
                        _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView);
                    }
                }
            }
            finally
            {
                for(int i = 0; i < container.UpdatingConnectionViews.Count; ++i)
                {
                    container.UpdatingConnectionViews[i].ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// Unlike group drags, only the pointer area is reported, not the card frame.
        /// </summary>
        private void NotifyCardDragging(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if(CardDragging == null) return;

            Rect bounds = GetPointerHitArea(e.GetCurrentPoint(null).Position);
            container.CardDraggingEventArgs.Bounds = bounds;
            CardDragging.Invoke(this, container.CardDraggingEventArgs);
        }

        /// <summary>
        /// Ends whatever the pointer was doing; it runs for release, cancel and capture loss alike.
        /// A pointer without a container only loses its reference and capture, so a second call for
        /// the same pointer changes nothing more.
        /// </summary>
        private async Task OnPointerUpAsync(PointerRoutedEventArgs e)
        {
            // The pointer id is removed before the manipulation check, so it is cleared even when
            // the call returns early.
            _pressedPointers.Remove(e.Pointer.PointerId);
            if(!CanManipulating) return;

            e.Handled = true;
            CardFrameDraggingContainer container;
            if(!_draggingManager.TryGetContainer(e.Pointer, out container))
            {
                _draggingManager.RemoveViewReference(e.Pointer);
                ReleasePointerCapture(e.Pointer);
                return;
            }
            // The container is removed and capture released before any await, so later events for
            // this pointer find no drag.
            _draggingManager.RemoveContainer(e.Pointer);
            ReleasePointerCapture(e.Pointer);
            // Recomputed before the drop handler is awaited, so the handler already sees the new
            // dragging state.
            IsCardDragging = _draggingManager.AnyViewDragging;

            switch(container.DraggingItem)
            {
                case DesktopPointingItem.Card:
                    // A tap on a card clears its dragging flag and opens it for editing instead of
                    // treating it as a drop.
                    if(container.IsTapped)
                    {
                        container.DraggingView.IsDragging = false;
                        RunEditCardFrameCommand(container.DraggingView);
                        break;
                    }
                    await EndCardDraggingAsync(e, container);
                    break;
                case DesktopPointingItem.GroupGrip:
                    // A tap on a group grip folds an unfolded group, unfolds a folded one, and
                    // takes every view after the top out of auto-layout.
                    if(container.IsTapped)
                    {
                        CardFrameView topView = container.DraggingView;
                        BringToFront(topView);
                        // Other node states are neither folded nor unfolded here, but their
                        // followers still leave the layout.
                        if(topView.NodeState == NodeState.FoldedTop || topView.NodeState == NodeState.FoldedEnd)
                        {
                            topView.UnfoldGroupView();
                        }
                        else if(topView.NodeState == NodeState.Unfolded)
                        {
                            topView.FoldGroupView();
                        }
                        foreach(CardFrameView view in topView.EnumerateUntilEndOfGroupView().Skip(1))
                        {
                            _layoutService.Remove(view);
                        }
                        UpdateDesktop();
                        break;
                    }
                    // A moved grip ends with a drop notification for the whole group.
                    await EndGroupGripDraggingAsync(e, container);
                    break;
                case DesktopPointingItem.Connector:
                    EndConnectorDragging(e, container);
                    break;
            }
        }

        /// <summary>
        /// Hides the connector and connects the dragged card to the first grip or card under the
        /// pointer that accepts it; if none accepts, the card stays disconnected from the next
        /// card.
        /// </summary>
        private void EndConnectorDragging(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            container.DraggingView.HideConnector();
            foreach(UIElement element in EnumeratePointingElements(e))
            {
                var gripView = element as CardGroupGripView;
                // The first accepted connection ends the search, so at most one connection is
                // made.
                if(gripView != null && container.DraggingView.TryConnectTo(gripView))
                {
                    _cardConnectionPortUpdater.UpdatePortsInSeries(container.DraggingView);
                    break;
                }
                var frameView = element as CardFrameView;
                if(frameView != null && container.DraggingView.TryConnectTo(frameView))
                {
                    // When the dragged card is folded and the target's previous link does not mark
                    // a different group, the target leaves auto-layout.
                    if(container.DraggingView.ViewModel.IsFolded && (!frameView.ViewModel.Prev.AsDifferentGroup))
                    {
                        _layoutService.Remove(frameView);
                    }
                    _cardConnectionPortUpdater.UpdatePortsInSeries(container.DraggingView);
                    break;
                }
            }
            // Runs whether or not a connection was made.
            UpdateDesktop();
        }

        /// <summary>
        /// Reports a group drop to CardDrop with the pointer area joined to the group's frame in
        /// window coordinates, the group's view models and the whole series' view models, and
        /// returns the handler's result and entrance key.
        /// </summary>
        private async Task<CardDropResultContainer> NotifyGroupGripDropAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container, List<CardFrameView> groupViews, List<CardFrameView> chainViews)
        {
            // With no handler the drop counts as unhandled with an empty key, which leaves the
            // group where it was dropped.
            if(CardDrop == null) return new CardDropResultContainer(CardDropHandleResult.Unhandled, string.Empty);

            Rect bounds = GetPointerHitArea(e.GetCurrentPoint(null).Position);
            Rect frameBounds = DesktopPanel.TransformToVisual(null).TransformBounds(container.DraggingView.FrameBounds);
            bounds.Union(frameBounds);
            List<ICardViewModel> groupViewModels = groupViews.Select(entry => entry.ViewModel).ToList();
            List<ICardViewModel> chainViewModels = chainViews.Select(entry => entry.ViewModel).ToList();
            var args = new CardDropEventArgs(bounds, groupViewModels, chainViewModels);
            // Awaited, so the handler may decide the result asynchronously before it is read from
            // the arguments.
            await CardDrop.Invoke(this, args);
            return new CardDropResultContainer(args.Result, args.EntranceSpot);
        }

        /// <summary>
        /// Ends a moved grip drag: a handled drop sends the series to the chosen entrance spot and
        /// back, a cancelled one returns the group to where it started, and an unhandled one leaves
        /// it where it was dropped.
        /// </summary>
        private async Task EndGroupGripDraggingAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            // A grip drag that never passed the thresholds sends no drop notification.
            if(!container.IsMoved) return;

            // Both lists are taken before the await, so they describe the cards as they were when
            // dropped.
            List<CardFrameView> groupViews = container.DraggingView.EnumerateUntilEndOfGroupView().ToList();
            List<CardFrameView> chainViews = container.DraggingView.GetTopOfSeriesView().EnumerateUntilEndOfSeriesView().ToList();
            CardDropResultContainer result = await NotifyGroupGripDropAsync(e, container, groupViews, chainViews);
            if(result.DropResult == CardDropHandleResult.Handled)
            {
                SuckAndRetrieveGroupChainViews(container, chainViews, result.EntranceKey);
            }
            else if(result.DropResult == CardDropHandleResult.Cancelled)
            {
                RollbackGroupGripDragging(container);
            }
            // Runs for each result, including unhandled.
            UpdateDesktop();
        }

        /// <summary>
        /// Animates every card in the series towards the entrance spot and back. Cards in the moved
        /// group return to their positions from before the drag, and the rest return to where they
        /// are. A folded group uses the single-card version.
        /// </summary>
        private void SuckAndRetrieveGroupChainViews(CardFrameDraggingContainer container, List<CardFrameView> chainViews, string entranceKey)
        {
            if(container.DraggingView.ViewModel.IsFolded)
            {
                SuckAndRetrieveCardChainViews(container, chainViews, entranceKey);
                return;
            }
            foreach(CardFrameView view in chainViews)
            {
                view.ConnectionView.SuspendLineUpdating();
            }
            // When the key finds no entrance spot, the dragged card's own position is the suck
            // target.
            Point suckPosition = GetSuckPosition(entranceKey, container.DraggingView);
            try
            {
                // The offset from the current position back to the start; for example start (100,
                // 100) and current (250, 180) give (-150, -80), so a member at (300, 220) returns
                // to (150, 140).
                Point delta = Math2D.Subtract(container.DragStartCardPosition, container.DraggingView.ViewModelPosition);
                foreach(CardFrameView view in chainViews)
                {
                    if(container.MovingViews.Contains(view))
                    {
                        Point retrievePosition = Math2D.Add(view.ViewModelPosition, delta);
                        view.SuckAndRetrieve(suckPosition, retrievePosition);
                    }
                    else
                    {
                        view.SuckAndRetrieve(suckPosition, view.ViewModelPosition);
                    }
                }
                // Ports are refreshed for the moved group from its top to its end view.
                _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView.GetEndOfGroupView());
            }
            finally
            {
                foreach(CardFrameView view in chainViews)
                {
                    view.ConnectionView.ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// Moves every view of the group back by the offset that returns the dragged view to its
        /// start position; a folded group is rolled back as a single card.
        /// </summary>
        private void RollbackGroupGripDragging(CardFrameDraggingContainer container)
        {
            if(container.DraggingView.ViewModel.IsFolded)
            {
                RollbackCardDragging(container);
                return;
            }
            foreach(CardFrameView view in container.MovingViews)
            {
                view.ConnectionView.SuspendLineUpdating();
            }
            try
            {
                bool isMoved = false;
                Point delta = Math2D.Subtract(container.DragStartCardPosition, container.DraggingView.ViewModelPosition);
                foreach(CardFrameView view in container.MovingViews)
                {
                    if(view.MoveTo(Math2D.Add(view.ViewModelPosition, delta))) isMoved = true;
                }
                // Ports are refreshed only if some view actually moved.
                if(isMoved)
                {
                    _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView.GetEndOfGroupView());
                }
            }
            finally
            {
                foreach(CardFrameView view in container.MovingViews)
                {
                    view.ConnectionView.ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// Reports a card drop with the pointer area and view models; a folded group top or end
        /// carries its whole group, while any other card reports only itself as the group.
        /// </summary>
        private async Task<CardDropResultContainer> NotifyCardDropAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container, List<CardFrameView> chainViews)
        {
            if(CardDrop == null) return new CardDropResultContainer(CardDropHandleResult.Unhandled, string.Empty);

            Rect bounds = GetPointerHitArea(e.GetCurrentPoint(null).Position);
            NodeState state = container.DraggingView.NodeState;
            IEnumerable<ICardViewModel> groupViewModels;
            // A folded top or end stands for its whole group, so all of the group's view models go
            // with the drop.
            if(state == NodeState.FoldedTop || state == NodeState.FoldedEnd)
            {
                groupViewModels = container.DraggingView.ViewModel.GetTopOfGroup().EnumerateUntilEndOfGroup().ToList();
            }
            else
            {
                groupViewModels = Enumerable.Repeat(container.DraggingView.ViewModel, 1);
            }
            List<ICardViewModel> chainViewModels = chainViews.Select(entry => entry.ViewModel).ToList();
            var args = new CardDropEventArgs(bounds, groupViewModels, chainViewModels);
            await CardDrop.Invoke(this, args);
            return new CardDropResultContainer(args.Result, args.EntranceSpot);
        }

        /// <summary>
        /// Ends a card drag. An unhandled drop tries to insert the card into a connection line
        /// under it, a handled one sends the series to the entrance spot and back, and a cancelled
        /// one returns the card to where it started.
        /// </summary>
        private async Task EndCardDraggingAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            // The dragging flag is cleared before the movement check, so a drag that never passed
            // the thresholds also stops showing as dragging.
            container.DraggingView.IsDragging = false;
            if(!container.IsMoved) return;

            List<CardFrameView> chainViews = container.DraggingView.GetTopOfSeriesView().EnumerateUntilEndOfSeriesView().ToList();
            CardDropResultContainer result = await NotifyCardDropAsync(e, container, chainViews);
            if(result.DropResult == CardDropHandleResult.Unhandled)
            {
                InteruptCardIntoHitConnection(container);
            }
            else if(result.DropResult == CardDropHandleResult.Handled)
            {
                SuckAndRetrieveCardChainViews(container, chainViews, result.EntranceKey);
            }
            else if(result.DropResult == CardDropHandleResult.Cancelled)
            {
                RollbackCardDragging(container);
            }
            UpdateDesktop();
        }

        /// <summary>
        /// Moves the dragged card back to where the drag started, with its touching lines suspended
        /// during the move and resumed in finally.
        /// </summary>
        private void RollbackCardDragging(CardFrameDraggingContainer container)
        {
            foreach(CardConnectionView connectionView in container.UpdatingConnectionViews)
            {
                connectionView.SuspendLineUpdating();
            }
            try
            {
                if(container.DraggingView.MoveTo(container.DragStartCardPosition))
                {
                    _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView);
                }
            }
            finally
            {
                foreach(CardConnectionView connectionView in container.UpdatingConnectionViews)
                {
                    connectionView.ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// Sends every card of the series to the entrance spot and back; the dragged card returns
        /// to its start position and the others return to their present positions.
        /// </summary>
        private void SuckAndRetrieveCardChainViews(CardFrameDraggingContainer container, List<CardFrameView> chainViews, string entranceKey)
        {
            foreach(CardFrameView view in chainViews)
            {
                view.ConnectionView.SuspendLineUpdating();
            }
            Point suckPosition = GetSuckPosition(entranceKey, container.DraggingView);
            try
            {
                foreach(CardFrameView view in chainViews)
                {
                    if(view == container.DraggingView)
                    {
                        view.SuckAndRetrieve(suckPosition, container.DragStartCardPosition);
                    }
                    else
                    {
                        view.SuckAndRetrieve(suckPosition, view.ViewModelPosition);
                    }
                }
                // Ports are refreshed along the whole series after the moves.
                _cardConnectionPortUpdater.UpdatePortsInSeries(container.DraggingView);
            }
            finally
            {
                foreach(CardFrameView view in chainViews)
                {
                    view.ConnectionView.ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// Inserts a dropped card into the first connection line that crosses the middle of its
        /// frame and accepts the insertion. The frame is inflated by minus a quarter of its size,
        /// so a 200 by 100 card is tested over its central area only, inflated by (-50, -25).
        /// </summary>
        private void InteruptCardIntoHitConnection(CardFrameDraggingContainer container)
        {
            Rect hitBounds = Math2D.Inflate(
                container.DraggingView.FrameBounds,
                Math2D.Multiply(Math2D.ToPoint(container.DraggingView.FrameSize), -0.25));
            // Hit-testing works in window coordinates, so the shrunken frame is converted from
            // panel coordinates first.
            Rect hostBounds = DesktopPanel.TransformToVisual(null).TransformBounds(hitBounds);
            foreach(UIElement element in VisualTreeHelper.FindElementsInHostCoordinates(hostBounds, DesktopPanel))
            {
                var connectionView = element as CardConnectionView;
                CardFrameView interruptedView;
                // Stops at the first connection that accepts the card; if none accepts, the card
                // stays where it was dropped.
                if(connectionView != null && container.DraggingView.TryInterruptInto(connectionView, out interruptedView))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the centre of the entrance spot's named element in DesktopPanel coordinates, or
        /// the card's own position when the key has no spot or the name finds no UIElement.
        /// </summary>
        private Point GetSuckPosition(string entranceKey, CardFrameView view)
        {
            EntranceSpot entry = EntranceSpots.FirstOrDefault(entry_ => string.Equals(entry_.EntranceKey, entranceKey));
            if(entry == null) return view.ViewModelPosition;
            var target = FindName(entry.TargetName) as UIElement;
            if(target == null) return view.ViewModelPosition;
            return target
                .TransformToVisual(DesktopPanel)
                .TransformPoint(
                    new Point(
                        target.RenderSize.Width / 2,
                        target.RenderSize.Height / 2));
        }

        /// <summary>
        /// async void event override; the try block logs any error, including ones raised after the
        /// await.
        /// </summary>
        protected override async void OnPointerReleased(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerReleased(e);
                await OnPointerUpAsync(e);
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        /// <summary>
        /// A cancelled pointer ends its drag the same way as a release.
        /// </summary>
        protected override async void OnPointerCanceled(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerCanceled(e);
                await OnPointerUpAsync(e);
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        /// <summary>
        /// Losing capture also ends the drag, so a drag cannot stay active without its pointer.
        /// </summary>
        protected override async void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerCaptureLost(e);
                await OnPointerUpAsync(e);
            }
            catch(Exception e1)
            {
                Log.Warn(e1);
            }
        }

        #endregion
    }
}
