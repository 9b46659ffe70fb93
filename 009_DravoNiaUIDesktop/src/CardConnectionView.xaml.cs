/*
 * Draws a connection between two card ports as one cubic Bezier curve, with a start cap turned to
 * the source port and an arrow end cap at the destination. Callers give a port and a position for
 * each end. Every setter calls UpdateLine, which does nothing until OnApplyTemplate has fetched
 * the template parts, and which is deferred while SuspendLineUpdating calls outnumber
 * ResumeLineUpdating calls. The curve is built in coordinates relative to the source: the root
 * TranslateTransform moves to the source position, and the curve ends at destination minus source.
 * The last drawn ports and positions are cached, so changes under half a unit skip the redraw.
 * GoToState records the connection state so it can be applied again once the template exists.
 */
using System;
using DravoNia.Foundation;
using DravoNia.Series;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace DravoNia.UI.Desktop
{
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "Invisible")]
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "Node2Node")]
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "Node2Group")]
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "Group2Group")]
    public sealed class CardConnectionView : Control
    {
        /// <summary>
        /// The source always sits at the local origin, because the root transform carries the real
        /// source position.
        /// </summary>
        private static readonly Point LocalSourcePosition = new Point(0, 0);
        private bool _isTemplateAvailable;
        /// <summary>
        /// The previous state, the current state and the transition flag are kept so that
        /// OnApplyTemplate can replay a state change made before the template existed.
        /// </summary>
        private ConnectionState _previousConnectionState;
        private ConnectionState _currentConnectionState;
        private bool _useTransitions;

        /// <summary>
        /// Stays false until the first complete UpdateLine. Until then every skip check is
        /// bypassed, so the first draw always sets the cap, the curve and the root.
        /// </summary>
        private bool _hasCache;
        private PortLocation _sourcePortCache;
        private Point _sourcePositionCache;
        private PortLocation _destinationPortCache;
        private Point _localDestinationPositionCache;

        /// <summary>
        /// The nesting depth of suspension, and how many line updates were requested while
        /// suspended.
        /// </summary>
        private int _suspendCount;
        private int _pendingCount;

        public CardFrameView Owner { get; set; }

        private TranslateTransform _rootTransform;
        private RotateTransform _startCapTransform;
        private CompositeTransform _endCapTransform;
        private Path _linePath;
        private PathGeometry _lineData;
        /// <summary>
        /// One matrix is reused for every redraw, and all six of its fields are overwritten each
        /// time.
        /// </summary>
        private Matrix _matrix;

        private PortLocation _sourcePort;
        private Point _sourcePosition;
        private PortLocation _destinationPort;
        private Point _destinationPosition;

        public CardConnectionView()
        {
            this.DefaultStyleKey = typeof(CardConnectionView);
            _sourcePortCache = PortLocation.Nowhere;
            _destinationPortCache = PortLocation.Nowhere;
            _matrix = new Matrix();
            // The source port starts as Nowhere, so UpdateLine draws nothing until
            // SetSourcePosition supplies a real port.
            _sourcePort = PortLocation.Nowhere;
            _sourcePosition = new Point(0.0, 0.0);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide parts with these names and types. A missing part leaves
            // its field null, and a part of the wrong type makes the cast throw.
            _rootTransform = (TranslateTransform)GetTemplateChild("RootTransform");
            _startCapTransform = (RotateTransform)GetTemplateChild("StartCapTransform");
            _endCapTransform = (CompositeTransform)GetTemplateChild("EndCapTransform");
            _linePath = (Path)GetTemplateChild("PathLine");
            // The flag is set before UpdateLine so that call does not return early.
            _isTemplateAvailable = true;

            this.UpdateLine();

            // With transitions, the control jumps without animation to the state before the last
            // change and then animates to the current state. This way a change made before the
            // template existed is still animated.
            if (_useTransitions)
            {
                VisualStateManager.GoToState(this, _previousConnectionState.ToCardConnectionViewStateName(), false);
                VisualStateManager.GoToState(this, _currentConnectionState.ToCardConnectionViewStateName(), true);
            }
            else
            {
                VisualStateManager.GoToState(this, _currentConnectionState.ToCardConnectionViewStateName(), false);
            }
        }

        /// <summary>
        /// Each call must be matched by one ResumeLineUpdating call before drawing happens again.
        /// </summary>
        public void SuspendLineUpdating()
        {
            _suspendCount++;
        }

        public void ResumeLineUpdating()
        {
            // Extra resume calls are ignored, so the count never goes below zero.
            if (_suspendCount <= 0)
                return;

            _suspendCount--;

            // Only the outermost resume redraws, and only if an update was requested meanwhile.
            // Example: suspend twice, then call three setters, so pending is 3. The first resume
            // leaves the count at 1 and draws nothing. The second brings it to 0 and runs one
            // UpdateLine.
            if (_suspendCount <= 0 && _pendingCount > 0)
            {
                _suspendCount = 0;
                this.UpdateLine();
            }
        }

        /// <summary>
        /// Both positions must be in the same coordinate space, because UpdateLine subtracts the
        /// source from the destination.
        /// </summary>
        public void SetDestinationPosition(PortLocation destinationPort, Point destinationPosition)
        {
            _destinationPort = destinationPort;
            _destinationPosition = destinationPosition;
            this.UpdateLine();
        }

        public void SetSourcePosition(PortLocation sourcePort, Point sourcePosition)
        {
            _sourcePort = sourcePort;
            _sourcePosition = sourcePosition;
            this.UpdateLine();
        }

        private void UpdateSourceCap(PortLocation sourcePort)
        {
            // The cap is only turned again when the source port differs from the last drawn one.
            if (_hasCache && sourcePort == _sourcePortCache)
                return;

            // In screen axes, with y pointing down: Left gives 180, Top gives -90 (up), Bottom
            // gives 90. Every other port gets 0.
            switch (sourcePort)
            {
                case PortLocation.Left:
                    _startCapTransform.Angle = 180.0;
                    break;
                case PortLocation.Top:
                    _startCapTransform.Angle = -90.0;
                    break;
                case PortLocation.Bottom:
                    _startCapTransform.Angle = 90.0;
                    break;
                default:
                    _startCapTransform.Angle = 0.0;
                    break;
            }
        }

        private bool UpdateArrow(PortLocation sourcePort, PortLocation destinationPort, Point localDestinationPosition)
        {
            // The redraw is skipped when both ports are unchanged and the destination moved under
            // 0.5 on both axes. The cache is not refreshed in that case, so several small drifts
            // add up until together they pass 0.5.
            if (_hasCache)
            {
                var dx = localDestinationPosition.X - _localDestinationPositionCache.X;
                var dy = localDestinationPosition.Y - _localDestinationPositionCache.Y;
                if (Math.Abs(dx) < 0.5 && Math.Abs(dy) < 0.5 && sourcePort == _sourcePortCache &&
                    destinationPort == _destinationPortCache)
                {
                    return false;
                }
            }

            var sourceVector = sourcePort.ToUnitNormal();
            var destinationVector = destinationPort.ToUnitNormal();
            // The start of the second curve is pushed 3 units along the source port's normal
            // before its control point is computed.
            var localSourceOffset = new Point(LocalSourcePosition.X + sourceVector.X*3.0,
                LocalSourcePosition.Y + sourceVector.Y*3.0);
            // This first pair of control points only estimates the final heading. The tip base
            // lies 90% of the way from the source control point to the destination control point.
            // Example: a tip base at (90,0) with the destination at (100,0) gives atan2(0,10) = 0,
            // so the arrow is not rotated.
            var sourceControlPoint = BezierControlPointGenerator.GenerateControlPoint(sourceVector,
                LocalSourcePosition, localDestinationPosition, 40);
            var destinationControlPoint = BezierControlPointGenerator.GenerateControlPoint(destinationVector,
                localDestinationPosition, LocalSourcePosition, 40);
            var bezierTipBase = new Point(
                sourceControlPoint.X + (destinationControlPoint.X - sourceControlPoint.X)*0.9,
                sourceControlPoint.Y + (destinationControlPoint.Y - sourceControlPoint.Y)*0.9);

            var destinationHeading = Math.Atan2(localDestinationPosition.Y - bezierTipBase.Y,
                localDestinationPosition.X - bezierTipBase.X);

            // This is a rotation by the heading around the destination point D: x' = (x−Dx)cos −
            // (y−Dy)sin + Dx, and y' = (x−Dx)sin + (y−Dy)cos + Dy.
            var cos = Math.Cos(destinationHeading);
            var sin = Math.Sin(destinationHeading);
            _matrix.M11 = cos;
            _matrix.M12 = sin;
            _matrix.M21 = -sin;
            _matrix.M22 = cos;
            _matrix.OffsetX = -localDestinationPosition.X*cos + -localDestinationPosition.Y*-sin +
                              localDestinationPosition.X;
            _matrix.OffsetY = -localDestinationPosition.X*sin + -localDestinationPosition.Y*cos +
                              localDestinationPosition.Y;

            // The point 10 units left of the destination, rotated about it, becomes the point 10
            // units back along the heading, and the curve ends there. Example: with D = (0,100)
            // and a heading of 90°, (−10,100) maps to (0,90).
            var localArrowEndPosition = _matrix.Transform(new Point(localDestinationPosition.X - 10,
                localDestinationPosition.Y));
            var arrowSourceControlPoint = BezierControlPointGenerator.GenerateControlPoint(sourceVector,
                localSourceOffset, localArrowEndPosition, 40);
            // This is the unit vector from the destination back to the curve's end. It is averaged
            // with the port normal, so the curve enters along a blend of the port direction and
            // the arrow direction.
            var destinationVector2 = Math2D.Normalize(new Point(localArrowEndPosition.X - localDestinationPosition.X,
                localArrowEndPosition.Y - localDestinationPosition.Y));
            var arrowDestinationControlPoint = BezierControlPointGenerator.GenerateControlPoint(
                new Point((destinationVector2.X + destinationVector.X)*0.5,
                    (destinationVector2.Y + destinationVector.Y)*0.5), localArrowEndPosition, localSourceOffset, 40);

            // The end cap sits exactly at the destination, turned to the heading in degrees.
            _endCapTransform.TranslateX = localDestinationPosition.X;
            _endCapTransform.TranslateY = localDestinationPosition.Y;
            _endCapTransform.Rotation = Math2D.ToDegree(destinationHeading);

            // The geometry is created once and mutated afterwards. The Path's Data is detached
            // while the segment changes and is then reattached.
            if (_lineData == null)
            {
                _lineData = CreateBezierLineGeometry(arrowSourceControlPoint, arrowDestinationControlPoint, localArrowEndPosition);
                _linePath.Data = _lineData;
            }
            else
            {
                _linePath.Data = null;
                UpdateBezierLineGeometry(_lineData, arrowSourceControlPoint, arrowDestinationControlPoint, localArrowEndPosition);
                _linePath.Data = _lineData;
            }
            // Returning true tells UpdateLine to store this destination as the new cache.
            return true;
        }

        /// <summary>
        /// Moves the whole control to the source position, with the same half-unit skip. It returns
        /// whether it moved, so the caller refreshes the cache only then.
        /// </summary>
        private bool UpdateRootPosition(Point sourcePosition)
        {
            if (_hasCache)
            {
                var dx = sourcePosition.X - _sourcePositionCache.X;
                var dy = sourcePosition.Y - _sourcePositionCache.Y;
                if (Math.Abs(dx) < 0.5 && Math.Abs(dy) < 0.5)
                    return false;
            }

            _rootTransform.X = sourcePosition.X;
            _rootTransform.Y = sourcePosition.Y;
            return true;
        }

        private void UpdateLine()
        {
            if (!_isTemplateAvailable)
                return;

            // While suspended, the request is only counted. ResumeLineUpdating later replays it
            // once.
            if (_suspendCount > 0)
            {
                _pendingCount++;
                return;
            }
            // Pending requests are cleared here, because this draw reflects all of them.
            _pendingCount = 0;

            // If either port is Nowhere, nothing is drawn and no cache is touched, so the last
            // drawn line stays as it was.
            if (_sourcePort == PortLocation.Nowhere || _destinationPort == PortLocation.Nowhere)
            {
                return;
            }

            // Example: a source at (100,50) and a destination at (180,90) give a local destination
            // of (80,40), and the root moves to (100,50).
            var localDestinationPosition = new Point(_destinationPosition.X - _sourcePosition.X,
                _destinationPosition.Y - _sourcePosition.Y);

            UpdateSourceCap(_sourcePort);
            if (UpdateArrow(_sourcePort, _destinationPort, localDestinationPosition))
                _localDestinationPositionCache = localDestinationPosition;

            if (UpdateRootPosition(_sourcePosition))
                _sourcePositionCache = _sourcePosition;

            // Ports are cached unconditionally, while positions are cached only when their redraw
            // actually happened.
            _sourcePortCache = _sourcePort;
            _destinationPortCache = _destinationPort;
            _hasCache = true;
        }

        /// <summary>
        /// The figure's StartPoint is left at its default of (0,0), so the curve starts at the
        /// local origin.
        /// </summary>
        private static PathGeometry CreateBezierLineGeometry(Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            var segment = new BezierSegment
            {
                Point1 = controlPoint1,
                Point2 = controlPoint2,
                Point3 = endPoint,
            };
            var figure = new PathFigure();
            figure.Segments.Add(segment);

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>
        /// This expects geometry built by CreateBezierLineGeometry, whose first figure's first
        /// segment is a BezierSegment.
        /// </summary>
        private static void UpdateBezierLineGeometry(PathGeometry geometry, Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            var segment = (BezierSegment)geometry.Figures[0].Segments[0];
            segment.Point1 = controlPoint1;
            segment.Point2 = controlPoint2;
            segment.Point3 = endPoint;
        }

        /// <summary>
        /// Without a template, the state is only recorded here, and OnApplyTemplate applies it
        /// later. Without transitions, previous and current are set equal, so the replay is
        /// instant.
        /// </summary>
        public void GoToState(ConnectionState connectionState, bool useTransitions)
        {
            _useTransitions = useTransitions;
            if (_useTransitions)
            {
                _previousConnectionState = _currentConnectionState;
                _currentConnectionState = connectionState;
            }
            else
            {
                _previousConnectionState = connectionState;
                _currentConnectionState = connectionState;
            }

            if (_isTemplateAvailable)
                VisualStateManager.GoToState(this, connectionState.ToCardConnectionViewStateName(), useTransitions);
        }
    }
}
