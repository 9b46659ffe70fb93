/*
 * Keeps a running offset and clamps it to the range a row of items can move through.
 * BeginAccumulation sets the start and Accumulate adds deltas. Report gives a clamped value with
 * optional overshoot, and EndAccumulation snaps the clamped value to a multiple of the item size.
 */
#region Using Directives

using System;

using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using Windows.Foundation.Collections;

#endregion

namespace QuataTix.UI.ItemsControls
{
    #region Using Directives

    using Math = System.Math;

    #endregion

    public sealed class VirtualFlipAccumulator
    {
        #region Fields

        double _value;

        #endregion

        #region Regulars

        public void BeginAccumulation(double value)
        {
            _value = value;
        }

        public void Accumulate(double value)
        {
            _value += value;
        }

        public double Report(double areaSize, double itemSize, double overScale=0)
        {
            // Clamps to [-(areaSize - itemSize), 0], and the excess is scaled by overScale.
            // Example: area 300, item 100, value 50, overScale 0.5 gives clamped 0, delta 50,
            // result 25.
            var adjustedValue = Math.Max(-(areaSize - itemSize), Math.Min(0, _value));
            var delta = _value - adjustedValue;
            var result = adjustedValue + delta * overScale;

            return result;
        }

        public double EndAccumulation(double areaSize, double itemSize)
        {
            var adjustedValue = Math.Max(-(areaSize - itemSize), Math.Min(0, _value));

            // The int cast truncates toward zero, so with item 100 a clamped -150 gives -100.
            return (int)(adjustedValue / itemSize) * itemSize;
        }

        #endregion
    }
}
