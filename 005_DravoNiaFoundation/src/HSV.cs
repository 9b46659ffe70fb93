using System;

using Windows.UI;

using C = System.Diagnostics.Contracts.Contract;
using M = System.Math;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Defines a HSV color model.
    /// </summary>
    public sealed class HSV
    {
        /// <summary>
        /// Gets a value which defines a hue.
        /// </summary>
        public float H
        {
            get;
        }

        /// <summary>
        /// Gets a value which defines a saturation.
        /// </summary>
        public float S
        {
            get;
        }

        /// <summary>
        /// Gets a value which defines a value.
        /// </summary>
        public float V
        {
            get;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HSV"/> class.
        /// </summary>
        /// <param name="hue">
        /// Specifies a hue in the range [0, 360).
        /// </param>
        /// <param name="saturation">
        /// Specifies a saturation in the range [0, 1].
        /// </param>
        /// <param name="brightness">
        /// Specifies a value in the range [0, 1].
        /// </param>
        private HSV(float hue, float saturation, float brightness)
        {
            // Hue must lie in [0, 360). ToRgb depends on this, because it maps H / 60 to sector
            // indices 0 to 5 only.
            if (hue < 0.0f || 360.0f <= hue)
            {
                throw new ArgumentException();
            }

            if (saturation < 0.0f || 1.0f < saturation)
            {
                throw new ArgumentException();
            }

            if (brightness < 0.0f || 1.0f < brightness)
            {
                throw new ArgumentException();
            }

            H = hue;
            S = saturation;
            V = brightness;
        }

        /// <summary>
        /// Converts a RGB color to a <see cref="HSV"/> color.
        /// </summary>
        /// <param name="rgb">
        /// The RGB color to convert.
        /// </param>
        /// <returns>
        /// A converted color.
        /// </returns>
        public static HSV FromRgb(Color rgb)
        {
            // Each channel is scaled from a byte to [0, 1]. For example, 128 becomes about 0.502.
            float r = rgb.R / 255.0f;
            float g = rgb.G / 255.0f;
            float b = rgb.B / 255.0f;

            float max = M.Max(r, M.Max(g, b));
            float min = M.Min(r, M.Min(g, b));

            float v = max;

            float h, s;

            // Comparing against Single.Epsilon amounts to testing for exact equality. A grey input
            // (max equal to min) gets hue 0 and saturation 0, which also avoids dividing by d = 0.
            if (M.Abs(max - min) < +Single.Epsilon)
            {
                h = 0.0f;
                s = 0.0f;
            }
            else
            {
                float d = max - min;

                // The hue sector is chosen by which channel is largest. Red is checked first, so
                // on ties red wins over green and green wins over blue.
                if (M.Abs(max - r) < +Single.Epsilon)
                {
                    h = (g - b) / d;
                }
                else if (M.Abs(max - g) < +Single.Epsilon)
                {
                    h = (b - r) / d + 2.0f;
                }
                else
                {
                    h = (r - g) / d + 4.0f;
                }

                h = h * 60.0f;

                // A negative hue can only come from the red branch when b > g. For example, (255,
                // 0, 255) gives -1 * 60 = -60, which becomes 300.
                if (h < 0.0f)
                {
                    h = h + 360.0f;
                }

                // max is nonzero here because max > min >= 0, so the division is defined. Pure red
                // (255, 0, 0) yields h = 0, s = 1, v = 1.
                s = d / max;
            }

            return new HSV(h, s, v);
        }

        /// <summary>
        /// Converts a <see cref="HSV"/> color to a RGB color.
        /// </summary>
        /// <param name="hsv">
        /// The <see cref="HSV"/> color to convert.
        /// </param>
        /// <returns>
        /// A converted color.
        /// </returns>
        public static Color ToRgb(HSV hsv)
        {
            float v = hsv.V;

            float r, g, b;

            // With zero saturation the hue is ignored and all three channels equal V.
            if (M.Abs(hsv.S) < Single.Epsilon)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                float hh = hsv.H / 60.0f;

                // H is below 360, so i falls in 0 to 5, and f in [0, 1) is the position within
                // that 60-degree sector.
                int i = (int)M.Floor(hh);

                float f = hh - i;

                float p = v * (1.0f - hsv.S);

                float q;

                // On even sectors q rises with f and on odd sectors it falls. For example, H = 90
                // gives i = 1, f = 0.5 and q = v * (1 - 0.5 * S).
                if (i % 2 == 0)
                {
                    q = v * (1.0f - (1.0f - f) * hsv.S);
                }
                else
                {
                    q = v * (1.0f - f * hsv.S);
                }

                switch (i)
                {
                    case 0:
                        r = v;
                        g = q;
                        b = p;
                        break;

                    case 1:
                        r = q;
                        g = v;
                        b = p;
                        break;

                    case 2:
                        r = p;
                        g = v;
                        b = q;
                        break;

                    case 3:
                        r = p;
                        g = q;
                        b = v;
                        break;

                    case 4:
                        r = q;
                        g = p;
                        b = v;
                        break;

                    case 5:
                        r = v;
                        g = p;
                        b = q;
                        break;

                    default:
                        throw new ArgumentException("Invalid hue.", "hsv");
                }
            }

            // Channels are rounded before the byte cast, so 0.502 * 255 becomes 128 rather than
            // being truncated to 127. Alpha is always fully opaque.
            return Color.FromArgb(0xff, (byte)M.Round(r * 255.0f), (byte)M.Round(g * 255.0f), (byte)M.Round(b*255.0f));
        }
    }
}
