/*
 * Holds the state of a single card frame drag: the pointing item, the pointer and card positions
 * at the start, the dragged view, and the connection and frame views to update. It also holds one
 * reusable event-args object and a stopwatch started at construction. TryGetTranslationDelta turns
 * pointer movement into card movement. Nothing moves until the pointer leaves a circle of radius
 * moveThreshold. After that, motion is measured from the edge of that circle, so the card does not
 * jump by the threshold. What the card has already moved is subtracted. IsTapped reports a short,
 * motionless drag with no zoom.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    internal sealed class CardFrameDraggingContainer
    {
        private readonly DesktopPointingItem _draggingItem;
        private readonly Point _dragStartPointerPosition;
        private readonly Point _dragStartCardPosition;
        private readonly CardFrameView _draggingView;
        private readonly List<CardConnectionView> _updatingConnectionViews;
        private readonly List<CardFrameView> _movingViews;
        private readonly CardDraggingEventArgs _cardDraggingEventArgs;
        private readonly System.Diagnostics.Stopwatch _stopwatch;

        private bool _isZoomExperienced;
        private bool _isMoved;
        private Point _moveStartPointerPosition;

        public CardFrameDraggingContainer(DesktopPointingItem draggingItem, Point dragStartPointerPosition, CardFrameView draggingView, List<CardConnectionView> updatingConnectionViews, List<CardFrameView> movingViews)
        {
            _draggingItem = draggingItem;
            _dragStartPointerPosition = dragStartPointerPosition;
            _draggingView = draggingView;
            _updatingConnectionViews = updatingConnectionViews;
            _movingViews = movingViews;
            // This snapshot of the card position is compared against the view's current position
            // on every delta request.
            _dragStartCardPosition = draggingView.ViewModelPosition;
            _cardDraggingEventArgs = new CardDraggingEventArgs();
            _stopwatch = System.Diagnostics.Stopwatch.StartNew();
        }

        public void NotifyZoomExperienced()
        {
            _isZoomExperienced = true;
        }

        /// <summary>
        /// A plain flag for callers. Nothing in this class reads or writes it.
        /// </summary>
        public bool IsMoveDetected { get; set; }

        public bool IsMoved
        {
            get { return _isMoved; }
        }

        public bool IsTapped
        {
            // A tap means the move threshold was never crossed, less than 1500 ms have passed
            // since construction, and no zoom happened during the drag.
            get { return !_isMoved && _stopwatch.ElapsedMilliseconds < 1500 && !_isZoomExperienced; }
        }

        public DesktopPointingItem DraggingItem
        {
            get { return _draggingItem; }
        }

        public Point DragStartPointerPosition
        {
            get { return _dragStartPointerPosition; }
        }

        public Point DragStartCardPosition
        {
            get { return _dragStartCardPosition; }
        }

        public CardFrameView DraggingView
        {
            get { return _draggingView; }
        }

        public List<CardConnectionView> UpdatingConnectionViews
        {
            get { return _updatingConnectionViews; }
        }

        public List<CardFrameView> MovingViews
        {
            get { return _movingViews; }
        }

        /// <summary>
        /// A single instance is reused for the life of the drag rather than allocated per event.
        /// </summary>
        public CardDraggingEventArgs CardDraggingEventArgs
        {
            get { return _cardDraggingEventArgs; }
        }

        public bool TryGetTranslationDelta(Point currentPointerPosition, double moveThreshold, double pixelThreshold, out Point delta)
        {
            if (!_isMoved)
            {
                var dx0 = currentPointerPosition.X - _dragStartPointerPosition.X;
                var dy0 = currentPointerPosition.Y - _dragStartPointerPosition.Y;
                // Squared lengths are compared, so no square root is needed. Example: with a
                // threshold of 10, a pointer at (6,8) from the start gives 100, which is not below
                // 100, so movement begins.
                if (dx0*dx0 + dy0*dy0 < moveThreshold*moveThreshold)
                {
                    delta = new Point(0, 0);
                    return false;
                }

                // Movement is measured from the point where the pointer crossed the threshold
                // circle. In the example above, that is start + (0.6,0.8)×10 = start + (6,8), so
                // the first delta is zero. _isMoved is never reset, so one container serves one
                // drag.
                var v = Math2D.Normalize(new Point(dx0, dy0));
                _moveStartPointerPosition = Math2D.Add(Math2D.Multiply(v, moveThreshold), _dragStartPointerPosition);
                _isMoved = true;
            }

            var dx = currentPointerPosition.X - _moveStartPointerPosition.X;
            var dy = currentPointerPosition.Y - _moveStartPointerPosition.Y;
            var cp = DraggingView.ViewModelPosition;
            var cpdx = cp.X - _dragStartCardPosition.X;
            var cpdy = cp.Y - _dragStartCardPosition.Y;

            // The result is the pointer offset minus the card's movement so far, which is the
            // remaining offset. Example: a pointer 24 units right of the move start, with the card
            // already 20 units right, gives 4. A pixelThreshold of 1 lets (4,0) through, while
            // smaller remainders return false with a zero delta.
            var ux = dx - cpdx;
            var uy = dy - cpdy;
            if (ux*ux + uy*uy < pixelThreshold*pixelThreshold)
            {
                delta = new Point(0, 0);
                return false;
            }

            delta = new Point(ux, uy);
            return true;
        }
    }
}
