/*
 * Keeps progress values in a percentage range by passing them to Math2D.Clamp with bounds 0 and
 * 100.
 */
namespace DravoNia.Foundation
{
    public static class ProgressUtils
    {
        /// <summary>
        /// 進捗の値を0%~100%の範囲に丸めます。
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public static double ClampProgressPercentage(double progress)
        {
            return Math2D.Clamp(progress, 0, 100);
        }
    }
}
