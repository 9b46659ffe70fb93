using Windows.Foundation;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// <see cref="DXPinchGestureRecognizer.PinchOutCommand"/> の有効/無効を判断するのに使用する情報を格納するクラスです。
    /// </summary>
    public sealed class DXPinchOutCommandArgs
    {
        /// <summary>
        /// 指定した値を使用して初期化されたオブジェクトを初期化します。
        /// </summary>
        /// <param name="scaleX">X 方向の倍率。</param>
        /// <param name="scaleY">Y 方向の倍率。</param>
        /// <param name="pivot">ピボット。ビュー座標（<see cref="DXView"/> を基準とした座標）。</param>
        public DXPinchOutCommandArgs(double scaleX, double scaleY, Point pivot)
        {
            // The scales and the pivot are fixed at construction. Only IsCanceled can be changed
            // afterwards.
            ScaleX = scaleX;
            ScaleY = scaleY;
            Pivot = pivot;
        }

        /// <summary>
        /// 中止するかどうかを判定する値。
        /// </summary>
        /// <returns><see cref="DXPinchGestureRecognizer.PinchOutCommand"/> を中止する場合は true、それ以外の場合は false</returns>
        public bool IsCanceled
        {
            // Handlers set this to true to veto the pinch-out command. It starts as false, so the
            // command goes ahead unless someone objects.
            get;
            set;
        }

        /// <summary>
        /// X 方向の拡大比を取得する値。
        /// </summary>
        /// <returns>X 方向の拡大比。</returns>
        public double ScaleX
        {
            get;
            private set;
        }

        /// <summary>
        /// Y 方向の拡大比を取得する値。
        /// </summary>
        /// <returns>Y 方向の拡大比。</returns>
        public double ScaleY
        {
            get;
            private set;
        }

        /// <summary>
        /// ピボットを取得する値。
        /// </summary>
        /// <returns>ピボット。ビュー座標（<see cref="DXView"/> を基準とした座標）。</returns>
        /// <remarks>このピボットは中心ではありません。</remarks>
        public Point Pivot
        {
            // The pivot is in view coordinates. It is the fixed point of the scaling, not the
            // centre of the pinch.
            get;
            private set;
        }
    }
}
