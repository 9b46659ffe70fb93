/*
 * Collects trajectory points per pointer into the back buffer of a DoubleBuffer and lets readers
 * take the front buffer, recycling ring buffers between the two. PushBack appends to whichever
 * buffer is Back, giving each new pointer ID a ring buffer taken from the cache or newly made with
 * room for 500 points. Flip delegates to the DoubleBuffer. ClearFront empties the ring buffers of
 * the front buffer and queues them in the cache for later PushBack calls.
 */
namespace QuataTix.ViewModels.ScreenSharing.Trajectory
{
    using System.Collections.Generic;

    using DravoNia.Foundation;
    using DravoNia.UI.Lite;

    /// <summary>
    /// ポインターのダブルバッファーを表します。
    /// </summary>
    public sealed class TrajectoryPointerDoubleBuffer
    {
        /// <summary>
        /// Holds ring buffers emptied by ClearFront, which PushBack reuses instead of allocating
        /// new ones.
        /// </summary>
        readonly Queue<RingBuffer<TrajectoryPoint>> _ringBufferCache;
        readonly DoubleBuffer<TrajectoryPointerBuffer> _doubleBuffer;
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public TrajectoryPointerDoubleBuffer()
        {
            _doubleBuffer = new DoubleBuffer<TrajectoryPointerBuffer>();
            _doubleBuffer.Front = new TrajectoryPointerBuffer();
            _doubleBuffer.Back = new TrajectoryPointerBuffer();
            _ringBufferCache = new Queue<RingBuffer<TrajectoryPoint>>();
        }

        /// <summary>
        /// スクリーン位置と時間をポインターの ID を指定して、バックバッファーにプッシュします。
        /// </summary>
        /// <param name="points">ポインターの座標</param>
        public void PushBack(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> points)
        {
            var dic = _doubleBuffer.Back;
            foreach (var item in points)
            {
                RingBuffer<TrajectoryPoint> rring;
                if (!dic.TryGetBuffer(item.Key, out rring))
                {
                    if(_ringBufferCache.Count > 0)
                    {
                        rring = _ringBufferCache.Dequeue();
                    }
                    else
                    {
                        // The capacity of 500 matches the most points TrajectoryPointerSerializer
                        // writes.
                        rring = new RingBuffer<TrajectoryPoint>(500);
                    }
                    dic.AddBuffer(item.Key, rring);
                }
                foreach (var coords in item.Value)
                {
                    // Points are appended in the order the enumerable yields them. The back buffer
                    // is not cleared here, so points accumulate across PushBack calls for the same
                    // ID.
                    rring.Push(coords);
                }
            }
        }

        /// <summary>
        /// バッファーを反転し、フロントバッファーを取得できるようにします。
        /// </summary>
        public void Flip()
        {
            _doubleBuffer.Flip();
        }

        /// <summary>
        /// フロントバッファーを返します。
        /// </summary>
        /// <returns>フロントバッファー</returns>
        public TrajectoryPointerBuffer GetFront()
        {
            return _doubleBuffer.Front;
        }

        public void ClearFront()
        {
            var front = _doubleBuffer.Front;
            foreach (var item in front)
            {
                // Each ring buffer is emptied before it is cached, so a reused one starts with no
                // points.
                item.Value.Clear();
                _ringBufferCache.Enqueue(item.Value);
            }
            front.Clear();
        }

        /// <summary>
        /// ダブルバッファーをクリアします。
        /// </summary>
        public void Reset()
        {
            // Clearing the cache drops its ring buffers. The entries of both buffers are then
            // removed without clearing or caching their ring buffers.
            _ringBufferCache.Clear();
            _doubleBuffer.Front.Clear();
            _doubleBuffer.Back.Clear();
        }
    }
}
