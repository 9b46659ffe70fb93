/*
 * Positions and animates one card frame on a desktop, and draws the link from it to the next card
 * or group. The view model in DataContext supplies position, node state and connections. Bindings
 * and a position monitor push those changes into visual states and into SetFrameLeftTop, which
 * drives the PositioningStates storyboards. Most update methods do nothing until the card is
 * loaded, its template is applied, its frame border has a size and a view model is present, so the
 * work is run again from Loaded, SizeChanged and data context changes. Neighbouring frames are
 * found through Owner, and a bound destination frame reports its outlet point through
 * PrevOutletPositionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Animation;
using DravoNia.Foundation;
using DravoNia.Annotations;
using DravoNia.Series;

namespace DravoNia.UI.Desktop
{
    // OnApplyTemplate casts these parts directly and uses them at once, so a template without
    // FrameBorder, GroupGripView or ConnectorRollView throws there. It also needs a Root element
    // whose PositioningStates group has both position states and at least one transition.
    [TemplatePart(Name = "FrameBorder",             Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "GroupGripView",           Type = typeof(CardGroupGripView))]
    [TemplatePart(Name = "ConnectorRollView",       Type = typeof(CardConnectorRollView))]

    [TemplateVisualState(GroupName = "CardStates",  Name = "Unconnected")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "Folded")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "ConnectingToGroup")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "TopOfGroup")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "TopOfFoldedGroup")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "TopOfFoldedGroupAndConnectingToGroup")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "InGroup")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "EndOfGroup")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "EndOfGroupAndConnectingToGroup")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "Isolated")]
    [TemplateVisualState(GroupName = "CardStates",  Name = "IsolatedAndConnectingToGroup")]

    [TemplateVisualState(GroupName = "DragStates",      Name = "NotDragging")]
    [TemplateVisualState(GroupName = "DragStates",      Name = "Dragging")]

    [TemplateVisualState(GroupName = "PositioningStates",   Name = "PositionUpdating")]
    [TemplateVisualState(GroupName = "PositioningStates",   Name = "PositionDecided")]
    public sealed partial class CardFrameView : ContentControl, IDraggingItem
    {
        // ----------------------------------------------------------------
        //  Properties and Events
        // ----------------------------------------------------------------

        #region

        // Content transition

        static void OnInTransitionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CardFrameView)?.OnInTransitionChanged();
        }
        // While a move animates, the link line is collapsed. When the transition ends, the moving
        // flag is cleared, a group top that may be waiting is notified, and the link and both port
        // points are recomputed for the final place.
        private void OnInTransitionChanged()
        {
            if (InTransition)
            {
                ConnectionView.Visibility = Visibility.Collapsed;
            }
            else
            {
                _isTransitioning = false;

                if (ViewModel != null)
                {
                    // Only a card with no connector, or one whose connector goes to a different
                    // group, ends the wait; cards linked inside the same group do not notify. The
                    // group top then clears its WaitTransitionUsage and reapplies its states.
                    if (ViewModel.Connector == null || ViewModel.Connector.AsDifferentGroup)
                    {
                        GetTopOfGroupView()?.NotifyEndTransition();
                    }
                }

                UpdateConnectionView();
                UpdateNextSourcePosition();
                UpdatePrevOutletPosition();
            }
        }
        public bool InTransition
        {
            get { return (bool)GetValue(InTransitionProperty); }
            set { SetValue(InTransitionProperty, value); }
        }
        public static readonly DependencyProperty InTransitionProperty =
            DependencyProperty.Register(
                "InTransition", typeof (bool), typeof (CardFrameView),
                new PropertyMetadata(false, OnInTransitionPropertyChanged));

        // Animates from the current translation to toPosition. PositionUpdating is entered first
        // without transitions, with its key frames set to the current translation, so the frame is
        // pinned where it is. Entering PositionDecided with transitions then plays the template
        // transition over duration, and that transition's Completed event clears InTransition. The
        // PositionDecided key frames hold the target once the transition is over.
        private void SetFrameLeftTop(Point toPosition, TimeSpan duration)
        {
            if (!_isTemplateAvailable) { return; }

            // These key frames and transition animations are the objects taken from the template
            // in OnApplyTemplate; changing their values here changes what the next state change
            // plays.
            _positionUpdatingAnimationX.KeyFrames[0].Value = _currentTranslation.X;
            _positionUpdatingAnimationY.KeyFrames[0].Value = _currentTranslation.Y;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            var durationX = new Duration(duration);

            _positionDecidedTransitionAnimationX.Duration = durationX;
            _positionDecidedTransitionAnimationY.Duration = durationX;
            _positionDecidedTransitionAnimationX.From = _currentTranslation.X;
            _positionDecidedTransitionAnimationY.From = _currentTranslation.Y;
            _positionDecidedTransitionAnimationX.To = toPosition.X;
            _positionDecidedTransitionAnimationY.To = toPosition.Y;

            _positionDecidedAnimationX.KeyFrames[0].Value = toPosition.X;
            _positionDecidedAnimationY.KeyFrames[0].Value = toPosition.Y;

            // _currentTranslation is the start point of the next move, so it is set to the target
            // now, not when the animation ends. A move started before this one finishes begins
            // from this target.
            _currentTranslation = toPosition;
            // This stays set until InTransition turns false, when the transition's storyboard
            // completes. While it is set, ConnectViewToCard and ConnectViewToGroup do not make the
            // connection visible.
            _isTransitioning = true;
            InTransition = true;
            VisualStateManager.GoToState(this, "PositionDecided", true);
        }
        // Works like the two-argument overload, except that the transition starts at fromPosition
        // instead of the current translation, so an entering or unfolding card can fly in from
        // another point.
        private void SetFrameLeftTop(Point fromPosition, Point toPosition, TimeSpan duration)
        {
            if (!_isTemplateAvailable) { return; }

            _positionUpdatingAnimationX.KeyFrames[0].Value = _currentTranslation.X;
            _positionUpdatingAnimationY.KeyFrames[0].Value = _currentTranslation.Y;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            var durationX = new Duration(duration);

            _positionDecidedTransitionAnimationX.Duration = durationX;
            _positionDecidedTransitionAnimationY.Duration = durationX;
            _positionDecidedTransitionAnimationX.From = fromPosition.X;
            _positionDecidedTransitionAnimationY.From = fromPosition.Y;
            _positionDecidedTransitionAnimationX.To = toPosition.X;
            _positionDecidedTransitionAnimationY.To = toPosition.Y;

            _positionDecidedAnimationX.KeyFrames[0].Value = toPosition.X;
            _positionDecidedAnimationY.KeyFrames[0].Value = toPosition.Y;

            _currentTranslation = toPosition;
            _isTransitioning = true;
            InTransition = true;
            VisualStateManager.GoToState(this, "PositionDecided", true);
        }
        // Moves the frame at once. Both state changes pass false for useTransitions, so no
        // animation runs; a transition that was running is cut short, so it ends here.
        private void SetFrameLeftTop(Point targetPosition)
        {
            if (!_isTemplateAvailable) { return; }

            _positionUpdatingAnimationX.KeyFrames[0].Value = _currentTranslation.X;
            _positionUpdatingAnimationY.KeyFrames[0].Value = _currentTranslation.Y;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            _positionDecidedAnimationX.KeyFrames[0].Value = targetPosition.X;
            _positionDecidedAnimationY.KeyFrames[0].Value = targetPosition.Y;

            // If a transition was in progress, clearing InTransition fires OnInTransitionChanged,
            // which shows the link and recomputes it at the new place. If it was already false, no
            // callback fires.
            _currentTranslation = targetPosition;
            VisualStateManager.GoToState(this, "PositionDecided", false);
            InTransition = false;
        }
        // The position transition has run to its end.
        private void PositionDecidedTransition_Completed(object sender, object e)
        {
            InTransition = false;
        }

        // Bound one-way to the view model's DisplayLabel while a view model is set, and cleared
        // when the view model is removed.
        public bool DisplayLabel
        {
            get { return (bool)GetValue(DisplayLabelProperty); }
            set { SetValue(DisplayLabelProperty, value); }
        }
        public static readonly DependencyProperty DisplayLabelProperty =
            DependencyProperty.Register(
                "DisplayLabel", typeof(bool), typeof(CardFrameView),
                new PropertyMetadata(false)
                );

        // Bound one-way to the view model's Label while a view model is set, and cleared when the
        // view model is removed.
        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                "Label", typeof (string), typeof (CardFrameView),
                new PropertyMetadata(null)
                );

        // Only ShowConnector and HideConnector set this: it is false while the connector is shown
        // and true again after it is hidden.
        public bool IsVisibleRollView
        {
            get { return (bool) GetValue(IsVisibleRollViewProperty); }
            private set { SetValue(IsVisibleRollViewProperty, value); }
        }
        public static readonly DependencyProperty IsVisibleRollViewProperty =
            DependencyProperty.Register(
                "IsVisibleRollView", typeof(bool), typeof(CardFrameView),
                new PropertyMetadata(true)
                );

        // The old value is unboxed as a nullable so the comparison still works if OldValue is
        // null. Equal values return early, so the visual state is entered again only on a real
        // change.
        static void OnIsDraggingStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool newValue = (bool)e.NewValue;
            bool? oldValue = (bool?)e.OldValue;
            if (newValue == oldValue) { return; }

            (d as CardFrameView)?.UpdateDraggingState();
        }
        // Before the template is applied there are no states to go to. OnApplyTemplate calls this
        // again once they exist, so a drag flag set earlier still takes effect.
        private void UpdateDraggingState()
        {
            if (!_isTemplateAvailable) { return; }
            VisualStateManager.GoToState(this, IsDragging ? "Dragging" : "NotDragging", true);
        }
        public bool IsDragging
        {
            get { return (bool) GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register(
                "IsDragging", typeof(bool), typeof(CardFrameView),
                new PropertyMetadata(false, OnIsDraggingStateChanged)
                );

        // A null new value is ignored. A first value with no old value applies all view states at
        // once without transitions. The same state again only refreshes the link and port points.
        // A different state goes through the two-state overload, which can animate folding and
        // unfolding.
        static void OnNodeStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cardFrameView = d as CardFrameView;
            if (cardFrameView == null) { return; }

            if (e.NewValue == null) { return; }
            var newState = (NodeState)e.NewValue;

            if (e.OldValue != null)
            {
                var oldState = (NodeState)e.OldValue;
                if (oldState == newState)
                {
                    cardFrameView.UpdateConnectionView();
                    cardFrameView.UpdateNextSourcePosition();
                    cardFrameView.UpdatePrevOutletPosition();
                }
                else
                {
                    cardFrameView.UpdateViewStates(oldState, newState);
                }
            }
            else
            {
                cardFrameView.UpdateViewStates();
            }
        }
        // The value normally comes from the one-way binding to the view model's State set in
        // UpdateDataContextBinding. It is set locally only after that binding has been cleared.
        public NodeState NodeState
        {
            get { return (NodeState) GetValue(NodeStateProperty); }
            private set { SetValue(NodeStateProperty, value); }
        }
        public static readonly DependencyProperty NodeStateProperty =
            DependencyProperty.Register(
                "NodeState", typeof (NodeState), typeof (CardFrameView), 
                new PropertyMetadata(NodeState.Unconnected, OnNodeStateChanged)
                );

        // Puts the connector's source at the frame's top-right corner. For example, a frame with
        // left-top (100, 40) and size 200 by 120 gives the source (300, 40). The roll view is
        // hidden while the connector shows.
        public void ShowConnector()
        {
            var frameBounds = FrameBounds;
            ConnectorView.SetSourcePosition(new Point(frameBounds.Right, frameBounds.Top));
            ConnectorView.Visibility = Visibility.Visible;
            IsVisibleRollView = false;
        }
        public void HideConnector()
        {
            ConnectorView.Visibility = Visibility.Collapsed;
            IsVisibleRollView = true;
        }

        // Makes position the card's centre. Returns false without moving when there is no view
        // model, or when the new position is within Math2D.Epsilon of the current one on both
        // axes. Otherwise the frame jumps there without animation. For example, centre (300, 200)
        // with a 200 by 120 frame gives left-top (200, 140).
        public bool MoveTo(Point position)
        {
            if (!SetViewModelPosition(position)) { return false; }

            var frameSize = FrameSize;

            double left = position.X - frameSize.Width * 0.5;
            double top = position.Y - frameSize.Height * 0.5;
            SetFrameLeftTop(new Point(left, top));

            UpdatePrevOutletPosition();
            UpdateNextSourcePosition();
            // A connector being dragged from this card keeps its source on the new top-right
            // corner.
            if (ConnectorView.Visibility == Visibility.Visible)
            {
                var frameBounds = FrameBounds;
                ConnectorView.SetSourcePosition(new Point(frameBounds.Right, frameBounds.Top));
            }

            return true;
        }

        /// <summary>
        ///  Card が吸い込まれる際の平行移動を取得・設定する
        /// </summary>
        public Point SuckTranslation
        {
            get { return (Point)GetValue(SuckTranslationProperty); }
            private set { SetValue(SuckTranslationProperty, value); }
        }
        // Set only by SuckAndRetrieve, from exitPosition and the card's centre before it moves.
        public static readonly DependencyProperty SuckTranslationProperty =
            DependencyProperty.Register(
                "SuckTranslation", typeof(Point), typeof(CardFrameView),
                new PropertyMetadata(default(Point))
                );
    
        /// <summary>
        ///  Card が吸い込様としているかどうかを取得・設定する
        /// </summary>
        public bool IsSucked
        {
            get { return (bool)GetValue(IsSuckedProperty); }
            set { SetValue(IsSuckedProperty, value); }
        }
        public static readonly DependencyProperty IsSuckedProperty =
            DependencyProperty.Register(
                "IsSucked", typeof (bool), typeof (CardFrameView),
                new PropertyMetadata(false)
                );

        /// <summary>
        ///  指定位置に吸い込まれるように格納する
        /// </summary>
        /// <param name="exitPosition"> 開始座標 </param>
        /// <param name="retrievePosition"> 格納位置 </param>
        public void SuckAndRetrieve(Point exitPosition, Point retrievePosition)
        {
            // The offset is taken before the view model moves, so it is measured from the place
            // the card starts at.
            SuckTranslation = Math2D.Subtract(exitPosition, ViewModelPosition);

            if (SuckStoryboard != null)
            {
                // IsSucked makes UpdateConnectionView drop the link for the whole animation. The
                // view model moves to retrievePosition at once, but the frame is not placed there
                // until the storyboard completes.
                IsSucked = true;
                UpdateConnectionView();

                SetViewModelPosition(retrievePosition);

                // The Completed handler removes itself when the run finishes.
                this.SuckStoryboard.Completed += this.SuckStoryboard_Completed;
                this.SuckStoryboard.Begin();
            }
            else
            {
                // With no SuckStoryboard in the template, the card jumps straight to the retrieved
                // position.
                MoveTo(retrievePosition);
            }
        }

        // The sucked frame settles on the retrieved position, and its link is shown again.
        private void SuckStoryboard_Completed(object sender, object e)
        {
            SuckStoryboard.Completed -= SuckStoryboard_Completed;
            // Stopping the storyboard lets go of its held end value, so the card is shown again.
            SuckStoryboard.Stop();
            IsSucked = false;
            // The frame is placed at the retrieved position already stored in the view model, and
            // the link, dropped while IsSucked was true, is rebuilt.
            SetFrameLeftTop(ViewModelLeftTop);
            UpdateConnectionView();
        }

        // Returns true only when a view model exists and the new position differs by at least
        // Math2D.Epsilon on X or Y. MoveTo uses the result to skip layout work when nothing moved.
        public bool SetViewModelPosition(Point position)
        {
            if (ViewModel == null) { return false; }

            var currentPosition = ViewModel.Position;
            if (Math.Abs(currentPosition.X - position.X) < Math2D.Epsilon && Math.Abs(currentPosition.Y - position.Y) < Math2D.Epsilon)
            {
                return false;
            }

            ViewModel.SetPositionWithoutNotification(position);
            return true;
        }
        #endregion
        
        // ================================================================
        //  Sub Controls
        // ================================================================
        #region

        FrameworkElement FrameBorder { get; set; }
        // Taken from the template in OnApplyTemplate, and each gets this frame as its Owner.
        CardGroupGripView GroupGripView { get; set; }
        CardConnectorRollView ConnectorRollView { get; set; }
        // May be null when the template has no SuckStoryboard; SuckAndRetrieve then moves the card
        // without animation.
        Storyboard SuckStoryboard { get; set; }

        // Created once in the constructor and never replaced.
        [NotNull]
        public CardConnectionView ConnectionView { get; }
        [NotNull]
        public CardConnectorView ConnectorView { get; }

        #endregion

        // ================================================================
        //  Layout properties
        // ================================================================
        #region Layout properties

        public ICardViewModel ViewModel
        {
            // A DataContext that is not an ICardViewModel counts as no view model, and most
            // methods then return early.
            get { return DataContext as ICardViewModel; }
        }
        public Point ViewModelPosition
        {
            get
            {
                return ViewModel == null ? new Point(0, 0) : ViewModel.Position;
            }
        }
        // Left-top corner of a frame centred on the view model position. For example, centre (300,
        // 200) and a 200 by 120 frame give (200, 140). With no view model the centre is (0, 0).
        public Point ViewModelLeftTop
        {
            get
            {
                var position = ViewModelPosition;
                var frameSize = FrameSize;
                return new Point(position.X - frameSize.Width * 0.5, position.Y - frameSize.Height * 0.5);
            }
        }
        // Size used before the border has rendered: the content size fitted within the desktop
        // area by Math2D.FitWithinArea. Zero when there is no view model.
        Size EstimatedFrameSize
        {
            get
            {
                var viewModel = ViewModel;
                if (viewModel == null) { return new Size(0, 0); }
                return Math2D.FitWithinArea(viewModel.DesktopArea, viewModel.ContentSize);
            }
        }

        public void SetViewSize(Size size)
        {
            var viewModel = ViewModel;
            if (viewModel == null) { return; }
            viewModel.ViewSize = size;
        }

        // Uses the border's rendered size once the template exists and SizeChanged has fired;
        // before that it uses the estimate. Positions worked out early can therefore shift, and
        // FrameBorder_SizeChanged places the frame again when the real size arrives.
        public Size FrameSize
        {
            get { return _isTemplateAvailable && IsSizeAvailable ? FrameBorder.SafeGetRenderSize() : EstimatedFrameSize; }
        }
        public Rect FrameBounds
        {
            get { return new Rect(ViewModelLeftTop, FrameSize); }
        }
        // A fixed 34.5 square placed 50 to the left of the frame and centred on its height. For
        // example, frame bounds at (200, 140) with height 120 give a grip rect at (150, 182.75) of
        // size 34.5 by 34.5.
        public Rect GripBounds
        {
            get
            {
                var frameBounds = FrameBounds;
                var left = frameBounds.Left - 50.0;
                var top = frameBounds.Top + frameBounds.Height * 0.5 - 34.5*0.5;
                return new Rect(left, top, 34.5, 34.5);
            }
        }
        // Same size as the frame, moved 5 right and 5 down. FoldingToUnder moves folded cards to
        // the centre of this rect on their group top.
        public Rect UnderFrameBounds
        {
            get
            {
                var frameBounds = FrameBounds;
                return new Rect(
                    frameBounds.X + 5.0, frameBounds.Y + 5.0,
                    frameBounds.Width, frameBounds.Height);
            }
        }

        // Maps view models to frame views. While it is null, neighbour lookups return null and the
        // connect methods drop the link.
        public IDesktopView Owner { get; set; }
        // Becomes true on the first SizeChanged of the frame border and is never set back to
        // false.
        public bool IsSizeAvailable { get; private set; }

        public PortLocation NextSourcePort
        {
            get { return _nextSourcePort; }
        }
        // A new port moves the link's source point at once; setting the same port does nothing.
        public void SetNextSourcePort(PortLocation port)
        {
            if (_nextSourcePort == port) { return; }
            _nextSourcePort = port;
            UpdateNextSourcePosition();
        }

        public PortLocation PrevOutletPort
        {
            get { return _prevOutletPort; }
        }
        // A new port recomputes the outlet point and raises PrevOutletPositionChanged, which moves
        // the end of any link bound to this card. Setting the same port does nothing.
        public void SetPrevOutletPort(PortLocation port)
        {
            if (_prevOutletPort == port) { return; }
            _prevOutletPort = port;
            UpdatePrevOutletPosition();
        }
        // Point where an incoming link ends. A previous card's link reads it directly or on
        // PrevOutletPositionChanged.
        Point PrevOutletPosition { get; set; }

        // Tracks the view model's Position through a binding, so position changes made elsewhere
        // place the frame again.
        private readonly DependencyPropertyReference _viewModelPositionMonitor;

        #endregion

        // ================================================================
        //  Initialize / Dispose etc.
        // ================================================================
        #region Initialize / Dispose etc.

        public CardFrameView()
        {
            // DefaultStyleKey selects the default style for this type, so its template can be
            // applied.
            DefaultStyleKey = typeof(CardFrameView);
            // The link and the connector live on the desktop panel beside the card, and are shown
            // only once a link is made or the connector is dragged.
            ConnectionView = new CardConnectionView { Owner = this, Visibility = Visibility.Collapsed };
            ConnectorView = new CardConnectorView { Visibility = Visibility.Collapsed };
            _viewModelPositionMonitor = new DependencyPropertyReference();
            // Handlers are attached once here. The position monitor is bound again on each data
            // context change; it is not created again.
            _viewModelPositionMonitor.PropertyChanged += _viewModelPositionMonitor_PropertyChanged;
            DataContextChanged += CardFrameView_DataContextChanged;
            Loaded += CardFrameView_Loaded;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            FrameBorder = (FrameworkElement) GetTemplateChild("FrameBorder");
            FrameBorder.SizeChanged += FrameBorder_SizeChanged;

            GroupGripView = (CardGroupGripView) GetTemplateChild("GroupGripView");
            GroupGripView.Owner = this;

            ConnectorRollView = (CardConnectorRollView) GetTemplateChild("ConnectorRollView");
            ConnectorRollView.Owner = this;

            SuckStoryboard = (Storyboard)this.GetTemplateChild("SuckStoryboard");

            // Get PositionStates in StateMap.
            var stateGroups = VisualStateManager.GetVisualStateGroups((FrameworkElement)GetTemplateChild("Root"));
            // ToDictionary throws if two groups, or two states in the group, share a name.
            var stateMap = stateGroups.ToDictionary(entry => entry.Name);
            var groupStates = stateMap["PositioningStates"];
            var stateGroup = groupStates.States.ToDictionary(entry => entry.Name);
            
            var positionUpdatingState = stateGroup["PositionUpdating"];
            // Child order in the storyboards matters: children 0 and 1 animate X and Y in both
            // position states.
            _positionUpdatingAnimationX = (DoubleAnimationUsingKeyFrames)positionUpdatingState.Storyboard.Children[0];
            _positionUpdatingAnimationY = (DoubleAnimationUsingKeyFrames)positionUpdatingState.Storyboard.Children[1];

            var positionDecidedState = stateGroup["PositionDecided"];
            _positionDecidedAnimationX = (DoubleAnimationUsingKeyFrames)positionDecidedState.Storyboard.Children[0];
            _positionDecidedAnimationY = (DoubleAnimationUsingKeyFrames)positionDecidedState.Storyboard.Children[1];

            // Only the first transition of the group is used. Its children 1 and 2 are the X and Y
            // animations that SetFrameLeftTop retargets, and its Completed event is what ends
            // InTransition.
            var defaultTransition = groupStates.Transitions[0];
            defaultTransition.Storyboard.Completed += PositionDecidedTransition_Completed;
            _positionDecidedTransitionAnimationX = (DoubleAnimation)defaultTransition.Storyboard.Children[1];
            _positionDecidedTransitionAnimationY = (DoubleAnimation)defaultTransition.Storyboard.Children[2];

            // Set last, so any guard that checks _isTemplateAvailable finds every animation field
            // filled.
            _isTemplateAvailable = true;
            UpdateDraggingState();
        }
        // The first real size lets FrameSize use the border, so the frame is placed again around
        // the view model centre and states are applied again. Nothing happens before Loaded.
        void FrameBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IsSizeAvailable = true;
            if (!_isLoaded || !_isTemplateAvailable || !IsSizeAvailable || ViewModel == null) { return; }
            SetFrameLeftTop(ViewModelLeftTop);
            UpdateViewStates();
        }

        // _isTransitioning keeps the link hidden from the start of a move until InTransition turns
        // false. _currentTranslation is the last target given to SetFrameLeftTop.
        private bool _isTransitioning;
        private Point _currentTranslation;

        private void CardFrameView_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            UpdateDataContextBinding();
        }
        // True while the bindings are being swapped, so that HandleFoldingTransition skips folding
        // moves for state changes caused by the new view model.
        private bool _dataContextChanging;
        void UpdateDataContextBinding()
        {
            _dataContextChanging = true;
            try
            {
                var viewModel = DataContext as ICardViewModel;
                if (viewModel != null)
                {
                    // The bindings are one-way, so the view model drives these properties.
                    // SetBinding replaces the earlier binding to the previous view model.
                    this.SetBinding(NodeStateProperty, new Binding { Source = viewModel, Path = new PropertyPath("State"), Mode = BindingMode.OneWay });
                    this.SetBinding(DisplayLabelProperty, new Binding { Source = viewModel, Path = new PropertyPath("DisplayLabel"), Mode = BindingMode.OneWay });
                    this.SetBinding(LabelProperty, new Binding { Source = viewModel, Path = new PropertyPath("Label"), Mode = BindingMode.OneWay });
                    _viewModelPositionMonitor.Subscribe(new Binding { Source = viewModel, Path = new PropertyPath("Position") });
                    // Applies the states at once without transitions; this does nothing until the
                    // card is loaded and sized.
                    UpdateViewStates();
                }
                else
                {
                    // Drops the previous view model's values and stops tracking its position.
                    this.SafeClearValue(NodeStateProperty);
                    this.SafeClearValue(DisplayLabelProperty);
                    this.SafeClearValue(LabelProperty);
                    _viewModelPositionMonitor.Unsubscribe();
                    // Set after clearing so that the state change callback still fires with
                    // Unconnected.
                    NodeState = NodeState.Unconnected;
                }
            }
            finally
            {
                // Reset in finally so that an exception while swapping does not leave folding
                // moves turned off.
                _dataContextChanging = false;
            }
        }

        private bool _isTemplateAvailable;
        private bool _isLoaded;
        // Loaded can fire more than once; only the first one places the card on the desktop.
        private void CardFrameView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) { return; }

            _isLoaded = true;
            PutOnDesktop();
        }
        // Applies this card's states, then has the visible previous and next cards rebuild their
        // links and port points, so their lines reach this card's ports.
        void PutOnDesktop()
        {
            if (ViewModel == null) { return; }

            UpdateViewStates();

            var prevView = GetVisiblePrevView();
            if (prevView != null)
            {
                prevView.UpdateConnectionView();
                prevView.UpdateNextSourcePosition();
            }

            var nextView = GetVisibleNextView();
            if (nextView != null)
            {
                nextView.UpdateConnectionView();
                nextView.UpdatePrevOutletPosition();
            }

            // Each case uses up the entrance transition by setting it to None; ConnectViewToCard
            // and ConnectViewToGroup keep the link hidden until it is None. Tradisional, Receive
            // and CopyEffect all fly in over 1000 ms from a frame placed around EntrancePoint; any
            // other value places the frame directly.
            switch (ViewModel.EntranceTransition)
            {
                default:
                    SetFrameLeftTop(ViewModelLeftTop);
                    ViewModel.EntranceTransition = CardEntranceTransition.None;
                    break;
                case CardEntranceTransition.Tradisional:
                    SetFrameLeftTop(
                        ViewModel.EntrancePoint.Subtract(FrameSize.ToPoint().Multiply(0.5)), ViewModelLeftTop, 
                        TimeSpan.FromMilliseconds(1000));
                    ViewModel.EntranceTransition = CardEntranceTransition.None;
                    break;
                case CardEntranceTransition.Receive:
                    SetFrameLeftTop(
                        ViewModel.EntrancePoint.Subtract(FrameSize.ToPoint().Multiply(0.5)), ViewModelLeftTop,
                        TimeSpan.FromMilliseconds(1000));
                    ViewModel.EntranceTransition = CardEntranceTransition.None;
                    break;
                case CardEntranceTransition.CopyEffect:
                    SetFrameLeftTop(
                        ViewModel.EntrancePoint.Subtract(FrameSize.ToPoint().Multiply(0.5)), ViewModelLeftTop,
                        TimeSpan.FromMilliseconds(1000));
                    ViewModel.EntranceTransition = CardEntranceTransition.None;
                    break;
            }
        }

        // Runs when the view model position changes. The frame jumps to the new place without
        // animation, and both port points follow.
        private void _viewModelPositionMonitor_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!_isLoaded || !_isTemplateAvailable || !IsSizeAvailable || ViewModel == null) { return; }
            SetFrameLeftTop(ViewModelLeftTop);
            UpdatePrevOutletPosition();
            UpdateNextSourcePosition();
        }

        #endregion

        #region 

        // Maps a port to a point on the rect by scaling half the width and height by the port's
        // unit normal from the centre. For example, a unit normal of (1, 0) on rect (100, 40, 200,
        // 120) gives (300, 100), the middle of the right edge.
        static Point GetPortPosition(Rect cardBounds, PortLocation portLocation)
        {
            var unitPosition = portLocation.ToUnitNormal();
            var hw = cardBounds.Width * 0.5;
            var hh = cardBounds.Height * 0.5;
            var x = cardBounds.X + hw + hw * unitPosition.X;
            var y = cardBounds.Y + hh + hh * unitPosition.Y;
            return new Point(x, y);
        }
        // Empty bounds give (0, 0) instead of a computed point.
        public Point GetCandidatePortPosition(PortLocation portLocation, bool isGrip = false)
        {
            if (isGrip)
            {
                var gripBounds = GripBounds;
                if (gripBounds.IsEmpty) { return new Point(0, 0); }
                return GetPortPosition(gripBounds, portLocation);
            }
            else
            {
                var frameBounds = FrameBounds;
                if (frameBounds.IsEmpty) { return new Point(0, 0); }
                return GetPortPosition(frameBounds, portLocation);
            }
        }
        // Sets where this card's outgoing link starts. Does nothing while the link is hidden or
        // the card has no connector.
        private void UpdateNextSourcePosition()
        {
            if (!_isLoaded || !_isTemplateAvailable || !IsSizeAvailable || ViewModel == null) { return; }
            if (ConnectionView.Visibility != Visibility.Visible) { return; }

            if (ViewModel.Connector == null) { return; }

            var state = NodeState;
            // A folded group top draws its link from a rect that spans the top frame and the card
            // under it: X and width from UnderFrameBounds, Y and height from the frame. A right
            // port therefore sits 5 further right than on the top frame alone.
            if (state == NodeState.TopOfFoldedGroup || state == NodeState.TopOfFoldedGroupAndConnectingToGroup)
            {
                if (_nextSourcePort == PortLocation.Right || _nextSourcePort == PortLocation.Bottom)
                {
                    var frameBounds = FrameBounds;
                    if (frameBounds.IsEmpty) { return; }
                    var underFrameBounds = UnderFrameBounds;
                    if (underFrameBounds.IsEmpty) { return; }
                    var kitFrameBounds = new Rect(
                        underFrameBounds.X, frameBounds.Y,
                        underFrameBounds.Width, frameBounds.Height);
                    if (kitFrameBounds.IsEmpty) { return; }
                    ConnectionView.SetSourcePosition(_nextSourcePort, GetPortPosition(kitFrameBounds, _nextSourcePort));
                    return;
                }
            }

            var cardBounds = FrameBounds;
            if (cardBounds.IsEmpty) { return; }
            // While the wait is UnfoldingGroup, the port saved in UnfoldGroupView is used instead
            // of the current one.
            if (_waitTransitionUsage == WaitTransitionUsage.UnfoldingGroup)
            {
                ConnectionView.SetSourcePosition(_unfoldingNextSourcePort, GetPortPosition(cardBounds, _unfoldingNextSourcePort));
            }
            else
            {
                ConnectionView.SetSourcePosition(_nextSourcePort, GetPortPosition(cardBounds, _nextSourcePort));
            }
        }
        // Sets where an incoming link ends: on the grip when the state has a group grip, otherwise
        // on the frame. The event fires after every completed update, even if the point is
        // unchanged.
        private void UpdatePrevOutletPosition()
        {
            if (!_isLoaded || !_isTemplateAvailable || !IsSizeAvailable || ViewModel == null) { return; }

            if (ViewModel.Socket == null) { return; }

            if (HasGroupGrip)
            {
                var cardBounds = GripBounds;
                if (cardBounds.IsEmpty) { return; }
                PrevOutletPosition = GetPortPosition(cardBounds, PrevOutletPort);
            }
            else
            {
                var cardBounds = FrameBounds;
                if (cardBounds.IsEmpty) { return; }
                PrevOutletPosition = GetPortPosition(cardBounds, PrevOutletPort);
            }
            PrevOutletPositionChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler PrevOutletPositionChanged;

        #endregion
        
        // ----------------------------------------------------------------
        //  State transition member
        // ----------------------------------------------------------------

        #region State transition member

        public bool HasGroupGrip
        {
            get { return NodeState.HasGroupGrip(); }
        }

        // Order: link and port points first, then folding moves, then the connection and card
        // visual states. Transitions animate only when the folding relation changed.
        private void UpdateViewStates(NodeState oldState, NodeState newState)
        {
            if (!_isLoaded || !_isTemplateAvailable || !IsSizeAvailable || ViewModel == null) { return; }
            UpdateConnectionView();
            UpdateNextSourcePosition();
            UpdatePrevOutletPosition();

            // FoldingTransitionFrom classifies the pair of states; only FoldingToUnder and
            // UnfoldingFromUnder move the frame here.
            var foldingTransition = NodeStateExtension.FoldingTransitionFrom(oldState, newState);
            HandleFoldingTransition(foldingTransition);

            // The connector state depends on the pending wait, so the same NodeState can give a
            // different link state during a fold or unfold.
            ConnectionView.GoToState((ConnectionState)newState.ToConnectorState(_waitTransitionUsage), foldingTransition != FoldingTransition.Unchanged);

            VisualStateManager.GoToState(this, newState.ToCardContainerViewState(), foldingTransition != FoldingTransition.Unchanged);
        }
        // Applies the current state with no transitions. Used when there is no old state to
        // compare against: a new view model, first size, load, or the end of a wait.
        private void UpdateViewStates()
        {
            if (!_isLoaded || !_isTemplateAvailable || !IsSizeAvailable || ViewModel == null) { return; }
            UpdateConnectionView();
            UpdateNextSourcePosition();
            UpdatePrevOutletPosition();

            ConnectionView.GoToState((ConnectionState)NodeState.ToConnectorState(_waitTransitionUsage), false);

            VisualStateManager.GoToState(this, NodeState.ToCardContainerViewState(), false);
        }

        private void HandleFoldingTransition(FoldingTransition foldingTransition)
        {
            // Folding moves are skipped while the data context changes, so a new view model does
            // not animate from the old one's state.
            if (_dataContextChanging) { return; }

            switch (foldingTransition)
            {
                case FoldingTransition.Unchanged:
                case FoldingTransition.FoldingToOver:
                case FoldingTransition.UnfoldingFromOver:
                    break;

                case FoldingTransition.FoldingToUnder:
                {
                    // The card's view model position becomes the centre of the group top's
                    // under-frame, and the frame animates there over 500 ms from where it is now.
                    var parentGroupFrameBounds = GetTopOfGroupView().UnderFrameBounds;
                    var center = parentGroupFrameBounds.Center();
                    SetViewModelPosition(center);
                    SetFrameLeftTop(ViewModelLeftTop, TimeSpan.FromMilliseconds(500));
                    break;
                }

                case FoldingTransition.UnfoldingFromUnder:
                {
                    // The reverse move: the frame starts placed around the group top's under-frame
                    // centre and animates over 500 ms to its own view model position, which is
                    // left unchanged.
                    var parentGroupFrameBounds = GetTopOfGroupView().UnderFrameBounds;
                    var center = parentGroupFrameBounds.Center();
                    SetFrameLeftTop(
                        center.Subtract(FrameSize.ToPoint().Multiply(0.5)), 
                        ViewModelLeftTop, 
                        TimeSpan.FromMilliseconds(500));
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException("foldingTransition");
            }
        }


        // Decides whether the link is drawn and to what. During a suck or a move it is dropped;
        // otherwise the connector state picks a card target, a group target, or none.
        private void UpdateConnectionView()
        {
            if (!_isLoaded || !_isTemplateAvailable || !IsSizeAvailable || ViewModel == null) { return; }

            if (IsSucked || InTransition)
            {
                DisconnectView();
            }
            else
            {
                var state = (ConnectionState)NodeState.ToConnectorState(_waitTransitionUsage);
                switch (state)
                {
                    case ConnectionState.Invisible:
                        // An invisible state with a connector leaves the link as it is; only a
                        // card with no connector drops it.
                        if (ViewModel.Connector == null)
                        {
                            DisconnectView();
                        }
                        else
                        {
                            break;
                        }
                        break;
                    
                    // A node-to-node link goes straight to the next card.
                    case ConnectionState.Node2Node:
                        ConnectViewToCard();
                        break;

                    // Both group cases draw to the card that the end of this card's group connects
                    // to.
                    case ConnectionState.Node2Group:
                        ConnectViewToGroup();
                        break;

                    case ConnectionState.Group2Group:
                        ConnectViewToGroup();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        // Keeps at most one subscription: binding the same frame again does nothing, and a new
        // frame first drops the old one. The destination is pushed at once instead of waiting for
        // the next change.
        private void BindDestinationFrameView(CardFrameView frameView)
        {
            if (_destinatonFrameView == frameView) { return; }

            UnbindDestinationFrameView();
            _destinatonFrameView = frameView;
            _destinatonFrameView.PrevOutletPositionChanged += DestinatonFrameViewPrevOutletPositionChanged;
            ProvideDestinationPosition();
        }
        private void UnbindDestinationFrameView()
        {
            if (_destinatonFrameView != null)
            {
                _destinatonFrameView.PrevOutletPositionChanged -= DestinatonFrameViewPrevOutletPositionChanged;
                _destinatonFrameView = null;
            }
        }
        // Collapses the link and parks its destination at Nowhere, (0, 0).
        private void DisconnectView()
        {
            UnbindDestinationFrameView();
            ConnectionView.Visibility = Visibility.Collapsed;
            ConnectionView.SetDestinationPosition(PortLocation.Nowhere, new Point(0,0));
        }
        
        void DestinatonFrameViewPrevOutletPositionChanged(object sender, EventArgs e)
        {
            ProvideDestinationPosition();
        }
        void ProvideDestinationPosition()
        {
            if (_destinatonFrameView == null) { return; }
            ConnectionView.SetDestinationPosition(_destinatonFrameView.PrevOutletPort, _destinatonFrameView.PrevOutletPosition);
        }

        // Links this card to the card after the end of its group. While a group unfolds, the
        // destination is copied once instead of tracked, so later moves of the target do not move
        // the link end. The link becomes visible only after the entrance transition is used up and
        // no move is running.
        private void ConnectViewToGroup()
        {
            if (Owner == null || ViewModel == null)
            {
                DisconnectView();
                return;
            }

            var groupEndView = ViewModel.GetEndOfGroup();
            if (groupEndView.Connector == null)
            {
                DisconnectView();
                return;
            }

            var targetView = Owner.CardFrameViewFromItem(groupEndView.Connector.Destination);
            if (targetView == null)
            {
                DisconnectView();
                return;
            }

            if (_waitTransitionUsage == WaitTransitionUsage.UnfoldingGroup)
            {
                UnbindDestinationFrameView();
                ConnectionView.SetDestinationPosition(targetView.PrevOutletPort, targetView.PrevOutletPosition);
            }
            else
            {
                BindDestinationFrameView(targetView);
            }

            if (ViewModel.EntranceTransition == CardEntranceTransition.None && !_isTransitioning)
            {
                ConnectionView.Visibility = Visibility.Visible;
            }
        }
        // Same as ConnectViewToGroup, but the target is this card's own connector destination.
        private void ConnectViewToCard()
        {
            if (Owner == null || ViewModel?.Connector == null)
            {
                DisconnectView();
                return;
            }

            var targetView = Owner.CardFrameViewFromItem(ViewModel.Connector.Destination);
            if (targetView == null)
            {
                DisconnectView();
                return;
            }

            if (_waitTransitionUsage == WaitTransitionUsage.UnfoldingGroup)
            {
                UnbindDestinationFrameView();
                ConnectionView.SetDestinationPosition(targetView.PrevOutletPort, targetView.PrevOutletPosition);
            }
            else
            {
                BindDestinationFrameView(targetView);
            }

            if (ViewModel.EntranceTransition == CardEntranceTransition.None && !_isTransitioning)
            {
                ConnectionView.Visibility = Visibility.Visible;
            }
        }

        // A Folded card is hidden in its group, so the group top's previous card is used. If
        // the previous card is itself hidden in another group, that group's top view is returned.
        public CardFrameView GetVisiblePrevView()
        {
            if (Owner == null || ViewModel == null) { return null; }

            var prev = ViewModel.State == NodeState.Folded
                ? ViewModel.GetTopOfGroup().Socket
                : ViewModel.Socket;
            if (prev == null) { return null; }

            if (prev.AsDifferentGroup && prev.Source.State == NodeState.Folded)
            {
                return Owner.CardFrameViewFromItem(prev.Source.GetTopOfGroup());
            }

            return Owner.CardFrameViewFromItem(prev.Source);
        }
        public CardFrameView GetVisibleNextView()
        {
            if (Owner == null || ViewModel == null) { return null; }

            // For a folded card or a folded group top, the connector that leaves the group belongs
            // to the end of the group, so its destination is the next visible view.
            var next = ViewModel.State == NodeState.Folded || ViewModel.State == NodeState.TopOfFoldedGroupAndConnectingToGroup || ViewModel.State == NodeState.TopOfFoldedGroup
                    ? ViewModel.GetEndOfGroup().Connector
                    : ViewModel.Connector;
            if (next == null) { return null; }

            return Owner.CardFrameViewFromItem(next.Destination);
        }

        // Returns this frame when it is the top of the series itself, without asking Owner.
        public CardFrameView GetTopOfSeriesView()
        {
            if (Owner == null || ViewModel == null) { return null; }
            
            var topOfSeries = ViewModel.GetTopOfSeries();
            if (topOfSeries == ViewModel) { return this; }

            return Owner.CardFrameViewFromItem(topOfSeries);
        }
        public CardFrameView GetEndOfSeriesView()
        {
            if (Owner == null || ViewModel == null) { return null; }
            
            var topOfSeries = ViewModel.GetEndOfSeries();
            if (topOfSeries == ViewModel) { return this; }

            return Owner.CardFrameViewFromItem(topOfSeries);
        }
        // Deferred: Owner and ViewModel are checked, and frames looked up, only when the result is
        // enumerated.
        public IEnumerable<CardFrameView> EnumerateUntilEndOfSeriesView()
        {
            if (Owner == null || ViewModel == null) { yield break; }

            foreach (var cardViewModel in ViewModel.EnumerateUntilEndOfSeries())
            {
                var frame = Owner.CardFrameViewFromItem(cardViewModel);
                yield return frame;
            }
        }
        public IEnumerable<CardFrameView> EnumerateUntilTopOfSeriesView()
        {
            if (Owner == null || ViewModel == null) { yield break; }

            foreach (var cardViewModel in ViewModel.EnumerateUntilTopOfSeries())
            {
                var frame = Owner.CardFrameViewFromItem(cardViewModel);
                yield return frame;
            }
        }
        
        // Folding moves and the end of a transition use this to reach the group top.
        public CardFrameView GetTopOfGroupView()
        {
            if (Owner == null || ViewModel == null) { return null; }
            
            var topOfGroup = ViewModel.GetTopOfGroup();
            if (topOfGroup == ViewModel) { return this; }

            return Owner.CardFrameViewFromItem(topOfGroup);
        }
        public CardFrameView GetEndOfGroupView()
        {
            if (Owner == null || ViewModel == null) { return null; }
            
            var endOfGroup = ViewModel.GetEndOfGroup();
            if (endOfGroup == ViewModel) { return this; }

            return Owner.CardFrameViewFromItem(endOfGroup);
        }
        public IEnumerable<CardFrameView> EnumerateUntilEndOfGroupView()
        {
            if (Owner == null || ViewModel == null) { yield break; }

            foreach (var cardViewModel in ViewModel.EnumerateUntilEndOfGroup())
            {
                var frame = Owner.CardFrameViewFromItem(cardViewModel);
                yield return frame;
            }
        }
        public IEnumerable<CardFrameView> EnumerateUntilTopOfGroupView()
        {
            if (Owner == null || ViewModel == null) { yield break; }

            foreach (var cardViewModel in ViewModel.EnumerateUntilTopOfGroup())
            {
                var frame = Owner.CardFrameViewFromItem(cardViewModel);
                yield return frame;
            }
        }
        #endregion


        #region

        // Requires a view model to be set.
        public void Disconnect()
        {
            ViewModel.Disconnect();
        }

        // The neighbour is found before GetOutOfConnection changes the view model's links. The
        // previous visible card is preferred; the next one is used when there is none.
        public CardFrameView GetOutOfConnection()
        {
            var visiblePrevView = GetVisiblePrevView();
            if (visiblePrevView == null)
            {
                visiblePrevView = GetVisibleNextView();
            }

            ViewModel.GetOutOfConnection();

            return visiblePrevView;
        }

        // Inserts this card into the link drawn by connectionView. For a folded group top, the
        // link out of the group belongs to the end of the group, so that card's connection is
        // used. On success fromGroup is the neighbour found before the insert, previous first; on
        // failure it is null.
        public bool TryInterruptInto(CardConnectionView connectionView, out CardFrameView fromGroup)
        {
            var view = connectionView.Owner;
            if (view.NodeState == NodeState.TopOfFoldedGroupAndConnectingToGroup || view.NodeState == NodeState.TopOfFoldedGroup)
            {
                view = view.GetEndOfGroupView();
            }

            var conection = view.ViewModel.GetOwnedConnection();
            if (conection == null)
            {
                fromGroup = null;
                return false;
            }

            // Taken before the view model's links change, as in GetOutOfConnection.
            var visiblePrevView = GetVisiblePrevView() ?? GetVisibleNextView();
            if (!ViewModel.TryInterruptInto(conection))
            {
                fromGroup = null;
                return false;
            }

            fromGroup = visiblePrevView;
            return true;
        }

        public bool TryConnectTo(CardFrameView targetView)
        {
            return ViewModel.TryConnectTo(targetView.ViewModel);
        }

        // Dropping onto a group grip connects to the grip's card as part of the same group.
        public bool TryConnectTo(CardGroupGripView targetView)
        {
            var targetFrame = targetView.Owner;
            return ViewModel.TryConnectTo(targetFrame.ViewModel, ConnectingOption.AsSameGroup);
        }

        // Ends the fold or unfold wait, then applies states again without transitions, so the link
        // goes back to its normal connector state.
        void NotifyEndTransition()
        {
            if (_waitTransitionUsage == WaitTransitionUsage.NotWait) { return; }

            _waitTransitionUsage = WaitTransitionUsage.NotWait;
            UpdateViewStates();
        }

        // Unfolds only a folded group top, and only when no wait is pending. The source port is
        // saved, the group is laid out, and the wait is set before the view model unfolds, so any
        // state change that follows is handled with the wait already in place.
        public void UnfoldGroupView()
        {
            if (NodeState != NodeState.TopOfFoldedGroup && NodeState != NodeState.TopOfFoldedGroupAndConnectingToGroup) { return; }
            if (_waitTransitionUsage != WaitTransitionUsage.NotWait) { return; }

            _unfoldingNextSourcePort = _nextSourcePort;

            CardFrameAutoLayout.LayoutGroupView(this);
            // A TopOfFoldedGroup waits as UnfoldingGroup, and a TopOfFoldedGroupAndConnectingToGroup waits as
            // UnfoldingConnectedGroup.
            _waitTransitionUsage = NodeState == NodeState.TopOfFoldedGroup ? WaitTransitionUsage.UnfoldingGroup : WaitTransitionUsage.UnfoldingConnectedGroup;
            ViewModel.UnfoldGroup();
        }
        // Only a card whose state is TopOfGroup can fold, and only when nothing is pending.
        // The wait is set before the view model folds, for the same reason as in UnfoldGroupView.
        public void FoldGroupView()
        {
            if (NodeState != NodeState.TopOfGroup) { return; }
            if (_waitTransitionUsage != WaitTransitionUsage.NotWait) { return; }

            _waitTransitionUsage = WaitTransitionUsage.FoldingGroup;
            ViewModel.FoldGroup();
        }

        #endregion

        // ================================================================
        //  Private members
        // ================================================================
        #region

        private PortLocation      _nextSourcePort;
        // Port saved when unfolding starts; used as the link source while the wait is
        // UnfoldingGroup.
        private PortLocation      _unfoldingNextSourcePort;
        private PortLocation      _prevOutletPort;
        // Frame whose outlet this card's link currently tracks; null when none is bound.
        private CardFrameView     _destinatonFrameView;
        // Pending fold or unfold, or NotWait. FoldGroupView and UnfoldGroupView set it, and
        // NotifyEndTransition clears it.
        private WaitTransitionUsage _waitTransitionUsage;

        // Filled in OnApplyTemplate and used only after _isTemplateAvailable is true.
        DoubleAnimationUsingKeyFrames _positionUpdatingAnimationX;
        DoubleAnimationUsingKeyFrames _positionUpdatingAnimationY;
        DoubleAnimationUsingKeyFrames _positionDecidedAnimationX;
        DoubleAnimationUsingKeyFrames _positionDecidedAnimationY;
        DoubleAnimation _positionDecidedTransitionAnimationX;
        DoubleAnimation _positionDecidedTransitionAnimationY;
        #endregion

        public bool IsDesktop
        {
            get { return false; }
        }
    }

}
