/*
 * Turns pointer input on the current CoreWindow into trajectory points and raises them through
 * NotifyTrajectoryPoints, attaching and detaching its window and recognizer handlers as IsEnabled
 * or IsForceEnabled change. Presses, moves and releases go to a platform GestureRecognizer set for
 * tap and X/Y translation, and its Tapped, ManipulationStarted and ManipulationCompleted callbacks
 * decide what is reported. A release that leaves no contact stores a spotlight point, which Tapped
 * then sends as a one-point trajectory. While a single pointer is in a manipulation, each move's
 * intermediate points pass through a per-pointer smoother into a pooled dictionary, which is
 * raised and then emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using DravoNia.Foundation;

namespace DravoNia.UI.Lite
{
    // The platform recognizer, not DravoNia.UI.GestureRecognizer of the enclosing namespace.
    using GestureRecognizer = Windows.UI.Input.GestureRecognizer;

    /// <summary>
    /// 画面上のポインタの移動を追跡するクラスです。
    /// </summary>
    public sealed partial class CoreWindowPointerTracker : IDisposable, ICoreWindowPointerTracker
    {
        /// <summary>
        /// Per-pointer trajectory identity: the id from IdGen that names the trajectory, and the
        /// pointer timestamp, in microseconds, that later points are measured from.
        /// </summary>
        private struct TrajectoryInfo
        {
            private readonly uint _id;
            private readonly ulong _startMicroseconds;

            public TrajectoryInfo(uint id, ulong startMicroseconds)
            {
                _id = id;
                _startMicroseconds = startMicroseconds;
            }

            public uint Id
            {
                get { return _id; }
            }

            public ulong StartMicroseconds
            {
                get { return _startMicroseconds; }
            }
        }

        /// <summary>
        /// Single-entry read-only dictionary reused for every tap notification; Id and Points are
        /// reassigned before each raise, so a handler that keeps it will see later taps' values.
        /// ContainsKey, TryGetValue and the indexer match only Id; any other key fails or throws
        /// KeyNotFoundException.
        /// </summary>
        private sealed class UniqueTrajectory : IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>>
        {
            public uint Id { get; internal set; }
            public IEnumerable<TrajectoryPoint> Points { get; set; }

            public IEnumerator<KeyValuePair<uint, IEnumerable<TrajectoryPoint>>> GetEnumerator()
            {
                yield return new KeyValuePair<uint, IEnumerable<TrajectoryPoint>>(Id, Points);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public int Count => 1;

            public bool ContainsKey(uint key)
            {
                return (Id == key);
            }

            public bool TryGetValue(uint key, out IEnumerable<TrajectoryPoint> value)
            {
                if (key != Id)
                {
                    value = null;
                    return false;
                }

                value = Points;
                return true;
            }

            public IEnumerable<TrajectoryPoint> this[uint key]
            {
                get
                {
                    if (Id != key)
                    {
                        throw new KeyNotFoundException();
                    }

                    return Points;
                }
            }

            public IEnumerable<uint> Keys
            {
                get
                {
                    yield return Id;
                }
            }

            public IEnumerable<IEnumerable<TrajectoryPoint>> Values
            {
                get
                {
                    yield return Points;
                }
            }
        }

        /// <summary>
        /// Pending points keyed by trajectory id, with emptied lists pooled in _listCache so a move
        /// does not need a new list. ClearValues keeps the keys and their lists, while Recycle
        /// moves every list to the pool and drops the keys.
        /// </summary>
        private sealed class TrajectoryDictionary : IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>>
        {
            private readonly Queue<List<TrajectoryPoint>> _listCache;
            private readonly Dictionary<uint, List<TrajectoryPoint>> _pointsDictionary;

            public TrajectoryDictionary()
            {
                _listCache = new Queue<List<TrajectoryPoint>>();
                _pointsDictionary = new Dictionary<uint, List<TrajectoryPoint>>();
            }

            public IEnumerator<KeyValuePair<uint, IEnumerable<TrajectoryPoint>>> GetEnumerator()
            {
                return _pointsDictionary.Select(entry => new KeyValuePair<uint, IEnumerable<TrajectoryPoint>>(entry.Key, entry.Value)).GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public int Count => _pointsDictionary.Count;

            public bool ContainsKey(uint key)
            {
                return _pointsDictionary.ContainsKey(key);
            }

            public bool TryGetValue(uint key, out IEnumerable<TrajectoryPoint> value)
            {
                List<TrajectoryPoint> value_;
                if (_pointsDictionary.TryGetValue(key, out value_))
                {
                    value = value_;
                    return true;
                }
                else
                {
                    value = null;
                    return false;
                }
            }

            public IEnumerable<TrajectoryPoint> this[uint key] => _pointsDictionary[key];

            public IEnumerable<uint> Keys => _pointsDictionary.Keys;

            public IEnumerable<IEnumerable<TrajectoryPoint>> Values => _pointsDictionary.Values;

            /// <summary>
            /// Empties every list but keeps its key, so ids seen earlier in the gesture stay listed
            /// with no points until Recycle.
            /// </summary>
            public void ClearValues()
            {
                foreach (var entry in _pointsDictionary)
                {
                    entry.Value.Clear();
                }
            }

            /// <summary>
            /// Clears each list and returns it to the pool before dropping all keys; the Count
            /// check only skips the loop when nothing is stored.
            /// </summary>
            public void Recycle()
            {
                if (_pointsDictionary.Count > 0)
                {
                    foreach (var entry in _pointsDictionary)
                    {
                        entry.Value.Clear();
                        _listCache.Enqueue(entry.Value);
                    }
                    _pointsDictionary.Clear();
                }
            }

            /// <summary>
            /// Appends to the list for id, taking one from the pool, or a new one, the first time
            /// the id appears. AddRange enumerates points here, so a deferred sequence from
            /// TrajectorySmoother runs, and pushes into its history, during this call.
            /// </summary>
            public void AddPoints(uint id, IEnumerable<TrajectoryPoint> points)
            {
                List<TrajectoryPoint> list;
                if (!_pointsDictionary.TryGetValue(id, out list))
                {
                    if (_listCache.Count <= 0)
                    {
                        list = new List<TrajectoryPoint>();
                    }
                    else
                    {
                        list = _listCache.Dequeue();
                    }
                    _pointsDictionary.Add(id, list);
                }

                list.AddRange(points);
            }
        }

        /// <summary>
        /// Builds TrajectoryPoints from a pointer's intermediate points, carrying a fixed mode,
        /// duration, color and radii into each one and averaging over a history of recent samples
        /// that is kept across calls until Reset.
        /// </summary>
        private sealed class TrajectorySmoother
        {
            private struct PointAndTimestamp
            {
                private readonly Windows.Foundation.Point _point;
                private readonly ulong _timestamp;

                public PointAndTimestamp(Windows.Foundation.Point point, ulong timestamp)
                {
                    _point = point;
                    _timestamp = timestamp;
                }
                public Windows.Foundation.Point Point => _point;
                public ulong Timestamp => _timestamp;
            }

            private readonly TrajectoryMode _mode;
            private readonly double _duration;
            private readonly Color _color;
            private readonly double _pivotRadius;
            private readonly double _rangeRadius;

            private readonly RingBuffer<PointAndTimestamp> _history;

            public TrajectorySmoother(TrajectoryMode mode, double duration, Color color, double pivotRadius, double rangeRadius)
            {
                _mode = mode;
                _duration = duration;
                _color = color;
                _pivotRadius = pivotRadius;
                _rangeRadius = rangeRadius;
                // The history is built with 8; MeanPoints and PassThrough average over whatever
                // Count it holds after each push, so the first points of a stroke are averaged
                // over fewer samples.
                _history = new RingBuffer<PointAndTimestamp>(8);
            }

            public void Reset()
            {
                _history.Clear();
            }

            /// <summary>
            /// Deferred iterator: nothing is pushed until it is enumerated. Each input point is
            /// pushed, and the iterator yields the mean position and mean relative time of the
            /// history. Example: with (0,0) at 0, (2,4) at 10 and (4,8) at 20 µs held, the yielded
            /// point is (2,4) at 10.
            /// </summary>
            private IEnumerable<TrajectoryPoint> MeanPoints(string id, ulong startMicroseconds, IList<PointerPoint> intermediatePoints)
            {
                // Walks the list from its last element to its first, so the last-listed point
                // enters the history first.
                for (var index = (intermediatePoints.Count - 1); index >= 0; index--)
                {
                    var pointerPoint = intermediatePoints[index];
                    // Stored relative to startMicroseconds, so yielded timestamps are offsets from
                    // the trajectory start, not raw pointer times.
                    var duration = pointerPoint.Timestamp - startMicroseconds;

                    _history.Push(new PointAndTimestamp(pointerPoint.Position, duration));

                    var length = _history.Count;

                    var averageX = 0d;
                    var averageY = 0d;
                    var averageTimestamp = 0d;
                    for (int i = 0; i < _history.Count; i++)
                    {
                        var item = _history[i];
                        averageX += item.Point.X;
                        averageY += item.Point.Y;
                        averageTimestamp += item.Timestamp;
                    }

                    averageX /= length;
                    averageY /= length;
                    averageTimestamp /= length;

                    // The mean timestamp is truncated by the ulong cast; for example, 12.67
                    // becomes 12.
                    var trajectoryPoint = new TrajectoryPoint(id, _mode, new Windows.Foundation.Point(averageX, averageY), (ulong)averageTimestamp, _duration, _color, _pivotRadius, _rangeRadius);
                    yield return trajectoryPoint;
                }
            }

            /// <summary>
            /// Same walk and history as MeanPoints, but each yielded point keeps its own raw
            /// position and only the timestamp is averaged; PointerMoved picks this for pen input.
            /// </summary>
            private IEnumerable<TrajectoryPoint> PassThrough(string id, ulong startMicroseconds, IList<PointerPoint> intermediatePoints)
            {
                for (var index = (intermediatePoints.Count - 1); index >= 0; index--)
                {
                    var pointerPoint = intermediatePoints[index];
                    var duration = pointerPoint.Timestamp - startMicroseconds;

                    _history.Push(new PointAndTimestamp(pointerPoint.Position, duration));

                    var length = _history.Count;

                    var averageTimestamp = 0d;
                    for (var i = 0; i < _history.Count; i++)
                    {
                        var item = _history[i];
                        averageTimestamp += item.Timestamp;
                    }

                    averageTimestamp /= length;

                    var trajectoryPoint = new TrajectoryPoint(id, _mode, pointerPoint.Position, (ulong)averageTimestamp, _duration, _color, _pivotRadius, _rangeRadius);
                    yield return trajectoryPoint;
                }
            }
            /// <summary>
            /// Returns a deferred sequence; the empty case returns before any history is touched,
            /// and passThrough selects raw positions over averaged ones.
            /// </summary>
            public IEnumerable<TrajectoryPoint> Filter(string id, ulong startMicroseconds, IList<PointerPoint> intermediatePoints, bool passThrough)
            {
                if (intermediatePoints.Count <= 0)
                {
                    return Enumerable.Empty<TrajectoryPoint>();
                }

                if (passThrough)
                {
                    return PassThrough(id, startMicroseconds, intermediatePoints);
                }

                return MeanPoints(id, startMicroseconds, intermediatePoints);
            }
        }

        /// <summary>
        /// _isEnabled and _isForceEnabled are requests, and either one being true makes UpdateState
        /// enable; _isActive records whether handlers are actually attached.
        /// </summary>
        private bool _isEnabled;
        private bool _isForceEnabled;
        private bool _isActive;

        /// <summary>
        /// Created anew by each Enable and set to null by Disable; the window handlers that call it
        /// are attached only while it is set.
        /// </summary>
        private GestureRecognizer _gestureRecognizer;

        /// <summary>
        /// Set by ManipulationStarted; PointerMoved reports nothing while it is false, so moves
        /// made before the recognizer starts a manipulation are not drawn.
        /// </summary>
        private bool _inManipulation;

        private readonly UniqueTrajectory _defaultTrajectory;
        private readonly TrajectoryDictionary _pendingTrajectoryDictionary;
        /// <summary>
        /// Maps a pointer id to its current trajectory; an entry lives until ClearPendingPoints
        /// runs, or until PointerMoved replaces it on a timestamp jump.
        /// </summary>
        private readonly Dictionary<uint, TrajectoryInfo> _trajectoryIndex;
        private readonly TrajectoryPointStore _tapPointStore;
        private readonly TrajectorySmoother _defaultSmoother;
        /// <summary>
        /// One smoother per pointer id, so histories of different pointers never mix;
        /// ClearPendingPoints drops them all.
        /// </summary>
        private readonly Dictionary<uint, TrajectorySmoother> _smootherDictionary;

        /// <summary>
        /// The same args instance is raised every time, with Trajectories pointing at live, reused
        /// collections, so handlers must copy what they need before returning.
        /// </summary>
        private readonly NotifyTrajectoryPointsEventArgs _eventArgsCache;

        private readonly IdGen _idGen;
        /// <summary>
        /// Pointers whose press was accepted; _maxPointerCount is the largest size this set has
        /// reached since it last emptied, which lets a second finger cancel drawing for the rest of
        /// the gesture.
        /// </summary>
        private readonly HashSet<uint> _activePointers;
        private int _maxPointerCount;

        /// <summary>
        /// 動作状態が変化した時に発生するイベントです。
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// ポインタの軌跡を通知するイベントです。
        /// </summary>
        public event EventHandler<NotifyTrajectoryPointsEventArgs> NotifyTrajectoryPoints;

        
        /// <summary>
        /// CoreWindowPointerTracker クラスのインスタンスを初期化します。
        /// </summary>
        public CoreWindowPointerTracker()
        {
            // The default smoother and every per-pointer one use laser-pointer mode with both
            // radii 5. Nothing is attached here, so tracking starts only once IsEnabled or
            // IsForceEnabled is set.
            _idGen = new IdGen();
            _activePointers = new HashSet<uint>();
            _trajectoryIndex = new Dictionary<uint, TrajectoryInfo>();
            _tapPointStore = new TrajectoryPointStore();
            _defaultSmoother = new TrajectorySmoother(TrajectoryMode.LaserPointer, PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.LaserPointer), PointerTrackerSpecifications.Color, 5, 5);
            _smootherDictionary = new Dictionary<uint, TrajectorySmoother>();
            _defaultTrajectory = new UniqueTrajectory();
            _pendingTrajectoryDictionary = new TrajectoryDictionary();
            _eventArgsCache = new NotifyTrajectoryPointsEventArgs();
        }

        /// <summary>
        /// 軌跡の検知を有効にします。
        /// </summary>
        /// <returns>状態が変化したかどうか</returns>
        private bool Enable()
        {
            // Returns false when already active, so a repeated enable neither subscribes twice nor
            // raises StateChanged.
            if (_isActive)
            {
                return false;
            }
            // Leftover state from an earlier session is discarded before handlers start.
            ClearPendingPoints();
            _defaultSmoother.Reset();
            // Tap plus X and Y translation: taps become spotlight points, and translations gate
            // drawing through ManipulationStarted and ManipulationCompleted.
            _gestureRecognizer = new GestureRecognizer()
            {
                GestureSettings = GestureSettings.Tap | GestureSettings.ManipulationTranslateX | GestureSettings.ManipulationTranslateY,
            };
            _gestureRecognizer.Tapped += _gestureRecognizer_Tapped;
            _gestureRecognizer.ManipulationStarted += _gestureRecognizer_ManipulationStarted;
            _gestureRecognizer.ManipulationCompleted += _gestureRecognizer_ManipulationCompleted;
            // Window.Current is read here and in Disable, so both must run on the same window's UI
            // thread for the handlers to be removed.
            Window.Current.CoreWindow.PointerMoved += CoreWindow_PointerMoved;
            Window.Current.CoreWindow.PointerPressed += CoreWindow_PointerPressed;
            Window.Current.CoreWindow.PointerReleased += CoreWindow_PointerReleased;
            _isActive = true;
            OnStateChanged();
            return true;
        }

        /// <summary>
        /// 軌跡の検知を無効にします。
        /// </summary>
        /// <returns>状態が変化したかどうか</returns>
        private bool Disable()
        {
            // Undoes Enable: pending points are dropped and every handler is detached.
            if (!_isActive)
            {
                return false;
            }
            // Window handlers are removed first, so no new input arrives while state is cleared.
            Window.Current.CoreWindow.PointerMoved -= CoreWindow_PointerMoved;
            Window.Current.CoreWindow.PointerPressed -= CoreWindow_PointerPressed;
            Window.Current.CoreWindow.PointerReleased -= CoreWindow_PointerReleased;
            // Runs while _gestureRecognizer is still set, so the CompleteGesture inside it can end
            // a gesture in progress; after the null below, it would do nothing.
            ClearPendingPoints();
            _gestureRecognizer.Tapped -= _gestureRecognizer_Tapped;
            _gestureRecognizer.ManipulationStarted -= _gestureRecognizer_ManipulationStarted;
            _gestureRecognizer.ManipulationCompleted -= _gestureRecognizer_ManipulationCompleted;
            _gestureRecognizer = null;
            _isActive = false;
            OnStateChanged();
            return true;
        }

        private void OnStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns whether _isActive changed; both branches do nothing when the tracker is already
        /// in the requested state.
        /// </summary>
        private bool UpdateState()
        {
            if (_isEnabled || _isForceEnabled)
            {
                return Enable();
            }
            else
            {
                return Disable();
            }
        }

        /// <summary>
        /// この軌跡の検知が動作中かどうかを取得します。
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
        }

        /// <summary>
        /// この軌跡の検知が有効かどうかを取得または設定します。
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                // Calls UpdateState even when the value is unchanged, and Enable or Disable then
                // return early without an event. Clearing IsEnabled keeps tracking active while
                // IsForceEnabled is true.
                UpdateState();
            }
        }

        /// <summary>
        /// この軌跡の検知が強制的に有効化されているかどうか。アプリケーションが値を強制的に設定できます。
        /// </summary>
        public bool IsForceEnabled
        {
            get { return _isForceEnabled; }
            set
            {
                if (_isForceEnabled == value)
                {
                    return;
                }
                _isForceEnabled = value;
                // When the active state does not move, for example with IsEnabled already true and
                // force set to true, StateChanged is still raised once so listeners see the force
                // flag change.
                if (!UpdateState())
                {
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// この検知対象から保留中の座標をクリアします。
        /// </summary>
        private void ClearPendingPoints()
        {
            // Resets per-gesture state: smoothers, pending lists (back to the pool), trajectory
            // ids, the manipulation flag, pressed pointers and the max count. _tapPointStore is
            // not cleared here.
            if (_smootherDictionary.Count > 0)
            {
                _smootherDictionary.Clear();
            }
            _defaultSmoother.Reset();
            _pendingTrajectoryDictionary.Recycle();
            _trajectoryIndex.Clear();
            _inManipulation = false;
            _activePointers.Clear();
            _maxPointerCount = 0;
            // Ends the recognizer's gesture last, after the tracker state is already reset.
            CompleteGesture();
        }

        private void CompleteGesture()
        {
            try
            {
                // Only an existing recognizer with a gesture in progress is completed; failures
                // are logged and swallowed, so clearing never throws from here.
                if (_gestureRecognizer != null && _gestureRecognizer.IsActive)
                {
                    _gestureRecognizer.CompleteGesture();
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Warn(ex);
            }
        }

        /// <summary>
        /// <see cref="NotifyTrajectoryPoints"/> イベントを発生させます。
        /// </summary>
        /// <param name="points">ポインタの移動量などを含む <see cref="TrajectoryPoint"/> のコレクション。</param>
        private void OnNotifyPoints(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> points)
        {
            // Without subscribers nothing is raised, and the caller still clears its lists
            // afterwards.
            if (NotifyTrajectoryPoints != null)
            {
                _eventArgsCache.Trajectories = points;
                NotifyTrajectoryPoints(this, _eventArgsCache);
            }
        }

        /// <summary>
        /// GestureRecognizer.Tapped イベントを受信した時の動作を定義します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void _gestureRecognizer_Tapped(GestureRecognizer sender, TappedEventArgs args)
        {
            // Pending state is cleared even when inactive, so a tap also ends any drawing in
            // progress and forgets pressed pointers.
            ClearPendingPoints();

            if (!_isActive)
            {
                return;
            }
            // Sends only a point saved by PointerReleased, as a one-point trajectory keyed by the
            // tap's own id.
            if (_tapPointStore.HasValue)
            {
                _defaultTrajectory.Id = _tapPointStore.Id;
                _defaultTrajectory.Points = Enumerable.Repeat(_tapPointStore.Point, 1);

                OnNotifyPoints(_defaultTrajectory);

                // 次の Pressed まで破棄

                _tapPointStore.Clear();
            }
        }

        /// <summary>
        /// GestureRecognizer.ManipulationStarted イベントを受信した時の動作を定義します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void _gestureRecognizer_ManipulationStarted(GestureRecognizer sender, ManipulationStartedEventArgs args)
        {
            _inManipulation = true;
        }

        /// <summary>
        /// GestureRecognizer.ManipulationCompleted イベントを受信した時の動作を定義します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void _gestureRecognizer_ManipulationCompleted(GestureRecognizer sender, ManipulationCompletedEventArgs args)
        {
            // Ending a manipulation drops all pending state, so the next drag gets new trajectory
            // ids and fresh smoothers.
            _inManipulation = false;
            ClearPendingPoints();
        }

        /// <summary>
        /// Pen と Touch が離されたときの処理を規定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CoreWindow_PointerReleased(CoreWindow sender, PointerEventArgs args)
        {
            var pointerPoint = args.CurrentPoint;

            // Releases of pointers that were never accepted, or that ClearPendingPoints has
            // already forgotten, are ignored.
            if (!_activePointers.Remove(pointerPoint.PointerId))
            {
                return;
            }

            // Once the last pointer lifts, the two-pointer cancel stops applying, so the next
            // gesture can draw.
            if (_activePointers.Count <= 0)
            {
                _maxPointerCount = 0;
            }

            // A release that still has contact, such as a mouse with another button held, ends the
            // gesture instead of recording a tap.
            if (pointerPoint.IsInContact)
            {
                CompleteGesture();
                return;
            }

            // save tap
            var id = _idGen.Next();
            // The spotlight point is saved before the up event reaches the recognizer, because
            // _gestureRecognizer_Tapped reads it. It gets a fresh id, timestamp 0, pivot radius 5
            // and range radius 50.
            _tapPointStore.Save(id, new TrajectoryPoint(id.ToString(System.Globalization.CultureInfo.InvariantCulture), TrajectoryMode.Spotlight, pointerPoint.Position, 0, PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.Spotlight), PointerTrackerSpecifications.Color, 5, 50));

            try
            {
                // A failure here is logged, and the gesture is forced to complete so the
                // recognizer does not stay mid-gesture.
                _gestureRecognizer.ProcessUpEvent(pointerPoint);
            }
            catch (Exception ex)
            {
                Logging.Log.Warn(ex);
                CompleteGesture();
            }
        }

        /// <summary>
        /// Pen と Touch が押されたときの処理を規定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CoreWindow_PointerPressed(CoreWindow sender, PointerEventArgs args)
        {
            try
            {
                // A repeated press for a pointer that is already tracked is dropped before it
                // reaches the recognizer.
                if (_activePointers.Contains(args.CurrentPoint.PointerId))
                {
                    return;
                }

                // Mouse presses count only with the left button; other clicks are neither tracked
                // nor passed to the recognizer.
                if (args.CurrentPoint.PointerDevice.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Mouse
                    && !args.CurrentPoint.Properties.IsLeftButtonPressed)
                {
                    return;
                }

                _activePointers.Add(args.CurrentPoint.PointerId);
                // Example: two fingers down gives 2 here, and it stays 2 after one lifts, until
                // both are up.
                _maxPointerCount = Math.Max(_maxPointerCount, _activePointers.Count);
                _gestureRecognizer.ProcessDownEvent(args.CurrentPoint);
            }
            catch (Exception ex)
            {
                Logging.Log.Warn(ex);
            }
        }

        /// <summary>
        /// マウスが動いた時の処理を規定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CoreWindow_PointerMoved(CoreWindow sender, PointerEventArgs args)
        {
            try
            {
                // Every move is forwarded before the active check, including hovers with no
                // accepted press; an exception is logged, and the move is still handled below.
                _gestureRecognizer.ProcessMoveEvents(args.GetIntermediatePoints());
            }
            catch (Exception ex)
            {
                Logging.Log.Warn(ex);
            }

            if (!_isActive)
            {
                return;
            }

            // Hover moves, with no accepted press, report nothing.
            if (_activePointers.Count > 0)
            {
                if (!_inManipulation)
                {
                    return;
                }

                if (_maxPointerCount >= 2)
                {
                    // ジェスチャ中にポインタが増えたらキャンセル
                    return;
                }

                var pointerDevice = args.CurrentPoint.PointerDevice;

                TrajectorySmoother smoother;
                // The first accepted move for a pointer creates its smoother.
                if (!_smootherDictionary.TryGetValue(args.CurrentPoint.PointerId, out smoother))
                {
                    smoother = new TrajectorySmoother(TrajectoryMode.LaserPointer, PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.LaserPointer), PointerTrackerSpecifications.Color, 5, 5);
                    _smootherDictionary.Add(args.CurrentPoint.PointerId, smoother);
                }

                TrajectoryInfo info;
                // A new trajectory takes its start time from the last intermediate point when
                // there is one, and otherwise from the current point.
                if (!_trajectoryIndex.TryGetValue(args.CurrentPoint.PointerId, out info))
                {
                    // 描き始め
                    if (args.GetIntermediatePoints().Any())
                    {
                        var displayPoint = args.GetIntermediatePoints().Last();
                        info = new TrajectoryInfo(_idGen.Next(), displayPoint.Timestamp);
                    }
                    else
                    {
                        info = new TrajectoryInfo(_idGen.Next(), args.CurrentPoint.Timestamp);
                    }
                    _trajectoryIndex.Add(args.CurrentPoint.PointerId, info);
                }

                // Reassigns the id when time runs backwards, or when more than uint.MaxValue
                // microseconds, about 71.6 minutes, have passed since the start. The smoother is
                // reset so old samples do not average into the new trajectory.
                if (info.StartMicroseconds > args.CurrentPoint.Timestamp
                    || (args.CurrentPoint.Timestamp - info.StartMicroseconds) > uint.MaxValue)
                {
                    // 子機の再起動を感知したら、 ID を割り振りなおす

                    info = new TrajectoryInfo(_idGen.Next(), args.CurrentPoint.Timestamp);
                    _trajectoryIndex[args.CurrentPoint.PointerId] = info;
                    smoother.Reset();
                }

                // Pen moves keep raw positions and other devices get averaged ones; the id is
                // passed as an invariant-culture string.
                var channelPoints = smoother.Filter(info.Id.ToString(System.Globalization.CultureInfo.InvariantCulture), info.StartMicroseconds, args.GetIntermediatePoints(), (pointerDevice.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Pen));
                // Smoothing actually runs here, because AddPoints enumerates the deferred
                // sequence.
                _pendingTrajectoryDictionary.AddPoints(info.Id, channelPoints);

                // Handlers receive every trajectory id of the current gesture, including ids whose
                // lists were emptied after earlier moves.
                OnNotifyPoints(_pendingTrajectoryDictionary);

                // Empties the lists for the next move but keeps the ids and their lists until
                // ClearPendingPoints recycles them.
                _pendingTrajectoryDictionary.ClearValues();

            }
        }

        /// <summary>
        /// このオブジェクトによって使用されているリソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // Only detaches through Disable, so a second call does nothing; _isEnabled is left as
            // it is, so setting IsEnabled again would reattach.
            Disable();
        }
    }
}
