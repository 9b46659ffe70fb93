using System.Runtime.InteropServices;

namespace QuataTix.ViewModels.ScreenSharing.Trajectory
{
    // ポインタ座標を .NET オブジェクト変換せず参照するための構造体。
    [StructLayout(LayoutKind.Sequential)]
    public struct TrajectoryPointNative
    {
        /// <summary>
        /// Sequential layout keeps the fields in the order X, Y, time: 4+4+4 = 12 bytes, matching
        /// PointStructSize.
        /// </summary>
        public float X;             // X 座標
        public float Y;             // Y 座標
        public uint HundredMicroseconds;            // 相対的な時間単位
    }
}
