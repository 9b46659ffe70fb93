/*
 * Classifies a pointer interaction as a single gesture kind by keeping a history per pointer id
 * and measuring how far each contact has travelled in window coordinates. Press handlers register
 * a pointer and may decide the gesture at once from the device and button. Move handlers keep
 * measuring until the travelled length passes a physical-millimetre threshold, then pick Flick for
 * one pointer or Manipulation for more. Once the gesture leaves Unknown it stays fixed until
 * Clear, or until the last pointer of a Pointer gesture is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;


namespace DravoNia.UI
{
    public sealed class GestureRecognizer
    {
        /// <summary>
        /// Distance in physical millimetres a contact must travel before it counts as movement;
        /// each history converts it to pixels.
        /// </summary>
        private readonly uint _thresholdPhysicalMillimeters;
        private Gesture _currentGesture;
        /// <summary>
        /// Set by Trigger and cleared only by Clear or by releasing the last pointer of a Pointer
        /// gesture.
        /// </summary>
        private bool _isDetected;
        /// <summary>
        /// Becomes true when the last pointer of a Manipulation is released; the gesture itself
        /// stays Manipulation until Clear.
        /// </summary>
        private bool _isInertia;
        private readonly Dictionary<uint, PointerHistory> _histories;
        private int _maxPointerCount;

        public GestureRecognizer(uint thresholdPhysicalMillimeters = 1)
        {
            _thresholdPhysicalMillimeters = thresholdPhysicalMillimeters;
            _currentGesture = Gesture.Unknown;
            _histories = new Dictionary<uint, PointerHistory>();
        }

        public Gesture CurrentGesture { get { return _currentGesture; } }
        public int PointerCount { get { return _histories.Count; } }
        public int MaxPointerCount { get { return _maxPointerCount; } }

        /// <summary>
        /// Evaluated lazily, so it reflects the dictionary's contents when enumerated, not when the
        /// property is read.
        /// </summary>
        public IEnumerable<Pointer> Pointers
        {
            get
            {
                return from entry in _histories.Values
                    select entry.Pointer;
            }
        }

        public bool IsDetected { get { return _isDetected; } }
        public bool IsInertia { get { return _isInertia; } }

        /// <summary>
        /// Has no effect while the gesture is still Unknown, so detection can only be flagged after
        /// classification.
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
        /// Hands over the points gathered for a pointer since the last call; an unknown id yields a
        /// fresh empty list rather than null.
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
        /// Registers the pointer and sets the gesture to Manipulation if nothing is classified yet,
        /// leaving an existing classification alone. Presses during a Pointer gesture and repeat
        /// presses of a tracked id are ignored. The finally block also runs on early returns, so
        /// the maximum count is refreshed whenever the gesture is Manipulation.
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

                var history = new PointerHistory(relativeTo, _thresholdPhysicalMillimeters, args.Pointer);
                _histories.Add(
                    args.Pointer.PointerId,
                    history);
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
        /// Registers the pointer and, if nothing is classified yet, tries to decide at once. If the
        /// pointer is already past the threshold, the result is Flick for one pointer or
        /// Manipulation for more. Otherwise, with exactly one pointer, a mouse with the left button
        /// gives Flick, any other mouse button gives Manipulation and a pen gives Pointer. Touch
        /// leaves the gesture Unknown for HandlePointerMoved to settle.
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

                var history = new PointerHistory(relativeTo, _thresholdPhysicalMillimeters, args.Pointer);
                _histories.Add(
                    args.Pointer.PointerId,
                    history);
                var isManipulation = history.Push(args);

                if (_currentGesture != Gesture.Unknown)
                {
                    return;
                }

                if (isManipulation)
                {
                    _currentGesture = _histories.Count >= 2
                        ? Gesture.Manipulation
                        : Gesture.Flick;
                }
                else if (_histories.Count == 1)
                {
                    var point = args.GetCurrentPoint(null);
                    if (point.PointerDevice.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Mouse)
                    {
                        _currentGesture = point.Properties.IsLeftButtonPressed
                            ? Gesture.Flick
                            : Gesture.Manipulation;
                    }
                    else if (point.PointerDevice.PointerDeviceType ==
                             Windows.Devices.Input.PointerDeviceType.Pen)
                    {
                        _currentGesture = Gesture.Pointer;
                    }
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
        /// Moves after classification, and moves of untracked ids, are ignored, so pending points
        /// then grow only through new presses.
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

                var history = _histories[args.Pointer.PointerId];
                var isGesture = history.Push(args);
                if (isGesture)
                {
                    _currentGesture = _histories.Count >= 2
                        ? Gesture.Manipulation
                        : Gesture.Flick;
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
        /// Unknown ids do nothing. When the last tracked pointer goes, a Manipulation switches to
        /// inertia, a Pointer gesture resets to Unknown, and Flick or Unknown keep their state; the
        /// maximum count is kept in every case.
        /// </summary>
        public void HandlePointerReleased(uint pointerId)
        {
            if (_histories.Remove(pointerId))
            {
                if (_histories.Count <= 0)
                {
                    switch (_currentGesture)
                    {
                        case Gesture.Manipulation:
                            _isInertia = true;
                            break;
                        case Gesture.Pointer:
                            _isInertia = false;
                            _isDetected = false;
                            _currentGesture = Gesture.Unknown;
                            break;
                        default:
                            return;
                    }
                }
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
        /// Keeps one pointer's points in the element's coordinates for later popping, and its
        /// travelled length in window coordinates for the threshold test.
        /// </summary>
        private class PointerHistory
        {
            private readonly UIElement _relativeTo;
            private readonly Pointer _pointer;
            private readonly double _thresholdPixels;
            /// <summary>
            /// Each Push inserts its batch at index zero; when popped, the list is replaced rather
            /// than cleared.
            /// </summary>
            private List<PointerPoint> _pendingPoints;
            private PointerPoint _lastHostPoint;
            private double _pendingLineLength;

            /// <summary>
            /// Walks the batch from the last index down to zero, summing straight segment lengths
            /// from startPoint, then leaves startPoint on element zero. With startPoint at (0,0)
            /// and batch [(3,4), (0,0)], the sum is 0 + 5 = 5.
            /// </summary>
            private static double GetStrokeLength(IList<PointerPoint> intermediatePoints, ref PointerPoint startPoint)
            {
                var result = 0.0;
                var startPointPosition = startPoint;

                for (var i = intermediatePoints.Count - 1; i >= 0; --i)
                {
                    var nextPoint = intermediatePoints[i];
                    result += Math2D.Length(
                        Math2D.Subtract(nextPoint.Position, startPointPosition.Position));
                    startPointPosition = nextPoint;
                }

                startPoint = startPointPosition;

                return result;
            }

            private static double GetThresholdPixels(uint thresholdPhysicalMillimeters)
            {
                var result = DisplayCallibration.MillimetersToPixels(
                    thresholdPhysicalMillimeters);
                return result;
            }

            public PointerHistory(UIElement relativeTo, uint thresholdPhysicalMillimeters, Pointer pointer)
            {
                _relativeTo = relativeTo;
                _pointer = pointer;
                _thresholdPixels = GetThresholdPixels(thresholdPhysicalMillimeters);
                _pendingPoints = new List<PointerPoint>();
            }

            /// <summary>
            /// Returns whether the total travelled length now strictly exceeds the threshold; once
            /// true it stays true, since the length only grows.
            /// </summary>
            public bool Push(PointerRoutedEventArgs args)
            {
                var intermediatePoints = args.GetIntermediatePoints(_relativeTo);
                _pendingPoints.InsertRange(0, intermediatePoints);
                var hostIntermediatePoints = args.GetIntermediatePoints(null);
                // On the first push, the start is the batch's last element, so that element's own
                // segment measures zero rather than a distance from the origin.
                if (_lastHostPoint == null)
                {
                    _lastHostPoint = hostIntermediatePoints.Last();
                }
                _pendingLineLength += GetStrokeLength(hostIntermediatePoints, ref _lastHostPoint);
                return _pendingLineLength > _thresholdPixels;
            }

            /// <summary>
            /// The caller owns the returned list; the history continues with a new empty one.
            /// </summary>
            public List<PointerPoint> PopPendingPoints()
            {
                var result = _pendingPoints;

                _pendingPoints = new List<PointerPoint>();
                return result;
            }

            public Pointer Pointer { get { return _pointer; } }
        }
    }
}
