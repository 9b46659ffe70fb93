/*
 * Smooths a stroke by replacing each incoming pointer point with a mean over the points held in a
 * shared ring buffer, averaging either position and time or time alone. Filter picks one of two
 * lazy iterators, each of which pushes a raw point into the buffer and then yields the mean. After
 * the last input, Converge feeds the point at buffer index Count - 1 back in until the mean comes
 * close to it. Reset empties the buffer and drops the last mean; without it, points from one
 * stroke are averaged into the next.
 */
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Input;
using DravoNia.Foundation;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// 入力点を平滑化する。
    /// </summary>
    public sealed class DXStrokeSmoother
    {
        /// <summary>
        /// Raw points as pushed, created with 8 in the constructor; each mean is taken over
        /// whatever entries it holds at that moment.
        /// </summary>
        readonly RingBuffer<SimplePointerPoint> _history;
        /// <summary>
        /// Set by both filters and cleared only by Reset; Converge yields nothing while it is
        /// false.
        /// </summary>
        bool _hasLastMeanPoint;
        SimplePointerPoint _lastMeanPoint;

        public DXStrokeSmoother()
        {
            _history = new RingBuffer<SimplePointerPoint>(8);
        }

        public void Reset()
        {
            _hasLastMeanPoint = false;
            _history.Clear();
        }

        /// <summary>
        /// Runs lazily: nothing is pushed until the caller enumerates, and every enumeration pushes
        /// the points again, so the result should be enumerated once.
        /// </summary>
        IEnumerable<SimplePointerPoint> MeanAll(IList<PointerPoint> intermediatePoints)
        {
            // Walks from the last element to the first, so the element at the highest index is
            // pushed and averaged first.
            for (var i = intermediatePoints.Count - 1; i >= 0; --i)
            {
                var w = intermediatePoints[i];
                _history.Push(new SimplePointerPoint() { Position = w.Position, Microseconds = w.Timestamp });

                var count = _history.Count;
                double totalX = 0;
                double totalY = 0;
                double totalT = 0;

                for (var i2 = 0; i2 < _history.Count; ++i2)
                {
                    var x = _history[i2];
                    totalX += x.Position.X;
                    totalY += x.Position.Y;
                    totalT += x.Microseconds;
                }

                // For x values 0, 4 and 8 in the buffer, the mean x is 4.
                totalX /= count;
                totalY /= count;
                totalT /= count;

                // The mean time is cast back to ulong, dropping the fraction: timestamps 100 and
                // 103 give 101.
                var newSimple = new SimplePointerPoint()
                {
                    Position = new Point(totalX, totalY),
                    Microseconds = (ulong)totalT,
                };

                _lastMeanPoint = newSimple;
                _hasLastMeanPoint = true;

                yield return newSimple;
            }
        }

        /// <summary>
        /// Same walk as MeanAll, but the yielded point keeps the raw position of the current input
        /// and averages only its time, so the stroke's shape is unchanged.
        /// </summary>
        IEnumerable<SimplePointerPoint> MeanTimestamp(IList<PointerPoint> intermediatePoints)
        {
            for (var i = intermediatePoints.Count - 1; i >= 0; --i)
            {
                var w = intermediatePoints[i];
                _history.Push(new SimplePointerPoint() { Position = w.Position, Microseconds = w.Timestamp });

                var count = _history.Count;
                double totalT = 0;

                for (var i2 = 0; i2 < _history.Count; ++i2)
                {
                    var x = _history[i2];
                    totalT += x.Microseconds;
                }

                totalT /= count;

                var newSimple = new SimplePointerPoint()
                {
                    Position = w.Position,
                    Microseconds = (ulong)totalT,
                };

                _lastMeanPoint = newSimple;
                _hasLastMeanPoint = true;

                yield return newSimple;
            }
        }

        /// <summary>
        /// Returns the iterator without running it; the buffer and the last mean change only as the
        /// returned sequence is enumerated.
        /// </summary>
        public IEnumerable<SimplePointerPoint> Filter(IList<PointerPoint> intermediatePoints, bool timestampOnly)
        {
            if (timestampOnly)
            {
                return MeanTimestamp(intermediatePoints);
            }

            return MeanAll(intermediatePoints);
        }

        /// <summary>
        /// Lazily yields extra means by pushing the point at buffer index Count - 1 again and
        /// again, so the mean moves toward it step by step; yields nothing when the buffer is empty
        /// or no mean exists since Reset.
        /// </summary>
        public IEnumerable<SimplePointerPoint> Converge()
        {
            if (_history.Count > 0 && _hasLastMeanPoint)
            {
                var last = _history[_history.Count - 1];
                // Stops once Math2D.LengthSq of the gap is at most 25.0; each pass updates
                // _lastMeanPoint, which this condition reads.
                while (Math2D.LengthSq(Math2D.Subtract(last.Position, _lastMeanPoint.Position)) > 25.0)
                {
                    _history.Push(last);

                    var count = _history.Count;
                    double totalX = 0;
                    double totalY = 0;
                    double totalT = 0;

                    for (var i2 = 0; i2 < _history.Count; ++i2)
                    {
                        var x = _history[i2];
                        totalX += x.Position.X;
                        totalY += x.Position.Y;
                        totalT += x.Microseconds;
                    }

                    totalX /= count;
                    totalY /= count;
                    totalT /= count;

                    var newSimple = new SimplePointerPoint()
                    {
                        Position = new Point(totalX, totalY),
                        Microseconds = (ulong)totalT,
                    };

                    _lastMeanPoint = newSimple;

                    yield return newSimple;
                }
            }
        }
    }
}
