/*
 * Hosts card views as items on a pannable, zoomable desktop and keeps one scale-translation that
 * maps desktop coordinates to screen coordinates. A press is hit-tested into a card, group-grip or
 * connector drag, stored per pointer in a dragging manager. Moves shift cards and refresh
 * connection ports. A release awaits the CardDrop handler, whose result decides whether the cards
 * are inserted into a line, sucked and retrieved, or rolled back. Touch manipulation and wheel
 * input feed a scale-translation accumulator, and every camera change goes through
 * SetDesktopScaleTranslation, which steps visual states and marks card sizes dirty. Container
 * preparation and clearing keep a container count, z-order, the new-card list and entrance layout
 * in step, and UpdateDesktop waits until every item has a container and loading has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using Canvas = Windows.UI.Xaml.Controls.Canvas;

namespace DravoNia.UI.Desktop
{
    /// <summary>
    /// Item containers are CardFrameView instances; each prepared container also puts its
    /// ConnectionView and ConnectorView into the items panel as sibling children and removes them
    /// when cleared. Every input handler here catches and logs exceptions rather than letting them
    /// leave the control.
    /// </summary>
    public sealed class DesktopView : ItemsControl, IDesktopView
    {
        /// <summary>
        /// True while the dragging manager reports a dragging view; set on the first handled move
        /// of a card or grip drag and re-read from the manager when a pointer ends or a container
        /// is cleared.
        /// </summary>
        public static readonly DependencyProperty IsCardDraggingProperty =
            DependencyProperty.Register(nameof(IsCardDragging), typeof(bool), typeof(DesktopView), new PropertyMetadata(false));

        /// <summary>
        /// Raised on every handled move of a card or group-grip drag, reusing the drag container's
        /// args object each time with its Bounds refreshed in pointer-host coordinates.
        /// </summary>
        public event CardDraggingEventHander CardDragging;

        /// <summary>
        /// Awaited once when a card or grip drag that actually moved ends; the handler's Result
        /// chooses between line insertion, suck-and-retrieve or rollback, and its EntranceSpot
        /// names the suck target. Connector drags never raise it.
        /// </summary>
        public event CardDropEventHandler CardDrop;

        /// <summary>
        /// Run when a card is tapped, or when a desktop manipulation ends at or above the edit
        /// threshold with a card under the pointer; the getter casts the stored value to
        /// IAsyncCommand so it can be awaited.
        /// </summary>
        public static readonly DependencyProperty EditCardFrameCommandProperty =
            DependencyProperty.Register(nameof(EditCardFrameCommand), typeof(ICommand), typeof(DesktopView), new PropertyMetadata(null));

        /// <summary>
        /// Holds the transform that was current when the latest update began, written before
        /// DesktopUpdating is entered so a template can pin its values there.
        /// </summary>
        public static readonly DependencyProperty PendingDesktopScaleTranslationProperty =
            DependencyProperty.Register(nameof(PendingDesktopScaleTranslation), typeof(ScaleTranslation), typeof(DesktopView), new PropertyMetadata(ScaleTranslation.Identity));

        /// <summary>
        /// Previous and Current are the from and to values of one desktop move; DesktopDecided is
        /// entered only after both are set, so a template can animate between them over
        /// DesktopDuration.
        /// </summary>
        public static readonly DependencyProperty PreviousDesktopScaleTranslationProperty =
            DependencyProperty.Register(nameof(PreviousDesktopScaleTranslation), typeof(ScaleTranslation), typeof(DesktopView), new PropertyMetadata(ScaleTranslation.Identity));

        /// <summary>
        /// The transform in use, in the form screen = desktop × scale + translation; every centring
        /// formula in this class, tx = -centre × scale + half the width, relies on that form.
        /// </summary>
        public static readonly DependencyProperty CurrentDesktopScaleTranslationProperty =
            DependencyProperty.Register(nameof(CurrentDesktopScaleTranslation), typeof(ScaleTranslation), typeof(DesktopView), new PropertyMetadata(ScaleTranslation.Identity));

        /// <summary>
        /// 500 ms for settled zooms and fits, 16 ms for live manipulation frames, and zero for the
        /// instant jumps of the one-argument overload.
        /// </summary>
        public static readonly DependencyProperty DesktopDurationProperty =
            DependencyProperty.Register(nameof(DesktopDuration), typeof(Duration), typeof(DesktopView), new PropertyMetadata(default(Duration)));

        /// <summary>
        /// The control's own rectangle at the origin; it stays Rect.Empty until the first usable
        /// size, which lets UpdateScreenBounds tell a first layout from a resize.
        /// </summary>
        public static readonly DependencyProperty ScreenBoundsProperty =
            DependencyProperty.Register(nameof(ScreenBounds), typeof(Rect), typeof(DesktopView), new PropertyMetadata(Rect.Empty));

        /// <summary>
        /// While true, UpdateDesktop does nothing; every change, including back to false, runs
        /// UpdateDesktop once through the change callback.
        /// </summary>
        public static readonly DependencyProperty IsItemsLoadingProperty =
            DependencyProperty.Register(nameof(IsItemsLoading), typeof(bool), typeof(DesktopView), new PropertyMetadata(false, OnIsItemsLoadingPropertyChanged));

        /// <summary>
        /// Set from outside; the first UpdateDesktopBounds that sees it true while the private
        /// latch is still false fits the view to all cards, once per items source.
        /// </summary>
        public static readonly DependencyProperty IsItemsInitializedProperty =
            DependencyProperty.Register(nameof(IsItemsInitialized), typeof(bool), typeof(DesktopView), new PropertyMetadata(false));

        /// <summary>
        /// Maps entrance keys to element names in this control's namescope; GetEntrancePosition and
        /// GetSuckPosition search it with FirstOrDefault and resolve the element with FindName.
        /// </summary>
        public static readonly DependencyProperty EntranceSpotsProperty =
            DependencyProperty.Register(nameof(EntranceSpots), typeof(EntranceSpotCollection), typeof(DesktopView), new PropertyMetadata(null));

        /// <summary>
        /// Recomputes connection ports for a group, a series or a dragged range; used after bounds
        /// updates, new connections and every card move.
        /// </summary>
        private readonly CardConnectionPortUpdater _cardConnectionPortUpdater;
        /// <summary>
        /// Dirty flag whose synchronous callback is UpdateCardScale; each transform change and each
        /// UpdateDesktop marks it so card view sizes follow the zoom.
        /// </summary>
        private readonly DirtyHandler _cardScaleHandler;
        /// <summary>
        /// Three millimetres in screen pixels for the current DPI; MoveThreshold divides it by the
        /// scale to turn it into desktop units for drags.
        /// </summary>
        private double _baseMoveThreshold;

        /// <summary>
        /// One physical pixel expressed in screen pixels, 1 / ResolutionScale; PixelThreshold
        /// converts it by the scale the same way.
        /// </summary>
        private double _basePixelThreshold;
        /// <summary>
        /// True only while ActualWidth and ActualHeight are both finite and non-zero; Viewport,
        /// bounds, ports, auto-layout and manipulation all bail out while it is false.
        /// </summary>
        private bool _isSizeAvailable;
        /// <summary>
        /// Scale at or above which a finished manipulation over a card opens it for editing;
        /// refreshed from GetTouchSlop on each usable size change.
        /// </summary>
        private double _editThresholdScale;

        /// <summary>
        /// Collects pan and zoom deltas between BeginAccumulation and EndAccumulation for one
        /// gesture at a time; IsProcessing tells whether a gesture is open.
        /// </summary>
        private readonly DesktopScaleTranslationAccumulator _desktopAccumulator;

        /// <summary>
        /// Watches this control's own ItemsSource through a binding, so a new source resets layout
        /// rows and the transform.
        /// </summary>
        private readonly DependencyPropertyReference _itemsSourceReference;
        /// <summary>
        /// Containers prepared since the last bounds update whose view model does not suspend
        /// viewport adjusting; UpdateDesktopBounds pans and zooms toward them and then empties the
        /// list.
        /// </summary>
        private readonly List<CardFrameView> _newItems;
        /// <summary>
        /// Rows of auto-placed cards keyed by layout id; a card leaves them when the user moves it,
        /// when its container is cleared, or when grouping changes.
        /// </summary>
        private readonly CardFrameLayoutService _layoutService;
        /// <summary>
        /// Private latch for the first-fit step, reset when ItemsSource changes; the public
        /// IsItemsInitialized is the outside signal it is compared with.
        /// </summary>
        private bool _isItemsInitialized;
        /// <summary>
        /// Holds, per pointer, either a drag container or a plain view reference, and reports
        /// whether zooming or desktop capture is in effect.
        /// </summary>
        private readonly CardFrameDraggingManager _draggingManager;
        /// <summary>
        /// Pointer ids between press and release, cancel or capture loss.
        /// </summary>
        private readonly HashSet<uint> _pressedPointers;
        /// <summary>
        /// True from the first non-inertial delta that opens an accumulation until the gesture is
        /// closed by completion, by a non-desktop delta or by a wheel turn.
        /// </summary>
        private bool _isDesktopManipulating;
        /// <summary>
        /// Set during inertia when the accumulator reports its horizontal limit; later inertial
        /// deltas on that axis are replaced by a pull-back of -0.1 × OverX.
        /// </summary>
        private bool _reachLimitH;
        /// <summary>
        /// Vertical counterpart of _reachLimitH; once both are set, the inertia is completed.
        /// </summary>
        private bool _reachLimitV;

        public bool IsCardDragging
        {
            get { return (bool)GetValue(IsCardDraggingProperty); }
            private set { SetValue(IsCardDraggingProperty, value); }
        }

        public IAsyncCommand<EditCardFrameCommandArgs> EditCardFrameCommand
        {
            get { return (IAsyncCommand<EditCardFrameCommandArgs>)GetValue(EditCardFrameCommandProperty); }
            set { SetValue(EditCardFrameCommandProperty, value); }
        }

        public ScaleTranslation PendingDesktopScaleTranslation
        {
            get { return (ScaleTranslation)GetValue(PendingDesktopScaleTranslationProperty); }
            private set { SetValue(PendingDesktopScaleTranslationProperty, value); }
        }

        public ScaleTranslation PreviousDesktopScaleTranslation
        {
            get { return (ScaleTranslation)GetValue(PreviousDesktopScaleTranslationProperty); }
            private set { SetValue(PreviousDesktopScaleTranslationProperty, value); }
        }

        public ScaleTranslation CurrentDesktopScaleTranslation
        {
            get { return (ScaleTranslation)GetValue(CurrentDesktopScaleTranslationProperty); }
            private set { SetValue(CurrentDesktopScaleTranslationProperty, value); }
        }

        public Duration DesktopDuration
        {
            get { return (Duration)GetValue(DesktopDurationProperty); }
            private set { SetValue(DesktopDurationProperty, value); }
        }

        /// <summary>
        /// The steps must run in this order: Pending and DesktopUpdating capture the old transform
        /// without transitions, then duration, Previous and Current are written, then
        /// DesktopDecided is entered with or without transitions. Card sizes are marked dirty last
        /// so they are measured against the new Current.
        /// </summary>
        private void SetDesktopScaleTranslation(ScaleTranslation next, bool useTransitions, TimeSpan duration)
        {
            PendingDesktopScaleTranslation = CurrentDesktopScaleTranslation;
            VisualStateManager.GoToState(this, "DesktopUpdating", false);

            DesktopDuration = new Duration(duration);
            PreviousDesktopScaleTranslation = CurrentDesktopScaleTranslation;
            CurrentDesktopScaleTranslation = next;

            VisualStateManager.GoToState(this, "DesktopDecided", useTransitions);
            _cardScaleHandler.SetDirty();
        }

        /// <summary>
        /// Instant jump with zero duration and no transitions, used for resets, clamps and layout
        /// adjustments.
        /// </summary>
        private void SetDesktopScaleTranslation(ScaleTranslation next)
        {
            SetDesktopScaleTranslation(next, false, TimeSpan.Zero);
        }

        /// <summary>
        /// Animated move over the given duration with transitions enabled.
        /// </summary>
        private void SetDesktopScaleTranslation(ScaleTranslation next, TimeSpan duration)
        {
            SetDesktopScaleTranslation(next, true, duration);
        }

        private bool IsDesktopPanelAvailable
        {
            get { return ItemsPanelRoot != null; }
        }

        /// <summary>
        /// A 15×15 square centred on the point, in whatever space the point is given; (100, 40)
        /// gives x 92.5, y 32.5, width 15, height 15.
        /// </summary>
        private static Rect GetPointerHitArea(Point pointerPosition)
        {
            return new Rect(pointerPosition.X - 7.5, pointerPosition.Y - 7.5, 15, 15);
        }

        private void DesktopView_DpiChanged(Windows.Graphics.Display.DisplayInformation sender, object args)
        {
            // A DPI change alters both pixel thresholds, so the cached values are rebuilt.
            CacheDisplayCalibration();
        }

        /// <summary>
        /// Both cached values are in screen pixels and ignore the zoom; MoveThreshold and
        /// PixelThreshold convert them each time they are read.
        /// </summary>
        private void CacheDisplayCalibration()
        {
            _baseMoveThreshold = DisplayCallibration.MillimetersToPixels(3); // 移動中の補正頻度に関わる距離閾値
            _basePixelThreshold = 1.0 / DisplayCallibration.ResolutionScale; // 移動中の補正頻度に関わる距離閾値
        }

        public Rect ScreenBounds
        {
            get { return (Rect)GetValue(ScreenBoundsProperty); }
            private set { SetValue(ScreenBoundsProperty, value); }
        }

        /// <summary>
        /// Desktop-space union stored by the last bounds update; while it is empty, CanManipulating
        /// is false and gestures and drags are ignored.
        /// </summary>
        public Rect ContentBounds { get; private set; }

        /// <summary>
        /// The visible area in desktop coordinates, found by mapping the control's own rectangle
        /// through the inverse transform. With scale 2, translation (100, 50) and size 800×600 it
        /// is x -50, y -25, width 400, height 300.
        /// </summary>
        public Rect Viewport
        {
            get
            {
                // Empty until a usable size exists; AdjustLayout and the new-card fit stop on an
                // empty viewport.
                if (!_isSizeAvailable)
                    return Rect.Empty;
                var scaleTranslation = CurrentDesktopScaleTranslation;
                scaleTranslation = scaleTranslation.Inverse();
                var screenRectOnDesktop = new Rect(0, 0, ActualWidth, ActualHeight);
                var viewport = scaleTranslation.TransformRect(screenRectOnDesktop);
                return viewport;
            }
        }

        /// <summary>
        /// Three millimetres of screen distance in desktop units: a base of 12 px at ScaleY 2 gives
        /// 6. A zero, NaN or infinite scale gives 0 instead of dividing.
        /// </summary>
        private double MoveThreshold
        {
            get
            {
                var scale = CurrentDesktopScaleTranslation.ScaleY;
                if (Math2D.IsNaNOrInfinityOrZero(scale))
                    return 0;
                return _baseMoveThreshold / scale;
            }
        }

        /// <summary>
        /// One physical pixel in desktop units, computed like MoveThreshold; both are handed to the
        /// drag container when it turns pointer motion into a card delta.
        /// </summary>
        private double PixelThreshold
        {
            get
            {
                var scale = CurrentDesktopScaleTranslation.ScaleY;
                if (Math2D.IsNaNOrInfinityOrZero(scale))
                    return 0;
                return _basePixelThreshold / scale;
            }
        }

        /// <summary>
        /// Null until the template provides the items panel; drag positions, hit tests and the
        /// connection views all use it.
        /// </summary>
        public Panel DesktopPanel
        {
            get { return ItemsPanelRoot; }
        }

        private void DesktopView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The size flag is refreshed first because UpdateScreenBounds and UpdateDesktop both
            // return early without it.
            _isSizeAvailable = !Math2D.IsNaNOrInfinityOrZero(ActualWidth) && !Math2D.IsNaNOrInfinityOrZero(ActualHeight);
            UpdateScreenBounds();
            UpdateDesktop();
        }

        /// <summary>
        /// Clearing the latch lets the next IsItemsInitialized fit the view again; layout rows
        /// belonged to the old cards and are dropped, and the view snaps to identity.
        /// </summary>
        private void ItemsSourceReferencePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _isItemsInitialized = false;
            _layoutService.Clear();
            SetDesktopScaleTranslation(ScaleTranslation.Identity);
        }

        /// <summary>
        /// The union of all existing cards, plus their group grips where they have one. Cards in
        /// the Folded state are left out.
        /// </summary>
        private Rect GetContentBounds()
        {
            if (Items == null)
                return Rect.Empty;
            var bounds = Rect.Empty;
            foreach (var frameView in EnumerateFrameViews())
            {
                if (frameView.NodeState == NodeState.Folded)
                    continue;
                // Union on an empty Rect yields the other rectangle, so the first unfolded card
                // seeds the bounds; indexes without a realized container are skipped by
                // EnumerateFrameViews, so only existing views count.
                bounds.Union(frameView.FrameBounds);
                if (frameView.HasGroupGrip)
                    bounds.Union(frameView.GripBounds);
            }
            return bounds;
        }

        private Rect GetNewItemBounds()
        {
            // No new cards, or only folded ones, give Rect.Empty, which the caller takes as
            // nothing to reveal.
            if (_newItems.Count <= 0)
                return Rect.Empty;

            var newItemBounds = Rect.Empty;
            foreach (var frameView in _newItems)
            {
                if (frameView.NodeState == NodeState.Folded)
                    continue;
                var bounds = frameView.FrameBounds;
                // Only the frame is padded through Inflate(24, 24) before the grip is added, so a
                // new card is revealed with some margin around it.
                bounds = bounds.Inflate(new Point(24, 24));
                if (frameView.HasGroupGrip)
                    bounds.Union(frameView.GripBounds);
                newItemBounds.Union(bounds);
            }
            return newItemBounds;
        }

        private void UpdateDesktop()
        {
            // Waits until the size is usable, items exist, every item has a prepared container and
            // loading has finished; while a batch of containers is being prepared, the work
            // therefore runs once the count matches.
            if (!_isSizeAvailable || Items == null || _itemContainerCount != Items.Count || IsItemsLoading)
                return;

            // Bounds come first because ContentBounds and any camera move feed the later steps;
            // card sizes are refreshed through the dirty flag at the end.
            UpdateDesktopBounds();
            UpdateAllConnectionPorts();
            _cardScaleHandler.SetDirty();
        }

        // NOTE: All transitions are stopped when desktopDecided is raised.
        // NOTE: Because of items virtualization, CardFrameView maybe does not exist as the cards passed to item panel.
        private void UpdateDesktopBounds()
        {
            if (!_isSizeAvailable || Items == null)
                return;
            // ContentBounds is refreshed on every call, even when the camera does not move.
            ContentBounds = GetContentBounds();
            // The private latch makes this branch run once per items source; in that pass new
            // cards are not handled separately, since the whole content is fitted.
            if (IsItemsInitialized && !_isItemsInitialized)
            {
                // Adjusting desktop to fit cards in first rendering.
                _isItemsInitialized = true;
                // An empty desktop still sets the latch but keeps the current transform.
                if (!ContentBounds.IsEmpty)
                {
                    // The content is centred inside the strip right of the toolbar at the scale
                    // from GetMinScale. With ActualWidth 1000, ActualHeight 600, ToolbarWidth 100,
                    // content centre (200, 100) and ds 0.5: tx = -100 + 100 + 450 = 450 and ty =
                    // -50 + 300 = 250, so the centre lands at screen (550, 300), the middle of the
                    // strip from 100 to 1000.
                    var fx = ActualWidth - DesktopScaleTranslationAccumulator.ToolbarWidth;
                    var fy = ActualHeight;
                    var ds = DesktopScaleTranslationAccumulator.GetMinScale(ActualWidth, ActualHeight, ContentBounds, 1);
                    var cc = Math2D.Center(ContentBounds);
                    var tx = -cc.X * ds + DesktopScaleTranslationAccumulator.ToolbarWidth + fx * 0.5;
                    var ty = -cc.Y * ds + fy * 0.5;
                    var next = new ScaleTranslation(ds, ds, new Point(tx, ty));
                    SetDesktopScaleTranslation(next, TimeSpan.FromMilliseconds(500));
                }
            }
            else if (_newItems.Count > 0)
            {
                // Adjusting desktop to fit new cards.
                var viewport = Viewport;
                var newBounds = GetNewItemBounds();
                // Acts only when a new card sticks out of the visible area on some side; cards
                // that are fully visible leave the view alone.
                if (!newBounds.IsEmpty && !viewport.IsEmpty && (newBounds.Left < viewport.Left || newBounds.Top < viewport.Top || newBounds.Right > viewport.Right || newBounds.Bottom > viewport.Bottom))
                {
                    // Uniting with the viewport keeps what is visible now inside the target area.
                    newBounds.Union(viewport);
                    var minScale = DesktopScaleTranslationAccumulator.GetMinScale(ActualWidth, ActualHeight, ContentBounds, 1);
                    // Each ratio is viewport size over target size, raised to at least minScale;
                    // the smaller one marks the axis that needs the most zooming out.
                    var fitScaleX = Math.Max(viewport.Width / newBounds.Width, minScale);
                    var fitScaleY = Math.Max(viewport.Height / newBounds.Height, minScale);
                    // The other axis is stretched around its centre to the viewport size divided
                    // by that ratio, so the target keeps the viewport's aspect. Example: viewport
                    // 400×300 at the origin and a target 800×300 give ratios 0.5 and 1 (minScale
                    // below 0.5), so the height becomes 600 and y = 150 - 300 = -150.
                    if (fitScaleX < fitScaleY)
                    {
                        var height = viewport.Height / fitScaleX;
                        var y = (newBounds.Y + newBounds.Height * 0.5) - height * 0.5;
                        newBounds.Y = y;
                        newBounds.Height = height;
                    }
                    else
                    {
                        var width = viewport.Width / fitScaleY;
                        var x = (newBounds.X + newBounds.Width * 0.5) - width * 0.5;
                        newBounds.X = x;
                        newBounds.Width = width;
                    }
                    // The scale follows from the height alone, which also fits the width after the
                    // aspect step. Continuing on an 800×600 control: scale 600 / 600 = 1, centre
                    // (400, 150), tx = -400 + 400 = 0, ty = -150 + 300 = 150.
                    var scale = ActualHeight / newBounds.Height;
                    var scaleCenter = Math2D.Center(newBounds);
                    var scaleX = -scaleCenter.X * scale + ActualWidth * 0.5;
                    var scaleY = -scaleCenter.Y * scale + ActualHeight * 0.5;
                    var next = new ScaleTranslation(scale, scale, new Point(scaleX, scaleY));
                    SetDesktopScaleTranslation(next, TimeSpan.FromMilliseconds(500));
                }
            }
            // Emptied on every pass, including the first fit and the no-move case, so each batch
            // of new cards is looked at once.
            _newItems.Clear();
        }

        private void UpdateAllConnectionPorts()
        {
            if (!_isSizeAvailable || Items == null)
                return;
            // Heads are collected first and updated afterwards, so the port updater runs only
            // after enumeration has finished. Views in the six states that Add below are passed to
            // UpdatePortsInGroup; the other five listed states are skipped.
            var topViews = new List<CardFrameView>();
            foreach (var frameView in EnumerateFrameViews())
            {
                switch (frameView.NodeState)
                {
                    case NodeState.EndOfGroupAndConnectingToGroup:
                        break;
                    case NodeState.Folded:
                        break;
                    case NodeState.InGroup:
                        break;
                    case NodeState.EndOfGroup:
                        break;
                    case NodeState.Isolated:
                        break;
                    case NodeState.Unconnected:
                        topViews.Add(frameView);
                        break;
                    case NodeState.TopOfFoldedGroup:
                        topViews.Add(frameView);
                        break;
                    case NodeState.ConnectingToGroup:
                        topViews.Add(frameView);
                        break;
                    case NodeState.TopOfGroup:
                        topViews.Add(frameView);
                        break;
                    case NodeState.TopOfFoldedGroupAndConnectingToGroup:
                        topViews.Add(frameView);
                        break;
                    case NodeState.IsolatedAndConnectingToGroup:
                        topViews.Add(frameView);
                        break;
                    // A NodeState not listed here throws, so a new state needs its own case.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            foreach (var frameView in topViews)
            {
                _cardConnectionPortUpdater.UpdatePortsInGroup(frameView);
            }
        }

        /// <summary>
        /// Views outside the viewport, or in the Folded state, get Size.Empty. Views inside
        /// get their on-screen size.
        /// </summary>
        private void UpdateCardScale()
        {
            // The flag is cleared before the pass begins, not after it.
            _cardScaleHandler.ClearDirty();
            if (Items == null)
                return;
            var viewport = Viewport;
            var scaleTranslation = CurrentDesktopScaleTranslation;
            foreach (var frameView in EnumerateFrameViews())
            {
                if (frameView.NodeState == NodeState.Folded)
                {
                    frameView.SetViewSize(Size.Empty);
                    continue;
                }

                var frameBounds = frameView.FrameBounds;
                // The intersection is tested in desktop coordinates, and the size given is the
                // frame after scaling: a 200×100 frame at scale 0.5 gets 100×50.
                if (!RectHelper.Intersect(viewport, frameBounds).IsEmpty)
                {
                    var transformedBounds = scaleTranslation.TransformRect(frameBounds);
                    frameView.SetViewSize(transformedBounds.Size());
                }
                else
                {
                    frameView.SetViewSize(Size.Empty);
                }
            }
        }

        private void UpdateScreenBounds()
        {
            if (!_isSizeAvailable)
                return;
            // Recomputed first so the edit threshold matches the new size even when the transform
            // stays as it is.
            _editThresholdScale = DesktopScaleTranslationAccumulator.GetTouchSlop(ActualWidth, ActualHeight);
            var lastScreenBounds = ScreenBounds;
            // The old screen rectangle is mapped into desktop space before ScreenBounds is
            // overwritten, so its centre can stay fixed across the resize.
            var lastScreenBoundsOnDesktop = lastScreenBounds.IsEmpty
                ? Rect.Empty
                : CurrentDesktopScaleTranslation.Inverse().TransformRect(lastScreenBounds);
            ScreenBounds = new Rect(0, 0, ActualWidth, ActualHeight);
            var t = CurrentDesktopScaleTranslation;
            var maxScale = DesktopScaleTranslationAccumulator.GetMaxScale(ActualWidth, ActualHeight);
            var isOverMaxScale = t.ScaleX > maxScale || t.ScaleY > maxScale;
            var isResized = !lastScreenBounds.IsEmpty &&
                (Math.Abs(lastScreenBounds.Width - ScreenBounds.Width) > Math2D.Epsilon ||
                 Math.Abs(lastScreenBounds.Height - ScreenBounds.Height) > Math2D.Epsilon);
            // On a resize, or when the new size lowers the maximum scale below the current one,
            // the view is re-centred on the old visible centre, with the scale clamped if needed.
            // Example: 800×600 grown to 1000×600 at scale 1 and zero translation keeps centre
            // (400, 300), giving tx = -400 + 500 = 100 and ty = 0.
            if (isOverMaxScale || isResized)
            {
                var scaleX = isOverMaxScale ? maxScale : t.ScaleX;
                var scaleY = isOverMaxScale ? maxScale : t.ScaleY;
                // On the first usable size there is no old rectangle, so the centre of the current
                // screen in desktop space is used.
                var center = lastScreenBoundsOnDesktop.IsEmpty
                    ? Math2D.Center(CurrentDesktopScaleTranslation.Inverse().TransformRect(ScreenBounds))
                    : Math2D.Center(lastScreenBoundsOnDesktop);
                var tx = -center.X * scaleX + ActualWidth * 0.5;
                var ty = -center.Y * scaleY + ActualHeight * 0.5;
                var next = new ScaleTranslation(scaleX, scaleY, new Point(tx, ty));
                SetDesktopScaleTranslation(next);
            }
        }

        /// <summary>
        /// A wheel turn first closes any open touch gesture and applies its result, then runs one
        /// complete accumulation with the pointer as pivot and zero translation, animated over 500
        /// ms.
        /// </summary>
        protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerWheelChanged(e);
                if (e.Handled)
                    return;

                if (!CanManipulating)
                    return;

                if (_isDesktopManipulating)
                {
                    _isDesktopManipulating = false;
                    if (_desktopAccumulator.IsProcessing)
                    {
                        var scaleTranslation = _desktopAccumulator.EndAccumulation();
                        SetDesktopScaleTranslation(scaleTranslation, TimeSpan.FromMilliseconds(500));
                        UpdateDesktop();
                    }
                }

                var point = e.GetCurrentPoint(this);
                var wheelPower = point.Properties.MouseWheelDelta / 120; // 120 is default mouse wheel delta for a notch
                // The division by 120 is integer: each full notch adds 0.3, so 120 gives 1.3 and
                // 240 gives 1.6; negative deltas use the reciprocal, -120 giving about 0.769, and
                // deltas smaller than 120 in size give 0 and a factor of 1.
                var wheelScale = 1 + (0.3 * Math.Abs(wheelPower));
                if (wheelPower < 0)
                    wheelScale = 1 / wheelScale;
                var delta = new Point(); // default == new Point(0, 0)
                _desktopAccumulator.BeginAccumulation(ActualWidth, ActualHeight, Viewport, ContentBounds, CurrentDesktopScaleTranslation, point.Position);
                _desktopAccumulator.Accumulate(point.Position, wheelScale, delta);
                var nextScaleTranslation = _desktopAccumulator.EndAccumulation();
                SetDesktopScaleTranslation(nextScaleTranslation, TimeSpan.FromMilliseconds(500));
                UpdateDesktop();
                e.Handled = true;
            }
            catch (Exception ex)
            {
                DravoNia.Logging.Log.Warn(ex);
            }
        }

        /// <summary>
        /// Returns without a command or when CanExecute refuses the args; being async void, callers
        /// do not wait for the edit to finish.
        /// </summary>
        private async void RunEditCardFrameCommand(CardFrameView frameView)
        {
            if (EditCardFrameCommand == null)
                return;

            var args = new EditCardFrameCommandArgs(this, frameView.ViewModel);
            if (!EditCardFrameCommand.CanExecute(args))
                return;

            await EditCardFrameCommand.ExecuteAsync(args);
        }

        // NOTE: Always center
        private void AdjustLayout(Rect focusBounds, double targetScaleX, double targetScaleY, Point targetPivot)
        {
            // Brings focusBounds into view without zooming in: the new scale is the smaller of the
            // current one and the scale that fits the target (focusBounds scaled by targetScaleX
            // and targetScaleY about targetPivot) into 85% of the screen. Example: a 1000×800
            // screen gives 850×680, and a 1700×340 target gives min(0.5, 2) = 0.5, so scale 1
            // drops to 0.5.
            if (focusBounds.IsEmpty)
                return;

            var viewport = Viewport;
            if (viewport.IsEmpty)
                return;
            var targetBounds = focusBounds.Scale(targetScaleX, targetScaleY, targetPivot);
            if (targetBounds.IsEmpty)
                return;
            // Math.Max(1, …) keeps the fit sizes positive on a zero-sized screen.
            var criticalBounds = new Size(Math.Max(1, ScreenBounds.Width * 0.85), Math.Max(1, ScreenBounds.Height * 0.85));
            var boundsFitScale = Math.Min(criticalBounds.Width / targetBounds.Width, criticalBounds.Height / targetBounds.Height);
            var currentScale = CurrentDesktopScaleTranslation;
            var actualScaleX = Math.Min(boundsFitScale, currentScale.ScaleX);
            var actualScaleY = Math.Min(boundsFitScale, currentScale.ScaleY);
            // The viewport is scaled by current over new scale, with pivot (0.5, 0.5), to give the
            // area visible after the zoom; in the example the ratio is 2.
            var scaleRatioX = currentScale.ScaleX / actualScaleX;
            var scaleRatioY = currentScale.ScaleY / actualScaleY;
            viewport = viewport.Scale(scaleRatioX, scaleRatioY, new Point(0.5, 0.5));
            if (viewport.IsEmpty)
                return;
            var scrollLeft = 0.0;
            var scrollTop = 0.0;
            var scrollRight = 0.0;
            var scrollBottom = 0.0;
            // Scroll offsets are added only when the focus is at least partly visible; they are
            // screen pixels that shift the view so the focus plus 120 px on the left and 30 px on
            // the other sides stays inside. At scale 1, a padded focus starting 20 units left of
            // the viewport gives scrollLeft 20, moving the view right by 20 px.
            if (!RectHelper.Intersect(viewport, focusBounds).IsEmpty)
            {
                var optimalViewport = focusBounds.Inflate(new Thickness(120 / actualScaleX, 30 / actualScaleY, 30 / actualScaleX, 30 / actualScaleY));
                scrollLeft = Math.Max(viewport.Left - optimalViewport.Left, 0) * actualScaleX;
                scrollRight = Math.Min(viewport.Right - optimalViewport.Right, 0) * actualScaleX;
                scrollTop = Math.Max(viewport.Top - optimalViewport.Top, 0) * actualScaleY;
                scrollBottom = Math.Min(viewport.Bottom - optimalViewport.Bottom, 0) * actualScaleY;
            }

            // The translation centres the scaled viewport and then adds the offsets; the
            // accumulator's Clip has the last word on limits before the instant jump.
            var center = Math2D.Center(viewport);
            var scaleX = -center.X * actualScaleX + ActualWidth * 0.5 + scrollLeft + scrollRight;
            var scaleY = -center.Y * actualScaleY + ActualHeight * 0.5 + scrollTop + scrollBottom;
            var scaleTranslation = new ScaleTranslation(actualScaleX, actualScaleY, new Point(scaleX, scaleY));
            var clippedScaleTranslation = DesktopScaleTranslationAccumulator.Clip(ActualWidth, ActualHeight, viewport, ContentBounds, scaleTranslation);
            SetDesktopScaleTranslation(clippedScaleTranslation);
        }

        /// <summary>
        /// Returns the screen rectangle of the card for a view model, or Rect.Empty when no
        /// container is realized. A folded card is replaced by the top of its group and reported as
        /// a 1×1 rectangle at that top's centre. The card is brought to front and the layout
        /// adjusted before the transform is read, so the result reflects any move AdjustLayout
        /// made.
        /// </summary>
        internal Rect QueryScreenRect(QueryScreenRectEventArgs e)
        {
            var frameView = CardFrameViewFromItem(e.ViewModel);
            if (frameView == null)
                return Rect.Empty;

            var isGroupView = false;
            if (frameView.NodeState == NodeState.Folded)
            {
                isGroupView = true;
                frameView = frameView.GetTopOfGroupView();
            }

            BringToFront(frameView);
            if (e.AdjustLayout)
            {
                AdjustLayout(frameView.FrameBounds, e.ScaleX, e.ScaleY, e.Pivot);
            }

            Rect boundsOnDesktop;
            if (isGroupView)
            {
                var frameViewCenter = Math2D.Center(frameView.FrameBounds);
                boundsOnDesktop = new Rect(frameViewCenter.X, frameViewCenter.Y, 1, 1);
            }
            else
            {
                boundsOnDesktop = frameView.FrameBounds.Scale(e.ScaleX, e.ScaleY, e.Pivot);
            }
            return CurrentDesktopScaleTranslation.TransformRect(boundsOnDesktop);
        }

        /// <summary>
        /// When the current scale exceeds the maximum for the present size, it jumps to the maximum
        /// around the viewport centre, or to zero translation when there is no viewport;
        /// UpdateDesktop runs either way.
        /// </summary>
        internal void OnUpdateDesktopRequested()
        {
            var scale = CurrentDesktopScaleTranslation;
            var maxScale = DesktopScaleTranslationAccumulator.GetMaxScale(ActualWidth, ActualHeight);
            if (scale.ScaleX > maxScale || scale.ScaleY > maxScale)
            {
                var tx = 0.0;
                var ty = 0.0;
                var viewport = Viewport;
                if (!viewport.IsEmpty)
                {
                    var viewportCenter = Math2D.Center(viewport);
                    tx = -viewportCenter.X * maxScale + ActualWidth * 0.5;
                    ty = -viewportCenter.Y * maxScale + ActualHeight * 0.5;
                }
                var nextScale = new ScaleTranslation(maxScale, maxScale, new Point(tx, ty));
                SetDesktopScaleTranslation(nextScale);
            }
            UpdateDesktop();
        }

        public bool IsItemsLoading
        {
            get { return (bool)GetValue(IsItemsLoadingProperty); }
            set { SetValue(IsItemsLoadingProperty, value); }
        }

        private static void OnIsItemsLoadingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DesktopView)?.UpdateDesktop();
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

        #region Common

        public CardFrameView CardFrameViewFromItem(ICardViewModel item)
        {
            return ContainerFromItem(item) as CardFrameView;
        }

        public CardFrameView CardFrameViewFromIndex(int index)
        {
            return ContainerFromIndex(index) as CardFrameView;
        }

        /// <summary>
        /// Lazily walks Items by index and skips indexes with no realized container; Items.Count is
        /// read again on each step.
        /// </summary>
        private IEnumerable<CardFrameView> EnumerateFrameViews()
        {
            if (Items == null)
                yield break;
            for (var i = 0; i < Items.Count; i++)
            {
                var frameView = CardFrameViewFromIndex(i);
                if (frameView == null)
                    continue;
                yield return frameView;
            }
        }

        #endregion

        #region ItemsControl

        /// <summary>
        /// Incremented for each prepared container and decremented for each cleared one; equality
        /// with Items.Count tells UpdateDesktop and the z-order renumbering that generation has
        /// caught up.
        /// </summary>
        private int _itemContainerCount;

        /// <summary>
        /// Desktop gestures and pointer handling need the items panel, a usable size and some
        /// content.
        /// </summary>
        private bool CanManipulating
        {
            get
            {
                if (IsDesktopPanelAvailable && _isSizeAvailable && !ContentBounds.IsEmpty)
                    return true;
                return false;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Owner lets each container reach this view; ClearContainerForItemOverride sets it
            // back to null.
            return new CardFrameView { Owner = this };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already CardFrameView serve as their own containers.
            return item is CardFrameView;
        }

        /// <summary>
        /// Centre of the entrance element in panel coordinates; falls back to the viewport centre
        /// when the key has no entry, the named element is missing, or its render size is not
        /// finite.
        /// </summary>
        private Point GetEntrancePosition(string entranceKey)
        {
            var entry = EntranceSpots.FirstOrDefault(e => string.Equals(e.EntranceKey, entranceKey));
            if (entry == null)
                return Viewport.Center();
            var element = FindName(entry.TargetName) as UIElement;
            if (element == null)
                return Viewport.Center();
            if (Math2D.IsNaNOrInfinity(element.RenderSize.Width) || Math2D.IsNaNOrInfinity(element.RenderSize.Height))
                return Viewport.Center();
            return element.TransformToVisual(DesktopPanel).TransformPoint(new Point(element.RenderSize.Width / 2, element.RenderSize.Height / 2));
        }

        private void SetTradisionalLayoutTo(CardFrameView frameView, bool received)
        {
            // Cards folded into the group they join, and cards prepared before a usable size
            // exists, are not placed and get no entrance transition.
            if (frameView.ViewModel.IsFolded && frameView.ViewModel.Socket != null && !frameView.ViewModel.Socket.AsDifferentGroup)
            {
                frameView.ViewModel.EntranceTransition = CardEntranceTransition.None;
                return;
            }

            if (!_isSizeAvailable)
            {
                frameView.ViewModel.EntranceTransition = CardEntranceTransition.None;
                return;
            }

            var entranceKey = frameView.ViewModel.EntranceSpot;
            // Received and traditional entries keep separate rows under their own layout ids.
            var layoutID = received ? "Received" : "Traditional";
            // Rows are passed through ClearIfUnvisible with the current viewport before their end
            // points are read.
            _layoutService.ClearIfUnvisible(layoutID, Viewport);
            var entrancePoint = GetEntrancePosition(entranceKey);
            CardFrameLayoutEndPoints endPoints;
            if (_layoutService.TryGetEndPoints(layoutID, out endPoints))
            {
                var last = endPoints.LastFrame.ViewModel;
                // A new row starts once the last row's ColIndex reaches 3, or when the new or the
                // last card tops a folded group; the row index rises by one and the position comes
                // from the row's first bounds and its bottom.
                if ((endPoints.ColIndex >= 3) || frameView.ViewModel.State.IsTopOfFoldedGroup() || last.State.IsTopOfFoldedGroup())
                {
                    var bottom = _layoutService.GetLastRowBottom(layoutID);
                    var rowIndex = endPoints.RowIndex + 1;
                    var position = CardFrameAutoLayout.GetBottomBesidePosition(endPoints.FirstBounds, bottom);
                    frameView.ViewModel.EntrancePoint = entrancePoint;
                    frameView.ViewModel.Position = position;
                    _layoutService.Add(layoutID, rowIndex, frameView);
                }
                else
                {
                    // Otherwise the card goes beside the last frame in the same row.
                    var position = CardFrameAutoLayout.GetLeftBesidePosition(endPoints.LastFrame.FrameBounds);
                    frameView.ViewModel.EntrancePoint = entrancePoint;
                    frameView.ViewModel.Position = position;
                    _layoutService.Add(layoutID, endPoints.RowIndex, frameView);
                }
            }
            else
            {
                // First card of a layout id: offset right of the entrance point by 110 / ScaleY +
                // 68 plus 0 to 29 random units, so at ScaleY 0.5 that is 288 to 317. A near-zero
                // scale counts as 1.
                var zoomScale = 110 / (Math.Abs(CurrentDesktopScaleTranslation.ScaleY) < Math2D.Epsilon ? 1 : CurrentDesktopScaleTranslation.ScaleY);
                var random = new Random(new Random().Next());
                var offsetPoint = new Point(zoomScale + 50 + 18 + random.Next(30), 0); // 画面外真ん中あたり。本当に表示されるかはAutoLayouterの実装に依存。
                var position = Math2D.Add(entrancePoint, offsetPoint);
                frameView.ViewModel.EntrancePoint = entrancePoint;
                frameView.ViewModel.Position = position;
                _layoutService.Add(layoutID, 0, frameView);
            }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Counted before any check so the count matches ClearContainerForItemOverride, which
            // decrements for each container.
            _itemContainerCount++;

            var frameView = element as CardFrameView;
            if (frameView != null && DesktopPanel != null)
            {
                // Connection and connector views live in the panel beside the card, not inside it.
                DesktopPanel.Children.Add(frameView.ConnectionView);
                DesktopPanel.Children.Add(frameView.ConnectorView);

                // Only the two auto-layout transitions are handled here; other values leave the
                // view model's position as it is.
                switch (frameView.ViewModel.EntranceTransition)
                {
                    case CardEntranceTransition.Tradisional:
                        SetTradisionalLayoutTo(frameView, false);
                        break;
                    case CardEntranceTransition.Receive:
                        SetTradisionalLayoutTo(frameView, true);
                        break;
                }

                // コンテナに接続された時点でしか、コンテナをzindexできないことへの対応
                var zIndex = IndexFromContainer(frameView);
                // The item's index becomes its first z-index.
                Canvas.SetZIndex(frameView, zIndex);

                var viewModel = frameView.ViewModel;
                // SuspendViewportAdjusting is compared with true, so a null value counts as not
                // suspended and the card can pull the view.
                if (viewModel != null && viewModel.SuspendViewportAdjusting != true)
                {
                    _newItems.Add(frameView);
                }
                // UpdateDesktop returns early until the container count reaches Items.Count, so a
                // batch is processed once.
                UpdateDesktop();
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var frameView = element as CardFrameView;
            if (frameView != null)
            {
                // The card leaves every list and capture it might be in before its panel children
                // are removed.
                _newItems.RemoveAll(view => view == frameView);

                // Pointers still captured for this card are released, and IsCardDragging is
                // recomputed from the drags that remain.
                var pointers = _draggingManager.Remove(frameView);
                foreach (var pointer in pointers)
                {
                    ReleasePointerCapture(pointer);
                }
                IsCardDragging = _draggingManager.AnyViewDragging;

                _layoutService.Remove(frameView);
                if (DesktopPanel != null)
                {
                    DesktopPanel.Children.Remove(frameView.ConnectorView);
                    DesktopPanel.Children.Remove(frameView.ConnectionView);
                }
                // Detached from this view and collapsed.
                frameView.Owner = null;
                frameView.Visibility = Visibility.Collapsed;
            }

            var fe = element as FrameworkElement;
            if (fe != null)
            {
                fe.DataContext = null;
            }

            base.ClearContainerForItemOverride(element, item);
            _itemContainerCount--;

            // Once the counts match again, z-indices are renumbered 0 to n-1 in their current
            // order; OrderBy is stable, so ties keep item order. For example 0, 3, 7 become 0, 1,
            // 2.
            if (Items != null && _itemContainerCount == Items.Count)
            {
                // zindexを振り直しておく
                var topViews = EnumerateFrameViews().OrderBy(Canvas.GetZIndex).ToList();
                for (var zindex = 0; zindex < topViews.Count; zindex++)
                {
                    Canvas.SetZIndex(topViews[zindex], zindex);
                }
                UpdateDesktop();
            }
        }

        #endregion

        #region Z ORDER

        /// <summary>
        /// Display calibration is cached before the first size arrives, and DPI changes are
        /// followed through the current view's DisplayInformation, so construction needs a UI
        /// thread with a current view. ItemsSource is observed through a binding to this control,
        /// and SizeChanged drives the first layout.
        /// </summary>
        public DesktopView()
        {
            DefaultStyleKey = typeof(DesktopView);
            _cardConnectionPortUpdater = new CardConnectionPortUpdater();
            _isItemsInitialized = false; // Resetをサポート
            _newItems = new List<CardFrameView>(); // Resetされたらリセットされる
            _layoutService = new CardFrameLayoutService();
            _draggingManager = new CardFrameDraggingManager();
            _pressedPointers = new HashSet<uint>();
            _desktopAccumulator = new DesktopScaleTranslationAccumulator();

            // Zero delay: UpdateCardScale runs through the handler's synchronous callback.
            _cardScaleHandler = DirtyHandler.WithSyncCallback(TimeSpan.Zero, UpdateCardScale);

            CacheDisplayCalibration();
            Windows.Graphics.Display.DisplayInformation.GetForCurrentView().DpiChanged += DesktopView_DpiChanged;

            _itemsSourceReference = new DependencyPropertyReference();
            _itemsSourceReference.PropertyChanged += ItemsSourceReferencePropertyChanged;
            _itemsSourceReference.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = this, Path = new PropertyPath("ItemsSource") });

            SizeChanged += DesktopView_SizeChanged;
        }

        /// <summary>
        /// Three cases in order: inertia of an open desktop gesture keeps accumulating with
        /// pull-back at the limits; when the dragging manager reports neither zoom nor desktop
        /// capture, an open gesture is closed; otherwise a non-inertial delta opens or continues
        /// the gesture and applies it over 16 ms.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            try
            {
                base.OnManipulationDelta(e);
                if (e.Handled)
                    return;

                if (!CanManipulating)
                    return;

                if (e.Container == null)
                    return;

                // At a limit the real delta is replaced by a pull-back of one tenth of the
                // overshoot: an OverX of 50 moves by -5 on the next frame.
                if (e.IsInertial && _isDesktopManipulating)
                {
                    var dx = _reachLimitH ? _desktopAccumulator.OverX * -0.1 : e.Delta.Translation.X;
                    var dy = _reachLimitV ? _desktopAccumulator.OverY * -0.1 : e.Delta.Translation.Y;
                    var delta = new Point(dx, dy);
                    var next = _desktopAccumulator.Accumulate(e.Position, e.Delta.Scale, delta);
                    _reachLimitH = _desktopAccumulator.IsDetectReachLimitX;
                    _reachLimitV = _desktopAccumulator.IsDetectReachLimitY;
                    // Both axes at their limits end the inertia at once.
                    if (_reachLimitH && _reachLimitV)
                    {
                        e.Complete();
                        e.Handled = true;
                        return;
                    }

                    SetDesktopScaleTranslation(next, TimeSpan.FromMilliseconds(16));
                    e.Handled = true;
                    return;
                }

                // Not a desktop gesture, so an open one is closed here. If it ends at or above the
                // edit threshold with a card under the pointer, the editor opens and the
                // accumulated transform is dropped; otherwise it settles over 500 ms.
                if (!_draggingManager.IsZoomEnabled && !_draggingManager.IsDesktopCaptured)
                {
                    if (_isDesktopManipulating)
                    {
                        _isDesktopManipulating = false;
                        if (_desktopAccumulator.IsProcessing)
                        {
                            var scaleTranslation = _desktopAccumulator.EndAccumulation();
                            // e.Position is in the container's space, and the hit test needs host
                            // coordinates, hence the transform to the root.
                            var positionOnHost = e.Container.TransformToVisual(null).TransformPoint(e.Position);
                            if (HandleZoomOver(positionOnHost))
                            {
                                e.Handled = true;
                                return;
                            }
                            SetDesktopScaleTranslation(scaleTranslation, TimeSpan.FromMilliseconds(500));
                        }
                        e.Handled = true;
                    }
                }
                else if (!e.IsInertial)
                {
                    if (!_isDesktopManipulating)
                    {
                        // The limit flags are reset only when a new gesture begins.
                        _desktopAccumulator.BeginAccumulation(ActualWidth, ActualHeight, Viewport, ContentBounds, CurrentDesktopScaleTranslation, e.Position);
                        _isDesktopManipulating = true;
                        _reachLimitH = false;
                        _reachLimitV = false;
                    }
                    var scaleTranslation = _desktopAccumulator.Accumulate(e.Position, e.Delta.Scale, e.Delta.Translation);
                    SetDesktopScaleTranslation(scaleTranslation, TimeSpan.FromMilliseconds(16));
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                DravoNia.Logging.Log.Warn(ex);
            }
        }

        /// <summary>
        /// Acts only on an open desktop gesture: closes it, lets the edit check go first, then
        /// animates the result over 500 ms and refreshes the desktop.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            try
            {
                base.OnManipulationCompleted(e);
                if (e.Handled)
                    return;

                if (!CanManipulating)
                    return;

                if (e.Container == null)
                    return;

                if (!_isDesktopManipulating)
                    return;

                _isDesktopManipulating = false;
                if (_desktopAccumulator.IsProcessing)
                {
                    var scaleTranslation = _desktopAccumulator.EndAccumulation();
                    var positionOnHost = e.Container.TransformToVisual(null).TransformPoint(e.Position);
                    if (HandleZoomOver(positionOnHost))
                    {
                        e.Handled = true;
                        return;
                    }
                    SetDesktopScaleTranslation(scaleTranslation, TimeSpan.FromMilliseconds(500));
                    UpdateDesktop();
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                DravoNia.Logging.Log.Warn(ex);
            }
        }

        private bool HandleZoomOver(Point positionOnHost)
        {
            // Uses CurrentDesktopScaleTranslation, which still holds the last value applied during
            // the gesture, not the one just ended. Written as a negation, it also returns false
            // when the scale is NaN.
            if (!(CurrentDesktopScaleTranslation.ScaleY >= _editThresholdScale))
                return false;

            var hitArea = GetPointerHitArea(positionOnHost);
            // Hits are sorted by descending z-index so the topmost card wins; the first
            // CardFrameView found runs the edit command and ends the search.
            foreach (var element in VisualTreeHelper.FindElementsInHostCoordinates(hitArea, DesktopPanel).OrderByDescending(Canvas.GetZIndex))
            {
                var frameView = element as CardFrameView;
                if (frameView != null)
                {
                    RunEditCardFrameCommand(frameView);
                    return true;
                }
            }
            return false;
        }

        private void BringToFront(CardFrameView topView)
        {
            // Reorders z-indices through the BringToFront extension over all realized views.
            EnumerateFrameViews().BringToFront(topView);
        }

        private void BringToFront(IEnumerable<CardFrameView> topViews)
        {
            EnumerateFrameViews().BringToFront(topViews);
        }

        private IEnumerable<UIElement> EnumeratePointingElements(PointerRoutedEventArgs e)
        {
            // Uses the position relative to the root, as FindElementsInHostCoordinates expects
            // host coordinates.
            var hitArea = GetPointerHitArea(e.GetCurrentPoint(null).Position);
            var target = VisualTreeHelper.FindElementsInHostCoordinates(hitArea, DesktopPanel);
            return target;
        }

        /// <summary>
        /// Decides at press time what this pointer will drag, and captures it so that its moves and
        /// release arrive here.
        /// </summary>
        protected override void OnPointerPressed(PointerRoutedEventArgs e)
        {
            try
            {
                // The id is recorded before any early return.
                if (!_pressedPointers.Contains(e.Pointer.PointerId))
                {
                    _pressedPointers.Add(e.Pointer.PointerId);
                }
                base.OnPointerPressed(e);

                if (!CanManipulating)
                    return;

                if (_draggingManager.ContainsKey(e.Pointer))
                    return; // タッチ操作中にタッチし直した

                // Ongoing direct manipulations are cancelled before this pointer is taken over.
                CancelDirectManipulations();
                var pointingElements = EnumeratePointingElements(e);

                e.Handled = true; // イベントを消して、デスクトップ移動やコード入力開始を抑止
                // Each hit element is tested as connection line, connector roll, group grip and
                // card, in that order, and the first match decides. A view held by another pointer
                // blocks a new drag on its line, connector or grip, while a second pointer on a
                // held card only joins it as a view reference.
                foreach (var pointingElement in pointingElements)
                {
                    var connectionView = pointingElement as CardConnectionView;
                    if (connectionView != null)
                    {
                        if (_draggingManager.ContainsViewReference(connectionView.Owner))
                            return; // タッチ操作中にタッチし直した
                        StartConnectorDragging(e, connectionView.Owner);
                        return;
                    }
                    var portView = pointingElement as CardConnectorRollView;
                    if (portView != null)
                    {
                        if (_draggingManager.ContainsViewReference(portView.Owner))
                            return; // タッチ操作中にタッチし直した
                        StartConnectorDragging(e, portView.Owner);
                        return;
                    }
                    var gripView = pointingElement as CardGroupGripView; 
                    if (gripView != null)
                    {
                        if (_draggingManager.ContainsViewReference(gripView.Owner))
                            return; // タッチ操作中にタッチし直した
                        StartGroupGripDragging(e, gripView.Owner);
                        return;
                    }
                    var frameView = pointingElement as CardFrameView;
                    if (frameView != null)
                    {
                        if (_draggingManager.ContainsViewReference(frameView))
                        {
                            _draggingManager.AddViewReference(frameView, e.Pointer); // タッチ操作中に、連動して実行されたフレームタッチ
                            CapturePointer(e.Pointer);
                            return;
                        }
                        StartCardDragging(e, frameView);
                        return;
                    }
                }
                _draggingManager.AddViewReference(null, e.Pointer); // ヒットテストが失敗しても、デスクトップしかタッチしていない、ということにする
                CapturePointer(e.Pointer);
            }
            catch (Exception ex)
            {
                DravoNia.Logging.Log.Warn(ex);
            }
        }

        private void DisconnectForConnectorDragging(CardFrameView frameView)
        {
            // The next visible view is read before Disconnect, since the link to it is gone
            // afterwards and both series need their ports redone.
            var behindView = frameView.GetVisibleNextView();
            frameView.Disconnect();
            _cardConnectionPortUpdater.UpdatePortsInSeries(frameView);
            if (behindView != null)
            {
                _cardConnectionPortUpdater.UpdatePortsInSeries(behindView);
            }
        }

        private CardFrameDraggingContainer CreateConnectorDraggingContainer(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            var dragStartPosition = e.GetCurrentPoint(DesktopPanel).Position;
            // Connector drags track no connection lines and no moving views.
            var container = new CardFrameDraggingContainer(DesktopPointingItem.Connector, dragStartPosition, frameView, null, null);
            return container;
        }

        private void StartConnectorDragging(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            // The card is disconnected at press time, so a connector drag always begins unlinked;
            // the connector end starts at the press point in panel coordinates.
            DisconnectForConnectorDragging(frameView);
            var container = CreateConnectorDraggingContainer(e, frameView);
            _draggingManager.AddContainer(e.Pointer, container);
            BringToFront(frameView.EnumerateUntilEndOfGroupView());
            CapturePointer(e.Pointer);
            var destination = container.DragStartPointerPosition;
            frameView.ConnectorView.SetDestinationPosition(destination);
            frameView.ShowConnector();
        }

        private CardFrameDraggingContainer CreateGroupGripDraggingContainer(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            var dragStartPosition = e.GetCurrentPoint(DesktopPanel).Position;
            // A folded group moves as one card and only tracks its lines; an unfolded group
            // snapshots every view down to the group's end to move together.
            if (frameView.ViewModel.IsFolded)
            {
                var connectionViews = GetUpdatingConnectionViews(frameView).ToList();
                return new CardFrameDraggingContainer(DesktopPointingItem.GroupGrip, dragStartPosition, frameView, connectionViews, null);
            }
            else
            {
                var movingViews = frameView.EnumerateUntilEndOfGroupView().ToList();
                return new CardFrameDraggingContainer(DesktopPointingItem.GroupGrip, dragStartPosition, frameView, null, movingViews);
            }
        }

        private void StartGroupGripDragging(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            var container = CreateGroupGripDraggingContainer(e, frameView);
            _draggingManager.AddContainer(e.Pointer, container);
            // The whole group to its end comes to the front, not only the grip's card.
            BringToFront(frameView.EnumerateUntilEndOfGroupView());
            CapturePointer(e.Pointer);
        }

        private CardFrameDraggingContainer CreateCardDraggingContainer(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            var dragStartPosition = e.GetCurrentPoint(DesktopPanel).Position;
            // The two lines touching the card are kept so their redraws can be suspended during
            // each move.
            var connectionViews = GetUpdatingConnectionViews(frameView).ToList();
            var container = new CardFrameDraggingContainer(DesktopPointingItem.Card, dragStartPosition, frameView, connectionViews, null);
            return container;
        }

        private void StartCardDragging(PointerRoutedEventArgs e, CardFrameView frameView)
        {
            var container = CreateCardDraggingContainer(e, frameView);
            _draggingManager.AddContainer(e.Pointer, container);
            BringToFront(frameView);
            CapturePointer(e.Pointer);
        }

        private IEnumerable<CardConnectionView> GetUpdatingConnectionViews(CardFrameView target)
        {
            // The card's own line and the line of the previous visible view; MoveSingleCard and
            // RollbackCardDragging suspend exactly these.
            yield return target.ConnectionView;
            var behind = target.GetVisiblePrevView();
            if (behind != null)
            {
                yield return behind.ConnectionView;
            }
        }

        /// <summary>
        /// Routes moves of a pointer to the drag kind chosen when it was pressed.
        /// </summary>
        protected override void OnPointerMoved(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerMoved(e);
                if (e.Handled)
                    return;

                if (!CanManipulating)
                    return;

                CardFrameDraggingContainer container;
                if (!_draggingManager.TryGetContainer(e.Pointer, out container))
                    return; // タッチ操作とはいえ、OnPointerPressedで処理されなかったので

                // While the dragging manager reports zooming, moves are left to the desktop
                // manipulation.
                if (_draggingManager.IsZoomEnabled)
                    return;

                // Marked handled before dispatch so the event does not bubble further.
                e.Handled = true;
                switch (container.DraggingItem)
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
            catch (Exception ex)
            {
                DravoNia.Logging.Log.Warn(ex);
            }
        }

        /// <summary>
        /// The connector end follows the pointer in panel coordinates; nothing else moves until
        /// release.
        /// </summary>
        private void DragConnector(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            var position = e.GetCurrentPoint(DesktopPanel).Position;
            container.DraggingView.ConnectorView.SetDestinationPosition(position);
        }

        private void DragGroupGrip(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            // IsCardDragging turns on at the first handled move, not at press.
            if (!IsCardDragging)
                IsCardDragging = true;
            MoveMultipleCards(e, container);
            // IsMoved is decided by the container; IsMoveDetected makes the layout-row removal
            // happen once per drag.
            if (!container.IsMoveDetected && container.IsMoved)
            {
                container.IsMoveDetected = true;
                if (container.DraggingView.ViewModel.IsFolded)
                {
                    _layoutService.Remove(container.DraggingView);
                }
                else
                {
                    foreach (var movingView in container.MovingViews)
                    {
                        _layoutService.Remove(movingView);
                    }
                }
            }
            NotifyGroupGripDragging(e, container);
        }

        private void MoveMultipleCards(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if (container.DraggingView.ViewModel.IsFolded)
            {
                MoveSingleCard(e, container);
                return;
            }
            // Line updates of every moving view are suspended during the move and resumed in
            // finally, even if a move throws.
            for (var i = 0; i < container.MovingViews.Count; i++)
            {
                container.MovingViews[i].ConnectionView.SuspendLineUpdating();
            }
            try
            {
                var position = e.GetCurrentPoint(DesktopPanel).Position;
                Point deltaOnDesktop;
                // The container turns the pointer's panel position into a desktop delta using both
                // thresholds; when it returns false, nothing moves on this event.
                if (container.TryGetTranslationDelta(position, MoveThreshold, PixelThreshold, out deltaOnDesktop))
                {
                    var moved = false;
                    for (var i = 0; i < container.MovingViews.Count; i++)
                    {
                        var moving = container.MovingViews[i];
                        var modelPosition = moving.ViewModelPosition;
                        // Every view gets the same delta added to its model position; if any of
                        // them moved, ports are updated once for the range from the dragged card
                        // to the group's end.
                        var destination = new Point(modelPosition.X + deltaOnDesktop.X, modelPosition.Y + deltaOnDesktop.Y);
                        if (moving.MoveTo(destination))
                        {
                            moved = true;
                        }
                    }
                    if (moved)
                    {
                        _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView.GetEndOfGroupView());
                    }
                }
            }
            finally
            {
                for (var i = 0; i < container.MovingViews.Count; i++)
                {
                    container.MovingViews[i].ConnectionView.ResumeLineUpdating();
                }
            }
        }

        private void NotifyGroupGripDragging(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if (CardDragging != null)
            {
                // The area covers the pointer square and the head card's frame, both in
                // pointer-host coordinates.
                var dragBounds = GetPointerHitArea(e.GetCurrentPoint(null).Position);
                var cardBoundsOnPointerHost = DesktopPanel.TransformToVisual(null).TransformBounds(container.DraggingView.FrameBounds);
                dragBounds.Union(cardBoundsOnPointerHost);
                container.CardDraggingEventArgs.Bounds = dragBounds;
                CardDragging(this, container.CardDraggingEventArgs);
            }
        }

        private void DragCard(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            // The card's IsDragging stays set until EndCardDraggingAsync clears it.
            if (!container.DraggingView.IsDragging)
                container.DraggingView.IsDragging = true;
            if (!IsCardDragging)
                IsCardDragging = true;
            MoveSingleCard(e, container);
            if (!container.IsMoveDetected && container.IsMoved)
            {
                container.IsMoveDetected = true;
                _layoutService.Remove(container.DraggingView);
            }
            NotifyCardDragging(e, container);
        }

        /// <summary>
        /// Same scheme as MoveMultipleCards for one card: its two lines are suspended, the delta is
        /// added to its model position, and ports are redone for that card alone.
        /// </summary>
        private void MoveSingleCard(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            for (var i = 0; i < container.UpdatingConnectionViews.Count; i++)
            {
                container.UpdatingConnectionViews[i].SuspendLineUpdating();
            }
            try
            {
                var position = e.GetCurrentPoint(DesktopPanel).Position;
                Point deltaOnDesktop;
                if (container.TryGetTranslationDelta(position, MoveThreshold, PixelThreshold, out deltaOnDesktop))
                {
                    var modelPosition = container.DraggingView.ViewModelPosition;
                    var destination = new Point(modelPosition.X + deltaOnDesktop.X, modelPosition.Y + deltaOnDesktop.Y);
                    if (container.DraggingView.MoveTo(destination))
                    {
                        _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView);
                    }
                }
            }
            finally
            {
                for (var i = 0; i < container.UpdatingConnectionViews.Count; i++)
                {
                    container.UpdatingConnectionViews[i].ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// Single-card drags report only the pointer square.
        /// </summary>
        private void NotifyCardDragging(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            if (CardDragging != null)
            {
                var dragBounds = GetPointerHitArea(e.GetCurrentPoint(null).Position);
                container.CardDraggingEventArgs.Bounds = dragBounds;
                CardDragging(this, container.CardDraggingEventArgs);
            }
        }

        private async Task OnPointerUpAsync(PointerRoutedEventArgs e)
        {
            // The id is dropped first, before any early return.
            _pressedPointers.Remove(e.Pointer.PointerId);
            if (!CanManipulating)
                return;
            e.Handled = true;
            CardFrameDraggingContainer container;
            // No container means the pointer held only a view reference, a desktop touch or an
            // extra finger on a held card, so it is simply released and forgotten.
            if (!_draggingManager.TryGetContainer(e.Pointer, out container))
            {
                // 操作フレーム外でポインターリリースとなった。
                _draggingManager.RemoveViewReference(e.Pointer);
                ReleasePointerCapture(e.Pointer);
                return;
            }
            // The container is removed and capture released before any await, so events that
            // arrive meanwhile, including a capture-lost event caused by the release, find no
            // container for this pointer.
            _draggingManager.RemoveContainer(e.Pointer);
            ReleasePointerCapture(e.Pointer);
            IsCardDragging = _draggingManager.AnyViewDragging;
            switch (container.DraggingItem)
            {
                case DesktopPointingItem.Card:
                    // A tap on a card opens it for editing; a drag goes on to the drop logic.
                    if (container.IsTapped)
                    {
                        RunEditCardFrameCommand(container.DraggingView);
                    }
                    else
                    {
                        await EndCardDraggingAsync(e, container);
                    }
                    break;
                case DesktopPointingItem.GroupGrip:
                    if (container.IsTapped)
                    {
                        var gripCard = container.DraggingView;
                        BringToFront(gripCard);

                        // タップしたグリップがトグルボタンでもある
                        if (gripCard.NodeState == NodeState.TopOfFoldedGroup || gripCard.NodeState == NodeState.TopOfFoldedGroupAndConnectingToGroup)
                        {
                            // A tap on a folded top unfolds the group and a tap on an unfolded top
                            // folds it; other states only come to front.
                            gripCard.UnfoldGroupView();
                        }
                        else if (gripCard.NodeState == NodeState.TopOfGroup)
                        {
                            gripCard.FoldGroupView();
                        }

                        // After the toggle, every card of the group below the grip leaves the
                        // auto-layout rows; the grip's own card keeps its place.
                        foreach (var view in gripCard.EnumerateUntilEndOfGroupView().Skip(1))
                        {
                            _layoutService.Remove(view);
                        }
                        UpdateDesktop();
                    }
                    else
                    {
                        await EndGroupGripDraggingAsync(e, container);
                    }
                    break;
                case DesktopPointingItem.Connector:
                    EndConnectorDragging(e, container);
                    break;
            }
        }

        private void EndConnectorDragging(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            container.DraggingView.HideConnector();
            // The first grip or card under the release point that accepts the connection wins;
            // UpdateDesktop runs even when nothing connected.
            foreach (var pointingElement in EnumeratePointingElements(e))
            {
                var gripView = pointingElement as CardGroupGripView;
                if (gripView != null && container.DraggingView.TryConnectTo(gripView))
                {
                    _cardConnectionPortUpdater.UpdatePortsInSeries(container.DraggingView);
                    break;
                }
                var frameView = pointingElement as CardFrameView;
                if (frameView != null && container.DraggingView.TryConnectTo(frameView))
                {
                    // A folded card joining a target whose socket is not marked as a different
                    // group takes the target out of the auto-layout rows.
                    if (container.DraggingView.ViewModel.IsFolded && !frameView.ViewModel.Socket.AsDifferentGroup)
                    {
                        _layoutService.Remove(frameView);
                    }
                    _cardConnectionPortUpdater.UpdatePortsInSeries(container.DraggingView);
                    break;
                }
            }
            UpdateDesktop();
        }

        /// <summary>
        /// Pairs the drop handler's Result with its EntranceSpot key.
        /// </summary>
        private sealed class CardDropResultContainer
        {
            public CardDropResultContainer(CardDropHandleResult dropResult, string entranceKey)
            {
                DropResult = dropResult;
                EntranceKey = entranceKey;
            }

            public CardDropHandleResult DropResult { get; }

            public string EntranceKey { get; }
        }

        private async Task<CardDropResultContainer> NotifyGroupGripDropAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container, List<CardFrameView> groupViews, List<CardFrameView> chainViews)
        {
            // Without subscribers a drop counts as Unhandled with an empty key.
            if (CardDrop == null)
                return new CardDropResultContainer(CardDropHandleResult.Unhandled, String.Empty);

            // The drop area is the pointer square united with the dragged head card's frame in
            // pointer-host coordinates; the event carries the group's and the whole series' view
            // models.
            var dropHitArea = GetPointerHitArea(e.GetCurrentPoint(null).Position);
            var cardBoundsOnPointerHost = DesktopPanel.TransformToVisual(null).TransformBounds(container.DraggingView.FrameBounds);
            dropHitArea.Union(cardBoundsOnPointerHost);

            var groupItems = groupViews.Select(entry => entry.ViewModel).ToList();
            var chainItems = chainViews.Select(entry => entry.ViewModel).ToList();
            var args = new CardDropEventArgs(dropHitArea, groupItems, chainItems);
            // With several subscribers, invoking the delegate returns only the last handler's
            // Task, so only that one is awaited.
            await CardDrop(this, args);
            return new CardDropResultContainer(args.Result, args.EntranceSpot);
        }

        private async Task EndGroupGripDraggingAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            // Grip drags that never moved skip the drop; an Unhandled result leaves the group
            // where it was dropped.
            if (container.IsMoved)
            {
                // Both lists are taken before the await, so they describe the chain as it was at
                // release.
                var groupViews = container.DraggingView.EnumerateUntilEndOfGroupView().ToList();
                var chainViews = container.DraggingView.GetTopOfSeriesView().EnumerateUntilEndOfSeriesView().ToList();

                var result = await NotifyGroupGripDropAsync(e, container, groupViews, chainViews);

                if (result.DropResult == CardDropHandleResult.Handled)
                {
                    SuckAndRetrieveGroupChainViews(container, chainViews, result.EntranceKey);
                }
                else if (result.DropResult == CardDropHandleResult.Cancelled)
                {
                    RollbackGroupGripDragging(container);
                }

                UpdateDesktop();
            }
        }

        private void SuckAndRetrieveGroupChainViews(CardFrameDraggingContainer container, List<CardFrameView> chainViews, string entranceKey)
        {
            // A folded group moves as one card, so it is handled like a single-card drop.
            if (container.DraggingView.ViewModel.IsFolded)
            {
                SuckAndRetrieveCardChainViews(container, chainViews, entranceKey);
                return;
            }
            foreach (var line in chainViews)
            {
                line.ConnectionView.SuspendLineUpdating();
            }
            // The suck target is resolved before the try block, and lines of the whole chain stay
            // suspended until finally.
            var suckPosition = GetSuckPosition(entranceKey, container.DraggingView);
            try
            {
                // The delta leads back to the start: a drag from (100, 100) to (300, 150) gives
                // (-200, -50), so a moving card now at (320, 200) is retrieved to (120, 150),
                // while chain cards outside the group return to where they are now.
                var deltaOnDesktop = Math2D.Subtract(container.DragStartCardPosition, container.DraggingView.ViewModelPosition);
                foreach (var target in chainViews)
                {
                    if (container.MovingViews.Contains(target))
                    {
                        var retrievePosition = Math2D.Add(target.ViewModelPosition, deltaOnDesktop);
                        target.SuckAndRetrieve(suckPosition, retrievePosition);
                        continue;
                    }
                    target.SuckAndRetrieve(suckPosition, target.ViewModelPosition);
                }
                _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView.GetEndOfGroupView());
            }
            finally
            {
                foreach (var line in chainViews)
                {
                    line.ConnectionView.ResumeLineUpdating();
                }
            }
        }

        private void RollbackGroupGripDragging(CardFrameDraggingContainer container)
        {
            // A folded group moved as one card, so it rolls back like one.
            if (container.DraggingView.ViewModel.IsFolded)
            {
                RollbackCardDragging(container);
                return;
            }

            foreach (var movingView in container.MovingViews)
            {
                movingView.ConnectionView.SuspendLineUpdating();
            }
            try
            {
                var reRequest = false;
                // Each moving view is shifted by the head's start-minus-current delta; ports are
                // redone only if some MoveTo reported a move.
                var deltaOnDesktop = Math2D.Subtract(container.DragStartCardPosition, container.DraggingView.ViewModelPosition);
                foreach (var target in container.MovingViews)
                {
                    var cancelPosition = Math2D.Add(target.ViewModelPosition, deltaOnDesktop);
                    if (target.MoveTo(cancelPosition))
                    {
                        reRequest = true;
                    }
                }
                if (reRequest)
                {
                    _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView.GetEndOfGroupView());
                }
            }
            finally
            {
                foreach (var movingView in container.MovingViews)
                {
                    movingView.ConnectionView.ResumeLineUpdating();
                }
            }
        }

        private async Task<CardDropResultContainer> NotifyCardDropAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container, List<CardFrameView> chainViews)
        {
            if (CardDrop == null)
                return new CardDropResultContainer(CardDropHandleResult.Unhandled, String.Empty);

            var dropHitArea = GetPointerHitArea(e.GetCurrentPoint(null).Position);
            IEnumerable<ICardViewModel> affectedItemsOnDrop;
            // Dropping the top of a folded group affects the whole group; any other card affects
            // only itself.
            if (container.DraggingView.NodeState == NodeState.TopOfFoldedGroup || container.DraggingView.NodeState == NodeState.TopOfFoldedGroupAndConnectingToGroup)
            {
                affectedItemsOnDrop = container.DraggingView.ViewModel.GetTopOfGroup().EnumerateUntilEndOfGroup().ToList();
            }
            else
            {
                affectedItemsOnDrop = Enumerable.Repeat(container.DraggingView.ViewModel, 1);
            }
            var chainItems = chainViews.Select(entry => entry.ViewModel).ToList();
            var args = new CardDropEventArgs(dropHitArea, affectedItemsOnDrop, chainItems);
            await CardDrop(this, args);
            return new CardDropResultContainer(args.Result, args.EntranceSpot);
        }

        private async Task EndCardDraggingAsync(PointerRoutedEventArgs e, CardFrameDraggingContainer container)
        {
            // IsDragging is cleared before the drop handler is awaited.
            container.DraggingView.IsDragging = false;
            if (container.IsMoved)
            {
                var chainList = container.DraggingView.GetTopOfSeriesView().EnumerateUntilEndOfSeriesView();
                var chainViews = chainList.ToList();
                var result = await NotifyCardDropAsync(e, container, chainViews);
                // Unhandled drops try to insert the card into a connection line under it, Handled
                // sucks the chain and brings it back, and Cancelled moves the card to its start.
                if (result.DropResult == CardDropHandleResult.Unhandled)
                {
                    InteruptCardIntoHitConnection(container);
                }
                else if (result.DropResult == CardDropHandleResult.Handled)
                {
                    SuckAndRetrieveCardChainViews(container, chainViews, result.EntranceKey);
                }
                else if (result.DropResult == CardDropHandleResult.Cancelled)
                {
                    RollbackCardDragging(container);
                }
                UpdateDesktop();
            }
        }

        private void RollbackCardDragging(CardFrameDraggingContainer container)
        {
            foreach (var line in container.UpdatingConnectionViews)
            {
                line.SuspendLineUpdating();
            }
            try
            {
                // Ports are redone only when MoveTo reports that the card moved.
                if (container.DraggingView.MoveTo(container.DragStartCardPosition))
                {
                    _cardConnectionPortUpdater.UpdatePortsForDragging(container.DraggingView, container.DraggingView);
                }
            }
            finally
            {
                foreach (var line in container.UpdatingConnectionViews)
                {
                    line.ResumeLineUpdating();
                }
            }
        }

        /// <summary>
        /// Used for Handled single-card drops and for folded-group drops.
        /// </summary>
        private void SuckAndRetrieveCardChainViews(CardFrameDraggingContainer container, List<CardFrameView> chainViews, string entranceKey)
        {
            foreach (var line in chainViews)
            {
                line.ConnectionView.SuspendLineUpdating();
            }
            var suckPosition = GetSuckPosition(entranceKey, container.DraggingView);
            try
            {
                foreach (var target in chainViews)
                {
                    // The dragged card returns to where the drag began; the other chain cards
                    // return to where they are now.
                    if (target == container.DraggingView)
                    {
                        target.SuckAndRetrieve(suckPosition, container.DragStartCardPosition);
                        continue;
                    }
                    target.SuckAndRetrieve(suckPosition, target.ViewModelPosition);
                }
                _cardConnectionPortUpdater.UpdatePortsInSeries(container.DraggingView);
            }
            finally
            {
                foreach (var line in chainViews)
                {
                    line.ConnectionView.ResumeLineUpdating();
                }
            }
        }

        private void InteruptCardIntoHitConnection(CardFrameDraggingContainer container)
        {
            // The hit rectangle is the frame shrunk through Inflate by a quarter of the frame size
            // negated, so a 200×100 frame passes (-50, -25); it is then mapped to host coordinates
            // for the hit test.
            var hitBounds = container.DraggingView.FrameBounds.Inflate(container.DraggingView.FrameSize.ToPoint().Multiply(-0.25));
            var hitBoundsOnPointerHost = DesktopPanel.TransformToVisual(null).TransformBounds(hitBounds);
            var dropTarget = VisualTreeHelper.FindElementsInHostCoordinates(hitBoundsOnPointerHost, DesktopPanel);
            foreach (var element in dropTarget)
            {
                var lineView = element as CardConnectionView;
                if (lineView != null)
                {
                    // The first line that accepts the insertion ends the search; lines that refuse
                    // are passed over.
                    CardFrameView prevView;
                    if (container.DraggingView.TryInterruptInto(lineView, out prevView))
                        return;
                }
            }
        }

        private Point GetSuckPosition(string entranceKey, CardFrameView view)
        {
            // Centre of the named entrance element in panel coordinates; a key with no element, or
            // no entry at all, falls back to the card's own model position.
            var entry = EntranceSpots.FirstOrDefault(e => string.Equals(e.EntranceKey, entranceKey));
            if (entry != null)
            {
                var element = FindName(entry.TargetName) as UIElement;
                if (element != null)
                {
                    return element.TransformToVisual(DesktopPanel).TransformPoint(new Point(element.RenderSize.Width / 2, element.RenderSize.Height / 2));
                }
                return view.ViewModelPosition; // Obsoleted EntranceKey. Suck to self position.
            }
            return view.ViewModelPosition; // 吸われなかった場合
        }

        /// <summary>
        /// Release, cancel and capture loss all end the pointer the same way; these handlers are
        /// async void, so exceptions from the awaited work are logged here.
        /// </summary>
        protected async override void OnPointerReleased(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerReleased(e);
                await OnPointerUpAsync(e);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        protected async override void OnPointerCanceled(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerCanceled(e);
                await OnPointerUpAsync(e);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        /// <summary>
        /// If capture loss follows a release, the container is already gone and only the view
        /// reference is cleared.
        /// </summary>
        protected async override void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            try
            {
                base.OnPointerCaptureLost(e);
                await OnPointerUpAsync(e);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        #endregion
    }
}
