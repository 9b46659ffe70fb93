/*
 * Classifies a pointer interaction as Manipulation, Swipe or Pointer from press and move events.
 * It keeps one history per pointer id that is currently down. Each history queues the intermediate
 * points for callers to drain. It also measures the path length in window coordinates against a
 * threshold that starts in physical millimeters. Once the gesture leaves Unknown, moves no longer
 * change it. Releasing the last pointer resets a Pointer gesture or flags inertia for a
 * Manipulation, and every other state lasts until Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Input;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using DravoNia.Foundation;
using DeviceMath = DravoNia.Foundation.Math2D;

namespace DravoNia.UI
{
    public sealed class PointerGestureRecognizer
    {
        /// <summary>
        /// Passed to each new history, which converts it to pixels.
        /// </summary>
        private readonly uint _thresholdPhysicalMillimeters;
        
        /// <summary>
        /// Starts as Unknown and is set by a press or a move. After that, only a Pointer release or
        /// Clear returns it to Unknown.
        /// </summary>
        private Gesture _currentGesture;
        
        /// <summary>
        /// Set only by Trigger and cleared by a Pointer release or by Clear.
        /// </summary>
        private bool _isDetected;
        /// <summary>
        /// Set when the last pointer is released during a Manipulation.
        /// </summary>
        private bool _isInertia;

        /// <summary>
        /// Holds one entry per pointer id that a press handler accepted; each entry is removed when
        /// that pointer is released.
        /// </summary>
        private readonly Dictionary<uint, PointerHistory> _histories;

        /// <summary>
        /// Peak number of tracked pointers seen while the gesture is Manipulation; only Clear
        /// resets it.
        /// </summary>
        private int _maxPointerCount;

        public PointerGestureRecognizer(uint thresholdPhysicalMillimeters = 1)
        {
            _thresholdPhysicalMillimeters = thresholdPhysicalMillimeters;
            _currentGesture = Gesture.Unknown;
            _histories = new Dictionary<uint, PointerHistory>();
        }

        public Gesture CurrentGesture
        {
            get
            {
                return _currentGesture;
            }
        }

        public int PointerCount
        {
            get
            {
                return _histories.Count;
            }
        }

        public PointerDeviceType FirstPointerDeviceType
        {
            get
            {
                // Returns the enum's default value when no pointer is held.
                var history = _histories.Values.FirstOrDefault();
                if (history == null)
                {
                    return default(PointerDeviceType);
                }

                return history.PointerDeviceType;
            }
        }

        public bool IsFirstPointerLeftButtonPressed
        {
            get
            {
                var history = _histories.Values.FirstOrDefault();
                if (history == null)
                {
                    return false;
                }

                return history.IsLeftButtonPressed;
            }
        }

        public int MaxPointerCount
        {
            get
            {
                return _maxPointerCount;
            }
        }

        public IEnumerable<Windows.UI.Xaml.Input.Pointer> Pointers
        {
            get
            {
                // The projection is lazy, so it reflects the dictionary at the time it is
                // enumerated.
                return _histories.Values.Select(entry => entry.Pointer);
            }
        }

        public bool IsDetected
        {
            get { return _isDetected; }
        }

        public bool IsInertia
        {
            get { return _isInertia; }
        }

        /// <summary>
        /// A no-op while the gesture is still Unknown, so detection can only follow classification.
        /// </summary>
        public void Trigger()
        {
            if (CurrentGesture == Gesture.Unknown)
            {
                return;
            }

            _isDetected = true;
        }

        /// <summary>
        /// Hands over the points queued for that pointer and empties the queue; an untracked id
        /// yields a new empty list.
        /// </summary>
        public List<PointerPoint> PopPendingPoints(uint pointerId)
        {
            PointerHistory history;
            if (!_histories.TryGetValue(pointerId, out history))
            {
                return new List<PointerPoint>();
            }

            return history.PopPendingPoints();
        }

        /// <summary>
        /// Skips the distance and device checks: the first tracked press while Unknown sets
        /// Manipulation outright. Presses are ignored during a Pointer gesture or for an id that is
        /// already tracked. The finally block updates the peak count on every path, early returns
        /// included.
        /// </summary>
        public void HandlePointerPressedAsManipulation(UIElement relativeTo, PointerRoutedEventArgs args)
        {
            try
            {
                if (_currentGesture == Gesture.Pointer)
                {
                    return;
                }

                if (_histories.ContainsKey(args.Pointer.PointerId))
                {
                    return;
                }

                var isLeftButtonPressed = args.GetCurrentPoint(relativeTo).Properties.IsLeftButtonPressed;
                var history = new PointerHistory(relativeTo, _thresholdPhysicalMillimeters, args.Pointer, isLeftButtonPressed);
                _histories.Add(args.Pointer.PointerId, history);

                // Push is still needed to queue points and start the length measurement; its
                // threshold result is not used here.
                history.Push(args);
                if (_currentGesture != Gesture.Unknown)
                {
                    return;
                }

                _currentGesture = Gesture.Manipulation;
            }
            finally
            {
                if (_currentGesture == Gesture.Manipulation)
                {
                    _maxPointerCount = Math.Max(_maxPointerCount, _histories.Count);
                }
            }
        }

        /// <summary>
        /// Checks in this order. If the threshold was already exceeded, it picks Manipulation for
        /// two or more pointers and Swipe otherwise. Else, with a single pointer only, the device
        /// decides: a mouse with the left button gives Swipe, any other mouse button gives
        /// Manipulation, and a pen gives Pointer. Touch stays Unknown until a move crosses the
        /// threshold.
        /// </summary>
        public void HandlePointerPressed(UIElement relativeTo, PointerRoutedEventArgs args)
        {
            try
            {
                if (_currentGesture == Gesture.Pointer)
                {
                    return;
                }

                if (_histories.ContainsKey(args.Pointer.PointerId))
                {
                    return;
                }

                var isLeftButtonPressed = args.GetCurrentPoint(relativeTo).Properties.IsLeftButtonPressed;
                var history = new PointerHistory(relativeTo, _thresholdPhysicalMillimeters, args.Pointer, isLeftButtonPressed);
                _histories.Add(args.Pointer.PointerId, history);

                var isExceeded = history.Push(args);
                // A pointer pressed after classification still gets a history, so its points can
                // be popped and it counts toward the peak.
                if (_currentGesture != Gesture.Unknown)
                {
                    return;
                }

                if (isExceeded)
                {
                    _currentGesture = _histories.Count >= 2 ? Gesture.Manipulation : Gesture.Swipe;
                    return;
                }

                // For example, two touches pressed without moving reach this point with a count of
                // 2 and stay Unknown. A later move past the threshold then yields Manipulation.
                if (_histories.Count != 1)
                {
                    return;
                }

                // Passing null gives a window-relative point; only the device type and button
                // state are read.
                var point = args.GetCurrentPoint(null);
                if (point.PointerDevice.PointerDeviceType == PointerDeviceType.Mouse)
                {
                    _currentGesture = point.Properties.IsLeftButtonPressed ? Gesture.Swipe : Gesture.Manipulation;
                }
                else if (point.PointerDevice.PointerDeviceType == PointerDeviceType.Pen)
                {
                    _currentGesture = Gesture.Pointer;
                }
            }
            finally
            {
                if (_currentGesture == Gesture.Manipulation)
                {
                    _maxPointerCount = Math.Max(_maxPointerCount, _histories.Count);
                }
            }
        }

        /// <summary>
        /// Ignored once a gesture is set and for pointers not accepted by a press handler. Once a
        /// gesture is set, moves are not pushed, so no more points are queued.
        /// </summary>
        public void HandlePointerMoved(PointerRoutedEventArgs args)
        {
            try
            {
                if (CurrentGesture != Gesture.Unknown)
                {
                    return;
                }

                if (!_histories.ContainsKey(args.Pointer.PointerId))
                {
                    return;
                }

                // True when this pointer's total path so far is longer than the threshold.
                if (_histories[args.Pointer.PointerId].Push(args))
                {
                    _currentGesture = _histories.Count >= 2 ? Gesture.Manipulation : Gesture.Swipe;
                }
            }
            finally
            {
                if (_currentGesture == Gesture.Manipulation)
                {
                    _maxPointerCount = Math.Max(_maxPointerCount, _histories.Count);
                }
            }
        }

        /// <summary>
        /// Untracked ids are ignored, and state only changes when the last pointer leaves. A Swipe
        /// or Unknown gesture is kept until Clear.
        /// </summary>
        public void HandlePointerReleased(uint pointerId)
        {
            if (!_histories.Remove(pointerId))
            {
                return;
            }

            if (_histories.Count > 0)
            {
                return;
            }

            switch (_currentGesture)
            {
                // A full reset, so the next press can be classified again.
                case Gesture.Pointer:
                    _isInertia = false;
                    _isDetected = false;
                    _currentGesture = Gesture.Unknown;
                    break;

                case Gesture.Manipulation:
                    _isInertia = true;
                    break;
            }
        }

        public void Clear()
        {
            _histories.Clear();

            _isDetected = false;
            _isInertia = false;

            _currentGesture = Gesture.Unknown;

            _maxPointerCount = 0;
        }

        /// <summary>
        /// Per-pointer record: the queued points relative to one element, the path length in window
        /// coordinates, and the device type and left-button state captured at press.
        /// </summary>
        private class PointerHistory
        {
            private readonly UIElement _relativeTo;

            private readonly Windows.UI.Xaml.Input.Pointer _pointer;

            private readonly double _thresholdPixels;

            /// <summary>
            /// Each batch is inserted at the front, matching the order GetStrokeLength assumes:
            /// index 0 is newest and the last index is oldest.
            /// </summary>
            private List<PointerPoint> _pendingPoints;
            
            /// <summary>
            /// The newest window-relative point measured so far; each later batch is measured from
            /// it.
            /// </summary>
            private PointerPoint _lastHostPoint;
            private double _pendingLineLength;

            private readonly PointerDeviceType _pointerDeviceType;
            /// <summary>
            /// Captured once at press and never updated.
            /// </summary>
            private readonly bool _isLeftButtonPressed;

            /// <summary>
            /// Walks from the last index down to 0, adding the distance from the previous point
            /// each time. It then sets startPoint to the index 0 point so the next call continues
            /// from there. For example, start (0,0) and points [(6,8),(3,4)] add 5 plus 5 for a
            /// total of 10, and startPoint becomes (6,8). An empty list returns 0 and leaves
            /// startPoint unchanged.
            /// </summary>
            private static double GetStrokeLength(IList<PointerPoint> intermediatePoints, ref PointerPoint startPoint)
            {
                var length = 0.0;
                var previous = startPoint;
                for (var i = intermediatePoints.Count - 1; i >= 0; i--)
                {
                    var point = intermediatePoints[i];
                    length += DeviceMath.Length(DeviceMath.Subtract(point.Position, previous.Position));
                    previous = point;
                }
                startPoint = previous;
                return length;
            }

            private static double GetThresholdPixels(uint thresholdPhysicalMillimeters)
            {
                return DisplayCallibration.MillimetersToPixels(thresholdPhysicalMillimeters);
            }

            public PointerHistory(UIElement relativeTo, uint thresholdPhysicalMillimeters, Windows.UI.Xaml.Input.Pointer pointer, bool isLeftButtonPressed)
            {
                _relativeTo = relativeTo;

                _pointer = pointer;

                _thresholdPixels = GetThresholdPixels(thresholdPhysicalMillimeters);

                _pendingPoints = new List<PointerPoint>();

                _pointerDeviceType = pointer.PointerDeviceType;
                _isLeftButtonPressed = isLeftButtonPressed;
            }

            public bool Push(PointerRoutedEventArgs args)
            {
                var pendingPoints = args.GetIntermediatePoints(_relativeTo);
                _pendingPoints.InsertRange(0, pendingPoints);

                var hostPoints = args.GetIntermediatePoints(null);
                // The first push seeds the previous point with the oldest point, so the first
                // segment adds zero. This requires at least one point in the batch.
                if (_lastHostPoint == null)
                {
                    _lastHostPoint = hostPoints.Last();
                }
                // Measured in window coordinates rather than relative to the element.
                _pendingLineLength += GetStrokeLength(hostPoints, ref _lastHostPoint);

                // The length is never reset, so every push after the first crossing also returns
                // true; a length exactly equal to the threshold does not count.
                return _pendingLineLength > _thresholdPixels;
            }

            /// <summary>
            /// Swaps in a fresh list; the caller owns the one returned.
            /// </summary>
            public List<PointerPoint> PopPendingPoints()
            {
                var entry = _pendingPoints;
                _pendingPoints = new List<PointerPoint>();
                return entry;
            }

            public Windows.UI.Xaml.Input.Pointer Pointer
            {
                get
                {
                    return _pointer;
                }
            }

            public PointerDeviceType PointerDeviceType
            {
                get
                {
                    return _pointerDeviceType;
                }
            }

            public bool IsLeftButtonPressed
            {
                get
                {
                    return _isLeftButtonPressed;
                }
            }
        }
    }
}
