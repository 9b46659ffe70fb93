/*
 * Maps pointer ids to their ring buffers of trajectory points, with lookup, add, count, clear and
 * enumeration passed straight to the underlying dictionary. AddBuffer uses Dictionary.Add, so a
 * pointer id that is already present throws instead of replacing its buffer, and TryGetBuffer
 * should be checked first. Clear drops the map entries but leaves the ring buffers themselves
 * untouched.
 */
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Services.Messages;
using System.Collections.Generic;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using DravoNia.UI.Lite;
using System.Collections;
using DravoNia.Foundation;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Trajectory
{
    public sealed class TrajectoryPointerBuffer : IEnumerable<KeyValuePair<uint, RingBuffer<TrajectoryPoint>>>
    {
        private readonly Dictionary<uint, RingBuffer<TrajectoryPoint>> _dictionary;

        public TrajectoryPointerBuffer()
        {
            _dictionary = new Dictionary<uint, RingBuffer<TrajectoryPoint>>();
        }

        public bool TryGetBuffer(uint pointerId, out RingBuffer<TrajectoryPoint> buffer)
        {
            return _dictionary.TryGetValue(pointerId, out buffer);
        }

        public void AddBuffer(uint pointerId, RingBuffer<TrajectoryPoint> buffer)
        {
            _dictionary.Add(pointerId, buffer);
        }

        public int Count => _dictionary.Count;

        public void Clear()
        {
            _dictionary.Clear();
        }

        public IEnumerator<KeyValuePair<uint, RingBuffer<TrajectoryPoint>>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
