using System;

namespace QuataTix.ViewModels.ScreenSharing.Trajectory
{
    /// <summary>
    /// トラジェクトリ ポインタの仕様を表す値を保持します。
    /// </summary>
    public static class TrajectoryPointerSpecifications
    {
        /// <summary>
        /// 動作点の最大数を取得します。
        /// </summary>
        public const Int32 MaxStrokePoint = 500;

        /// <summary>
        /// 動作点構造体のサイズを取得します。
        /// </summary>
        public const Int32 PointStructSize = 12;
    }
}
