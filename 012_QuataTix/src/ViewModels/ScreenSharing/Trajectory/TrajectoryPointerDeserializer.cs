/*
 * Rebuilds trajectory points from a Base64 string. Each fixed-size record is read as X, Y and a
 * time count, and each point is pushed into the given pointer with the shared ID, mode, duration,
 * color and radii.
 */
namespace QuataTix.ViewModels.ScreenSharing.Trajectory
{
    using System;

    using DravoNia.UI.Lite;
    using Windows.Foundation;
    using Windows.UI;

    /// <summary>
    /// <see cref="TrajectoryPointerSerializer"/> が書いたバイト列から軌跡の点を復元します。
    /// </summary>
    public static class TrajectoryPointerDeserializer
    {
        /// <summary>
        /// Base64 の点列を読み、各点を同じ軌跡 ID、モード、色、半径でポインターへ追加します。
        /// </summary>
        public static void Deserialize(string trajectoryId, TrajectoryMode mode, double duration, Color color, double pivotRadius, double rangeRadius, string points, TrajectoryPointer pointer)
        {
            var bytes = Convert.FromBase64String(points);
            // Whole records only, capped at MaxStrokePoint: a buffer holding two and a half
            // records yields two points, and any trailing bytes are ignored.
            var count = Math.Min(bytes.Length / TrajectoryPointerSpecifications.PointStructSize, TrajectoryPointerSpecifications.MaxStrokePoint);
            for (var i = 0; i < count; i++)
            {
                var offset = i * TrajectoryPointerSpecifications.PointStructSize;
                // BitConverter reads with the machine's byte order, so the writer must use the
                // same order.
                var x = BitConverter.ToSingle(bytes, offset);
                var y = BitConverter.ToSingle(bytes, offset + 4);
                var hundredMicroseconds = BitConverter.ToUInt32(bytes, offset + 8);
                // Multiplying by 100UL widens the 32-bit count to 64 bits before scaling, so the
                // product cannot overflow.
                pointer.PushPoint(new TrajectoryPoint(trajectoryId, mode, new Point(x, y), hundredMicroseconds * 100UL, duration, color, pivotRadius, rangeRadius));
            }
        }
    }
}
