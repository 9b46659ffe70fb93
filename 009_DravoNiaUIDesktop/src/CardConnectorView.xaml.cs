/*
 * Draws a straight arrow from a source point to a destination point, a simpler variant of the
 * Bezier connection. The root TranslateTransform moves to the source, and a single line segment
 * runs from the local origin to a point 10 units short of the destination, where a rotated end cap
 * sits. There are no ports and no suspension: every setter redraws at once, once the template
 * parts have been fetched in OnApplyTemplate. The last drawn source position and relative
 * destination are cached, so moves under half a unit on both axes skip the corresponding update.
 */
using System;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace DravoNia.UI.Desktop
{
    public sealed class CardConnectorView : Control
    {
        private bool _isTemplateAvailable;

        private TranslateTransform _rootTransform;
        private CompositeTransform _endCapTransform;
        private Path _line;
        private PathGeometry _lineData;
        private Matrix _matrix;

        /// <summary>
        /// False until the first UpdateLine after the template is applied. Until then both skip
        /// checks are bypassed.
        /// </summary>
        private bool _hasCache;
        private Point _sourcePositionCache;
        private Point _localDestinationPositionCache;

        private Point _sourcePosition;
        private Point _destinationPosition;

        public CardConnectorView()
        {
            this.DefaultStyleKey = typeof (CardConnectorView);
            _matrix = new Matrix();
            _sourcePosition = new Point(0.0, 0.0);
            _destinationPosition = new Point(0.0, 0.0);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The named parts must exist with these types. A missing part leaves its field null,
            // and a wrong type makes the cast throw.
            _rootTransform = (TranslateTransform) this.GetTemplateChild("RootTransform");
            _endCapTransform = (CompositeTransform) this.GetTemplateChild("EndCapTransform");
            _line = (Path) this.GetTemplateChild("ConnectLine");
            // The flag is set before UpdateLine, so the first draw happens here even if no setter
            // has been called yet.
            _isTemplateAvailable = true;

            this.UpdateLine();
        }

        public void SetSourcePosition(Point position)
        {
            _sourcePosition = position;
            this.UpdateLine();
        }

        public void SetDestinationPosition(Point position)
        {
            _destinationPosition = position;
            this.UpdateLine();
        }

        private void UpdateLine()
        {
            if (!_isTemplateAvailable)
                return;

            // The destination is expressed relative to the source, because the root transform
            // carries the source. Example: a source at (10,10) and a destination at (40,50) give a
            // local destination of (30,40).
            var localDestinationPosition = new Point(_destinationPosition.X - _sourcePosition.X,
                _destinationPosition.Y - _sourcePosition.Y);

            // A cache is refreshed only when its part was actually redrawn, so repeated tiny moves
            // add up until together they pass 0.5.
            if (UpdateArrow(localDestinationPosition))
                _localDestinationPositionCache = localDestinationPosition;

            if (UpdateRootPosition(_sourcePosition))
                _sourcePositionCache = _sourcePosition;

            _hasCache = true;
        }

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

        private bool UpdateArrow(Point localDestinationPosition)
        {
            if (_hasCache)
            {
                var dx = localDestinationPosition.X - _localDestinationPositionCache.X;
                var dy = localDestinationPosition.Y - _localDestinationPositionCache.Y;
                if (Math.Abs(dx) < 0.5 && Math.Abs(dy) < 0.5)
                    return false;
            }

            // The heading is the direction from the local origin straight to the destination.
            var angle = Math.Atan2(localDestinationPosition.Y, localDestinationPosition.X);
            _endCapTransform.TranslateX = localDestinationPosition.X;
            _endCapTransform.TranslateY = localDestinationPosition.Y;
            _endCapTransform.Rotation = Math2D.ToDegree(angle);

            var cos = Math.Cos(angle);
            var sin = Math.Sin(angle);
            // This rotates by the heading around the destination point D: x' = (x−Dx)cos −
            // (y−Dy)sin + Dx, and y' = (x−Dx)sin + (y−Dy)cos + Dy.
            _matrix.M11 = cos;
            _matrix.M12 = sin;
            _matrix.M21 = -sin;
            _matrix.M22 = cos;
            _matrix.OffsetX = -localDestinationPosition.X*cos + -localDestinationPosition.Y*-sin +
                              localDestinationPosition.X;
            _matrix.OffsetY = -localDestinationPosition.X*sin + -localDestinationPosition.Y*cos +
                              localDestinationPosition.Y;

            // The line stops 10 units before the tip along the heading. Example: for a destination
            // of (30,40), cos is 0.6 and sin is 0.8, so (20,40) maps to (24,32).
            var localBackTip = _matrix.Transform(new Point(localDestinationPosition.X - 10,
                localDestinationPosition.Y));

            // The geometry is built once and its segment is mutated on later calls. Data is
            // detached during the change and then reattached.
            if (_lineData == null)
            {
                _lineData = CreateLineGeometry(localBackTip);
                _line.Data = _lineData;
            }
            else
            {
                _line.Data = null;
                UpdateLineGeometry(_lineData, localBackTip);
                _line.Data = _lineData;
            }
            return true;
        }

        /// <summary>
        /// The figure's StartPoint keeps its default of (0,0), so the line begins at the local
        /// origin.
        /// </summary>
        private static PathGeometry CreateLineGeometry(Point endPoint)
        {
            var segment = new LineSegment
            {
                Point = endPoint,
            };
            var figure = new PathFigure();
            figure.Segments.Add(segment);

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>
        /// This expects geometry from CreateLineGeometry, whose first segment is a LineSegment.
        /// </summary>
        private static void UpdateLineGeometry(PathGeometry geometry, Point endPoint)
        {
            ((LineSegment) geometry.Figures[0].Segments[0]).Point = endPoint;
        }
    }
}
