/*
 * Packs at most 500 trajectory points into a reused scratch array at 12 bytes per point and
 * returns the written part as a Base64 string.
 */
namespace QuataTix.ViewModels.ScreenSharing.Trajectory
{
    using System;

    using DravoNia.Foundation;
    using DravoNia.Logging;
    using DravoNia.UI.Lite;

    /// <summary>
    /// フレームの軌跡情報を指定したバイト列へ変換する機能を提供します。
    /// </summary>
    public sealed class TrajectoryPointerSerializer
    {
        readonly byte[] _work;

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public TrajectoryPointerSerializer()
        {
            _work = new byte[12 * 500];
        }

        /// <summary>
        /// フレームの軌跡情報をファイルに書き込めるデータ形式に変換します。
        /// </summary>
        /// <param name="buffer">フレームの列挙元となるリングバッファー</param>
        /// <returns>シリアライズされたバイト列の Base64 文字列</returns>
        public unsafe string Serialize(RingBuffer<TrajectoryPoint> buffer)
        {
            // Only the first 500 indexed points fit in the array. For example, 300 points give
            // 3600 bytes.
            var length = Math.Min(buffer.Count, 500);
            fixed (byte* pbuf = _work)
            {
                var ptr = (TrajectoryPointNative*)pbuf;
                for(var i = 0; i < length; i++)
                {
                    var item = buffer[i];
                    ptr->X = (float)item.Point.X;
                    ptr->Y = (float)item.Point.Y;
                    // Time is stored in units of 100 microseconds and truncated, so 1,234,567
                    // microseconds becomes 12345.
                    ptr->HundredMicroseconds = (uint)(item.Microseconds / 100UL);
                    ptr++;
                }
            }
            // Only the bytes written by this call are encoded, so bytes left over from a longer
            // earlier call never appear.
            return Convert.ToBase64String(_work, 0, 12 * length);
        }
    }
}
