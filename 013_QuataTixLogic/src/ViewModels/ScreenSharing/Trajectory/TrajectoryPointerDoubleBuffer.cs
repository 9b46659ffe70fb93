/*
 * Collects trajectory points per pointer into a back map and hands a front map to readers, using
 * two TrajectoryPointerBuffer instances held in a DoubleBuffer. PushBack appends incoming points
 * into the back, and Flip delegates to the DoubleBuffer. GetFront and ClearFront act on whatever
 * the DoubleBuffer currently exposes as Front. Ring buffers emptied by ClearFront go into a queue,
 * and PushBack reuses them for new pointer ids instead of allocating.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using QuataTix.Logic.Services.Messages;
using System.Collections.Generic;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Trajectory
{
    public sealed class TrajectoryPointerDoubleBuffer
    {
        private readonly Queue<RingBuffer<TrajectoryPoint>> _ringBufferCache;
        private readonly DoubleBuffer<TrajectoryPointerBuffer> _doubleBuffer;

        public TrajectoryPointerDoubleBuffer()
        {
            _doubleBuffer = new DoubleBuffer<TrajectoryPointerBuffer>();
            _doubleBuffer.Front = new TrajectoryPointerBuffer();
            _doubleBuffer.Back = new TrajectoryPointerBuffer();

            _ringBufferCache = new Queue<RingBuffer<TrajectoryPoint>>();
        }

        public void PushBack(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> points)
        {
            var back = _doubleBuffer.Back;

            foreach(var entry in points)
            {
                RingBuffer<TrajectoryPoint> buffer;

                // A pointer id seen for the first time in this back map takes a cached ring buffer
                // if one exists, otherwise a new RingBuffer created with 500, the same count
                // TrajectoryPointerSerializer writes at most.
                if(!back.TryGetBuffer(entry.Key, out buffer))
                {
                    if (_ringBufferCache.Count > 0)
                    {
                        buffer = _ringBufferCache.Dequeue();
                    }
                    else
                    {
                        buffer = new RingBuffer<TrajectoryPoint>(500);
                    }

                    back.AddBuffer(entry.Key, buffer);
                }

                foreach(var pt in entry.Value)
                {
                    buffer.Push(pt);
                }
            }
        }

        public void Flip()
        {
            _doubleBuffer.Flip();            
        }

        public TrajectoryPointerBuffer GetFront()
        {
            return _doubleBuffer.Front;
        }

        public void ClearFront()
        {
            var front = _doubleBuffer.Front;

            foreach(var entry in front)
            {
                // Each ring buffer is emptied before it is cached, so a reused buffer carries no
                // old points into another pointer.
                entry.Value.Clear();
                _ringBufferCache.Enqueue(entry.Value);
            }

            front.Clear();
        }

        public void Reset()
        {
            // Unlike ClearFront, Reset discards the cached buffers and the ring buffers held by
            // both maps instead of recycling them.
            _ringBufferCache.Clear();
            _doubleBuffer.Front.Clear();
            _doubleBuffer.Back.Clear();
        }
    }
}
