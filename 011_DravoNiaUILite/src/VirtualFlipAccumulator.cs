/*
 * Accumulates an offset and clamps it like the scroll viewer's private accumulator, but
 * EndAccumulation also snaps the clamped value to a whole multiple of itemSize.
 */
using System;

namespace DravoNia.UI.Lite
{
    public sealed class VirtualFlipAccumulator
    {
        private double _value;

        public void BeginAccumulation(double value)
        {
            _value = value;
        }

        public void Accumulate(double value)
        {
            _value += value;
        }

        public double Report(double areaSize, double itemSize, double overScale = 0)
        {
            var min = Math.Max(-(areaSize - itemSize), Math.Min(0, _value));
            var rel = _value - min;
            return min + rel * overScale;
        }

        public double EndAccumulation(double areaSize, double itemSize)
        {
            // Division truncates toward zero: with a bound of -2000, a value of -1450 gives -1.45,
            // then -1, then -1000.
            var i = (int)(Math.Max(-(areaSize - itemSize), Math.Min(0, _value)) / itemSize);
            return i * itemSize;
        }
    }
}
