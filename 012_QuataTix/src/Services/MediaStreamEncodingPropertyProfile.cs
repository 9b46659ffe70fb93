using System;
using System.Collections.Generic;
using DravoNia.UI;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;

namespace QuataTix.Services
{
    /// <summary>
    /// Wraps image or video encoding properties of a capture stream and describes them by size,
    /// aspect ratio and frame rate for display.
    /// </summary>
    public class MediaStreamEncodingPropertyProfile : IEquatable<MediaStreamEncodingPropertyProfile>, ITextHolder
    {
        private readonly IMediaEncodingProperties _properties;
        private readonly MediaStreamType _mediaStreamType;
        public readonly EncodingPropertyType PropertyType;

        /// <summary>
        /// A mapping of well-known <see cref="Windows.Foundation.Size" />s to a
        /// human-friendly aspect ratio representation.
        /// </summary>
        static readonly Dictionary<Size, string> KnownAspectRatios = new Dictionary<Size, string>
        {
            // "21:9"
            {new Size(2560, 1080), "21:9"},
            {new Size(3440, 1440), "21:9"},
            {new Size(5120, 2160), "21:9"},

            // "16:5"
            {new Size(2048, 900), "16:5"},

            // "17:9" - basically 16:9 with a few extra pixels on either side.
            {new Size(2048, 1080), "17:9"},
            {new Size(4096, 2160), "17:9"},
            {new Size(8192, 4320), "17:9"},

            // "16:9"
            {new Size(854, 480), "16:9"},
            {new Size(1366, 768), "16:9"},
            {new Size(1024, 600), "16:9"},
            {new Size(848, 480), "16:9"},

            // "4:3"
            {new Size(480, 234), "4:3"},
            {new Size(640, 350), "4:3"},

            // "3:2"
            {new Size(1280, 854), "3:2"},
            {new Size(2560, 1706), "3:2"},

            // "8:5"
            {new Size(2256, 1504), "8:5"},
        };

        /// <summary>
        /// The "I420" plannar encoding's GUID representation.
        /// </summary>
        const string YUV_I420_GUID_STRING = "{30323449-0000-0010-8000-00AA00389B71}";

        public MediaStreamEncodingPropertyProfile(IMediaEncodingProperties properties, MediaStreamType mediaStreamType)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // Only image and video properties are accepted; the Width, Height and FrameRate
            // getters depend on one of these two types.
            if (!(properties is ImageEncodingProperties) && !(properties is VideoEncodingProperties))
            {
                throw new ArgumentException(
                    string.Format("Argument is of the wrong type. Required: {0} or {1}.", typeof(ImageEncodingProperties).Name, typeof(VideoEncodingProperties).Name), "properties");
            }
            // The property type is fixed here, so the getters can switch on it instead of testing
            // the type on each call.
            this.PropertyType = properties is ImageEncodingProperties ? EncodingPropertyType.Image : EncodingPropertyType.Video;
            _properties = properties;
            _mediaStreamType = mediaStreamType;
        }

        /// <summary>
        /// Gets the encoding subtype that is used by the current <see cref="IMediaEncodingProperties"/> instance.
        /// </summary>
        /// <remarks>
        /// If the current encoding subtype is the well-known "I420" GUID representation,
        /// the string "YUV_I420" instead of the GUID.
        /// </remarks>
        public string SubType => _properties.Subtype == YUV_I420_GUID_STRING ? "YUV_I420" : this._properties.Subtype;

        /// <summary>
        /// Gets the width of the image in pixels.
        /// </summary>
        public uint Width
        {
            get
            {
                switch (this.PropertyType)
                {
                    case EncodingPropertyType.Image:
                        // The cast cannot fail after the constructor check; the zero fallback only
                        // covers the null-conditional.
                        return (_properties as ImageEncodingProperties)?.Width ?? 0;
                    case EncodingPropertyType.Video:
                        return (_properties as VideoEncodingProperties)?.Width ?? 0;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Gets the height of the image in pixels.
        /// </summary>
        public uint Height
        {
            get
            {
                switch (this.PropertyType)
                {
                    case EncodingPropertyType.Image:
                        return (_properties as ImageEncodingProperties)?.Height ?? 0;
                    case EncodingPropertyType.Video:
                        return (_properties as VideoEncodingProperties)?.Height ?? 0;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Gets the current video encoding frame rate in frames per second for the current <see cref="IMediaEncodingProperties"/> instance.
        /// </summary>
        public uint FrameRate
        {
            get
            {
                // Image properties have no frame rate, so photo profiles always report 0.
                var props = _properties as VideoEncodingProperties;
                if (props == null)
                {
                    return 0;
                }
                // Guards against DivideByZeroException.
                if (props.FrameRate.Denominator == 0)
                {
                    return 0;
                }
                // The FrameRate value comes in as a ratio where the value is "Numerator/Denominator". We just want to know the FPS though,
                // so reduce these down. We don't need/want precision here.
                return props.FrameRate.Numerator / props.FrameRate.Denominator;
            }
        }

        /// <summary>
        /// Determines if the <see cref="MediaStreamEncodingPropertyProfile" /> is equal in
        /// aspect ratio to the <paramref name="targetRatio" />.
        /// </summary>
        /// <param name="targetRatio">The aspect ratio to check against the current <see cref="MediaStreamEncodingPropertyProfile" />'s ratio.</param>
        /// <returns>
        /// <c>true</c> if the current <see cref="MediaStreamEncodingPropertyProfile" />'s aspect ratio is equal
        /// to the provided <paramref name="targetRatio" />.
        /// </returns>
        public bool HasAspectRatioEqualTo(double targetRatio)
        {
            // The comparison is almost exact because double.Epsilon is the smallest positive
            // double, so only ratios computed the same way match; a zero height gives infinity or
            // NaN, which never matches.
            return Math.Abs((double)this.Width / this.Height - targetRatio) <= double.Epsilon;
        }

        /// <summary>
        /// Computes the aspect ratio represented by the current <see cref="MediaStreamEncodingPropertyProfile"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="double" /> representation of the ratio, or <c>double.NaN</c> if there is no height to calculate on.
        /// </returns>
        public double AspectRatio
        {
            get
            {
                // Guard against DivideByZeroException.
                if (this.Height == 0)
                {
                    return double.NaN;
                }
                return (double)this.Width / this.Height;
            }
        }

        /// <summary>
        /// Gets a human-friendly representation of the current <see cref="AspectRatio" />.
        /// </summary>
        public string FriendlyAspectRatio => GetFriendlyAspectRatio(this.Width, this.Height);

        /// <summary>
        /// Gets the current <see cref="IMediaEncodingProperties"/> instance.
        /// </summary>
        public IMediaEncodingProperties EncodingProperties => _properties;

        /// <summary>
        /// Computes the "Greatest Common Divisor" (GCD). This method is an implementation
        /// of Euclid's GCD algorithm.
        /// </summary>
        /// <param name="x">A <see cref="uint" /> with the width.</param>
        /// <param name="y">A <see cref="uint" /> with the height.</param>
        /// <param name="tolerance">The amount of tolerance to search for.</param>
        /// <returns>
        /// A <see cref="uint" /> containing the GCD of the width and height.
        /// </returns>
        private static uint GreatestCommonDivisor(uint x, uint y, double tolerance)
        {
            // Swap for modulo.
            if (x < y)
            {
                return GreatestCommonDivisor(y, x, tolerance);
            }

            uint gcdMin = x;
            while (y != 0)
            {
                uint gcdMax = y;

                // This loop stops early at a close enough match within the given tolerance.
                if (Math.Abs(1 - (double)gcdMin / gcdMax) <= tolerance)
                {
                    break;
                }

                y = gcdMin % gcdMax;
                gcdMin = gcdMax;
            }
            // When the height is 0 this returns the width, so the ratio comes out as "1:0"; with
            // both zero the division yields NaN before the rounding and cast.
            return gcdMin;
        }

        /// <summary>
        /// Gets a human-friendly representation of the aspect ratio.
        /// </summary>
        /// <param name="width">A <see cref="uint" /> with the width.</param>
        /// <param name="height">A <see cref="uint" /> with the height.</param>
        /// <returns>
        /// A <see cref="string" /> with a common aspect ratio if the aspect ratio is a known one, or a
        /// plain math expression otherwise. i.e. "4:3" and "16:9"; or "5:2" and "8:3".
        /// </returns>
        private static string GetFriendlyAspectRatio(uint width, uint height)
        {
            // Check to see if we have a known friendly aspect ratio.
            var size = new Size(width, height);

            string aspectRatio;

            if (KnownAspectRatios.TryGetValue(size, out aspectRatio))
            {
                return aspectRatio;
            }
            // The tolerance lets near-common sizes collapse to small numbers, while exact common
            // divisors still give the exact ratio.
            var gcd = GreatestCommonDivisor(width, height, 0.15);

            // Calculate how many times the width and height can go into the GCD.
            // i.e. 32 / 8 = 4, or 9 / 3 = 3.
            int controledWidth = (int)Math.Round(width / (double)gcd);
            int controledHeight = (int)Math.Round(height / (double)gcd);

            // Throw back a math expression.
            return string.Format("{0}:{1}", controledWidth, controledHeight);
        }

        /// <summary>
        /// 表示用のテキストを取得します。
        /// </summary>
        public string Text
        {
            get
            {
                // Photos show full pixel size; video records show height, ratio and frame rate;
                // any other stream type gives an empty string.
                if (_mediaStreamType == MediaStreamType.Photo)
                {
                    return $"{Width} x {Height} {FriendlyAspectRatio}";
                }
                if (_mediaStreamType == MediaStreamType.VideoRecord)
                {
                    return $"{Height}p {FriendlyAspectRatio} {FrameRate}fps";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Compares only the derived values, so two profiles over different property objects with
        /// the same size, subtype and rate are equal; the stream type is not compared. GetHashCode
        /// is not overridden to match.
        /// </summary>
        public bool Equals(MediaStreamEncodingPropertyProfile other)
        {
            return (other != null &&
                this.PropertyType == other.PropertyType &&
                this.SubType == other.SubType &&
                this.FrameRate == other.FrameRate &&
                this.Width == other.Width &&
                this.Height == other.Height);
        }
    }
}
