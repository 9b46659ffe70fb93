/*
 * Maps pointer IDs to ring buffers of trajectory points, one buffer per pointer, and exposes them
 * for enumeration. It is a thin wrapper over a Dictionary, so the dictionary's rules apply: IDs
 * are unique and enumeration order is unspecified.
 */
namespace QuataTix.ViewModels.ScreenSharing.Trajectory
{
    using System.Collections;
    using System.Collections.Generic;

    using DravoNia.Foundation;
    using DravoNia.UI.Lite;

    /// <summary>
    /// ポインターバッファーを表します。
    /// </summary>
    public sealed class TrajectoryPointerBuffer : IEnumerable<KeyValuePair<uint, RingBuffer<TrajectoryPoint>>>
    {
        readonly Dictionary<uint, RingBuffer<TrajectoryPoint>> _dictionary;

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public TrajectoryPointerBuffer()
        {
            _dictionary = new Dictionary<uint, RingBuffer<TrajectoryPoint>>();
        }

        /// <summary>
        /// 指定されたキーに対応するバッファーを検索します。
        /// </summary>
        /// <param name="pointerId">ポインター ID</param>
        /// <param name="buffer">対応するバッファー</param>
        /// <returns>指定されたポインターIDに対するバッファーがあれば<see langword="true"/></returns>
        public bool TryGetBuffer(uint pointerId, out RingBuffer<TrajectoryPoint> buffer)
        {
            // Returns false, with buffer set to null, when the pointer has no buffer yet. Callers
            // then create or reuse one and pass it to AddBuffer.
            return _dictionary.TryGetValue(pointerId, out buffer);
        }

        /// <summary>
        /// バッファーを追加します。
        /// </summary>
        /// <param name="pointerId">ポインター ID</param>
        /// <param name="buffer">追加するバッファー</param>
        public void AddBuffer(uint pointerId, RingBuffer<TrajectoryPoint> buffer)
        {
            // Dictionary.Add throws ArgumentException for an ID that is already present, so
            // callers check TryGetBuffer first.
            _dictionary.Add(pointerId, buffer);
        }

        /// <summary>
        /// 格納しているバッファーの数を取得します。
        /// </summary>
        public int Count
        {
            get
            {
                return _dictionary.Count;
            }
        }

        /// <summary>
        /// バッファーをクリアします。
        /// </summary>
        public void Clear()
        {
            // Only the entries are removed. The ring buffers keep their points unless the caller
            // clears them first, as ClearFront does.
            _dictionary.Clear();
        }

        /// <summary>
        /// 列挙子を取得します。
        /// </summary>
        /// <returns>列挙子</returns>
        public IEnumerator<KeyValuePair<uint, RingBuffer<TrajectoryPoint>>> GetEnumerator()
        {
            // Adding or clearing entries while this enumerator is in use makes it throw
            // InvalidOperationException.
            return _dictionary.GetEnumerator();
        }

        /// <summary>
        /// 列挙子を取得します。
        /// </summary>
        /// <returns>列挙子</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
