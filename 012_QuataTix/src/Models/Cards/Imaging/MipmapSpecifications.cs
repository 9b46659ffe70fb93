/*
 * Chooses the mipmap level that suits an on-screen pixel count and turns a level back into a pixel
 * size. A level's numeric value is treated as a width on a 4:3 screen, so its area is width ×
 * width × 3 / 4. Estimate places each boundary 20% of the way between the widths of two
 * neighbouring levels and picks the level whose range contains the area. The Size overload first
 * derives that area from the content and render sizes, with a different computation when filling.
 */
namespace QuataTix.Models.Cards.Imaging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Windows.Foundation;
    using DravoNia.Foundation;
    using DravoNia.UI;

    /// <summary>
    /// ユーザーが操作する感覚に基づいた縮小の境界を管理します。
    /// </summary>
    public static class MipmapSpecifications
    {
        /// <summary>
        /// 横幅から 4:3 画面で想定されるピクセル数を求めます。
        /// </summary>
        /// <param name="width">横幅。</param>
        /// <returns>ピクセル数。</returns>
        private static double GetArea(double width)
        {
            // Example: a width of 120 gives 120 × 120 × 3 / 4 = 10800.
            return width * width * 3 / 4;
        }

        /// <summary>
        /// 指定されたサイズのピクセル数の推定値を返します。
        /// </summary>
        /// <param name="level">指定するサイズ。</param>
        /// <returns>推定されたピクセル数。</returns>
        private static double GetArea(MipmapLevel level)
        {
            return GetArea((double)level);
        }

        /// <summary>
        /// 指定されたサイズを引き伸ばさずに、ピクセル数が sizeLimit を超えない範囲で最大化されるサイズを求めます。
        /// </summary>
        /// <param name="level">求めるサイズ。</param>
        /// <param name="aspectSize">大きさ。</param>
        /// <returns>ピクセルサイズ。</returns>
        public static PixelSize GetSize(MipmapLevel level, Size aspectSize)
        {
            // The target pixel count comes from the level's 4:3 area estimate; aspectSize only
            // supplies the shape.
            return Math2D.FitWithinArea(GetArea(level), aspectSize).ToPixelSize();
        }

        /// <summary>
        /// 指定された両端レベルにおける中間境界値を求めます。
        /// </summary>
        /// <param name="low">低境界。</param>
        /// <param name="high">高境界。</param>
        /// <param name="ratio">比。</param>
        /// <returns>指定された比率における中間境界値。</returns>
        private static double GetThreshold(MipmapLevel low, MipmapLevel high, double ratio)
        {
            var dlow = (int)low;
            var dhigh = (int)high;
            // Interpolates the width, not the area, and then squares it. If the levels' values are
            // 200 and 400, 20% of the way gives 240 and an area of 43200, which matches the listed
            // boundary.
            return GetArea(dlow + ((dhigh - dlow) * ratio));
        }

        /// <summary>
        /// ピクセル数に対する推定レベルを以下の規則に従って求めます。
        /// level100: 10800 未満
        /// level200: 10800 以上、43200 未満
        /// level400: 43200 以上、172800 未満
        /// level800: 172800 以上
        /// </summary>
        /// <param name="area">ピクセル数。</param>
        /// <returns>推定されるレベル。</returns>
        public static MipmapLevel Estimate(double area)
        {
            // Each boundary sits 20% of the way from the lower level's width to the higher one's.
            // The higher level is therefore chosen well before the area reaches that level's own
            // size.
            var threshold100_200 = GetThreshold(MipmapLevel.Level100, MipmapLevel.Level200, 0.2);
            var threshold200_400 = GetThreshold(MipmapLevel.Level200, MipmapLevel.Level400, 0.2);
            var threshold400_800 = GetThreshold(MipmapLevel.Level400, MipmapLevel.Level800, 0.2);

            // The comparisons are strict, so an area exactly on a boundary goes to the higher
            // level.
            if (area < threshold100_200)
            {
                return MipmapLevel.Level100;
            }
            else if (area < threshold200_400)
            {
                return MipmapLevel.Level200;
            }
            else if (area < threshold400_800)
            {
                return MipmapLevel.Level400;
            }
            else
            {
                return MipmapLevel.Level800;
            }
        }

        /// <summary>
        /// アスペクトに従って指定する矩形に対する推定レベルを求めます。
        /// </summary>
        /// <param name="contentSize">全体のサイズ。</param>
        /// <param name="renderSize">描画領域のサイズ。</param>
        /// <param name="isFilling">埋める感覚で求めるかどうか。</param>
        /// <returns>推定されるレベル。</returns>
        public static MipmapLevel Estimate(Size contentSize, Size renderSize, bool isFilling)
        {
            if (isFilling)
            {
                // fit 矩形を求め、等倍を基準とした renderSize から 表示倍率 を定め、
                // 表示倍率からピクセル数を概算する。
                var fit = Math2D.CreateUniformRect(renderSize, contentSize);
                // A zero, NaN or infinite fitted side would make the ratios below infinite or NaN,
                // so the smallest level is returned instead.
                if (fit.Width.IsNaNOrInfinityOrZero(1e-10) || fit.Height.IsNaNOrInfinityOrZero(1e-10))
                {
                    return MipmapLevel.Level100;
                }

                // 等倍に対して描画サイズがどれだけ拡大されるか
                var ratioW = renderSize.Width / fit.Width;
                var ratioH = renderSize.Height / fit.Height;
                // The content size is scaled on each axis by how much the render size exceeds the
                // fitted rectangle, so free space around the fit raises the estimated pixel count.
                var realW = contentSize.Width * ratioW;
                var realH = contentSize.Height * ratioH;

                return Estimate(realW * realH);
            }
            else
            {
                // fit 矩形を求め、そのピクセル数を概算する。
                var fit = Math2D.CreateUniformRect(contentSize, renderSize);
                // Without filling, the estimate is simply the area of the rectangle that
                // CreateUniformRect returns.
                return Estimate(fit.Width * fit.Height);
            }
        }

        /// <summary>
        /// 指定されたレベルが下限に満たないレベルを列挙します。この列挙は、値の小さい順に返されます。
        /// </summary>
        /// <param name="threshold">下限となるレベル。</param>
        /// <returns>列挙子。</returns>
        public static IEnumerable<MipmapLevel> EnumerateLowerLevels(MipmapLevel threshold)
        {
            // Enum.GetValues returns values ordered by their underlying numbers, so the filter
            // keeps ascending order. The threshold level itself is excluded.
            return ((MipmapLevel[])Enum.GetValues(typeof(MipmapLevel))).Where(level => level < threshold);
        }
    }
}
