/*
 * Blittable trajectory point made of two floats and a uint laid out in order. That is 12 bytes
 * with no padding, which matches PointStructSize.
 */
using System.Runtime.InteropServices;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Trajectory
{
    /// <summary>
    /// UIスレッド以外から安全に扱うことができる型として、TrajectoryPointを再定義。
    /// 構造体は細かく分けることでスレッド間の整合性が妙な状態になる可能性あり。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TrajectoryPointNative
    {
        public float X;
        public float Y;
        // 100 マイクロ秒で数えます。
        public uint HundredMicroseconds;
    }
}
