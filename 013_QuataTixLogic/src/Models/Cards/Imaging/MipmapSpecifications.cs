/*
 * Converts between pixel areas and MipmapLevel values, treating each level's integer value as the
 * width of a 4:3 image. GetSize fits that area to a given aspect ratio in pixels. Estimate picks a
 * level by comparing an area against thresholds set 20 percent of the way from one level's width
 * to the next. The Size-based overload first works out the drawn area for either filling or
 * fitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.Logging;
using DravoNia.UI;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Imaging
{
    /// <summary>
    /// ミップマップ画像の仕様に関する定数および計算方法を提示します。
    /// </summary>
    public static class MipmapSpecifications
    {
        #region Methods

        /// <summary>
        /// 指定した横幅の画像が占める面積を取得します。
        /// </summary>
        /// <param name="width">画像の横幅。</param>
        /// <returns>面積。</returns>
        private static double GetArea(double width)
        {
            // Area of a 4:3 rectangle of the given width, its height being three quarters of it:
            // width 400 gives 400 × 400 × 3 / 4 = 120000.
            return width*width*3.0/4.0;
        }

        /// <summary>
        /// 指定したミップマップレベルに対応する面積を取得します。
        /// </summary>
        /// <param name="level">ミップマップレベルにを表す <see cref="MipmapLevel"/> 値。</param>
        /// <returns>面積。</returns>
        private static double GetArea(MipmapLevel level)
        {
            return GetArea((double) (int) level);
        }

        /// <summary>
        /// 指定したアスペクト比と面積から横幅を取得します。
        /// </summary>
        /// <param name="level">ミップマップレベルを表す <see cref="MipmapLevel"/> 値。</param>
        /// <param name="aspectSize">縦横比を反映するための大きさを表す <see cref="Size"/> 構造体。</param>
        /// <returns>縦横比が反映されたミップマップレベルと一致するピクセル数の大きさを表す <see cref="DravoNia.Foundation.PixelSize"/> 構造体。</returns>
        public static DravoNia.Foundation.PixelSize GetSize(MipmapLevel level, Size aspectSize)
        {
            return DravoNia.Foundation.Math2D.ToPixelSize(DravoNia.Foundation.Math2D.FitWithinArea(GetArea(level), aspectSize));
        }

        private static double GetThreshold(MipmapLevel low, MipmapLevel high, double ratio)
        {
            var l = (int) low;
            var h = (int) high;
            // The 20 percent step is taken on width and then squared, not taken on area: for
            // levels of value 100 and 200, the width is 120 and the threshold area is 10800.
            return GetArea(l + (h - l)*ratio);
        }

        /// <summary>
        /// 指定した面積から最も適したミップマップのレベルを推定します。
        /// </summary>
        /// <param name="area">面積を表す数値。</param>
        /// <returns><see cref="MipmapLevel"/> 値。</returns>
        public static MipmapLevel Estimate(double area)
        {
            // Checks run from the smallest level upward, and the first threshold the area is below
            // wins; anything at or above the last threshold, and NaN, for which every comparison
            // is false, ends as Level800.
            if (area < GetThreshold(MipmapLevel.Level100, MipmapLevel.Level200, 0.2))
            {
                return MipmapLevel.Level100;
            }

            if (area < GetThreshold(MipmapLevel.Level200, MipmapLevel.Level400, 0.2))
            {
                return MipmapLevel.Level200;
            }

            if (area < GetThreshold(MipmapLevel.Level400, MipmapLevel.Level800, 0.2))
            {
                return MipmapLevel.Level400;
            }

            return MipmapLevel.Level800;
        }

        /// <summary>
        /// 指定した画像の大きさからミップマップのレベルを推定します。
        /// </summary>
        /// <param name="contentSize">タイルの大きさ。</param>
        /// <param name="renderSize">描画領域の大きさ。</param>
        /// <param name="isFilling">画像の大きさと比率を維持したまま領域を埋めるなら <c>true</c> を指定します。アスペクト比を維持したままアスペクト比に収めるなら <c>false</c> を指定します。</param>
        /// <returns><see cref="MipmapLevel"/> 値。</returns>
        public static MipmapLevel Estimate(Size contentSize, Size renderSize, bool isFilling)
        {
            if (isFilling)
            {
                var paintSize = DravoNia.Foundation.Math2D.CreateUniformRect(renderSize, contentSize);
                // A zero, NaN or infinite side would spoil the divisions below, so the smallest
                // level is returned.
                if (DravoNia.Foundation.Math2D.IsNaNOrInfinityOrZero(paintSize.Width, 1e-10) || DravoNia.Foundation.Math2D.IsNaNOrInfinityOrZero(paintSize.Height, 1e-10))
                {
                    return MipmapLevel.Level100;
                }

                var wp = renderSize.Width/paintSize.Width;
                var hp = renderSize.Height/paintSize.Height;
                var ow = contentSize.Width*wp;
                // Scales the content size by how far the render size exceeds the paint size:
                // render 200 × 100 with paint 100 × 100 gives factors 2 and 1, so content 100 ×
                // 100 becomes 200 × 100, an area of 20000.
                var oh = contentSize.Height*hp;

                return Estimate(ow*oh);
            }
            else
            {
                // When fitting, the area of the fitted paint rectangle is used directly.
                var paintSize = DravoNia.Foundation.Math2D.CreateUniformRect(contentSize, renderSize);
                return Estimate(paintSize.Width*paintSize.Height);
            }
        }

        /// <summary>
        /// 指定した閾値未満で列挙可能なミップマップレベルを <see cref="Enum.GetValues"/> から取得して列挙します。
        /// </summary>
        /// <param name="threshold">ミップマップレベルの閾値。</param>
        /// <returns><see cref="MipmapLevel"/> を要素として持つ <see cref="IEnumerable{T}"/> の実装。</returns>
        public static IEnumerable<MipmapLevel> EnumerateLowerLevels(MipmapLevel threshold)
        {
            // Comparison is on underlying values, so only levels strictly below threshold are
            // yielded, in ascending order.
            return
                ((MipmapLevel[]) Enum.GetValues(typeof (MipmapLevel))).Where(level => level < threshold);
        }

        #endregion
    }
}
