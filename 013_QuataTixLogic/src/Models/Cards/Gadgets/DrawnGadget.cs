/*
 * Represents a card's hand-drawn layer as an immutable pair of a canvas size and an optional image
 * asset. Equality compares the sizes by value but the asset by reference, and GetHashCode, == and
 * != follow the same rule. CanvasSizeFromWindowSize scales a window size so that its shorter side
 * becomes 768 while the aspect ratio is kept.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Gadgets
{
    public sealed class DrawnGadget : IGadget, IAssetHolder, IEquatable<DrawnGadget>
    {
        private readonly Size _canvasSize;
        private readonly AssetFile _drawnFile;

        public bool Equals(DrawnGadget other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (_canvasSize != other._canvasSize)
            {
                return false;
            }
            // Distinct AssetFile objects count as different even if they describe the same file.
            return ReferenceEquals(_drawnFile, other._drawnFile);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR mixes the two fields, and unchecked lets the
                // product wrap instead of throwing on overflow.
                return (_canvasSize.GetHashCode() * 397) ^ (_drawnFile != null ? _drawnFile.GetHashCode() : 0);
            }
        }

        public static bool operator ==(DrawnGadget left, DrawnGadget right)
        {
            // object.Equals returns early when either side is null, so both operands may be null,
            // and otherwise it calls the override below.
            return Equals(left, right);
        }
        
        public static bool operator !=(DrawnGadget left, DrawnGadget right)
        {
            return !Equals(left, right);
        }

        public static Size CanvasSizeFromWindowSize(Size windowSize)
        {
            // A NaN, infinite or zero side would leave the scale undefined, so an empty size is
            // returned instead.
            if (Math2D.IsNaNOrInfinityOrZero(windowSize.Width) || Math2D.IsNaNOrInfinityOrZero(windowSize.Height))
            {
                return new Size(0, 0);
            }
            double shorterWidth = Math.Min(windowSize.Width, windowSize.Height);
            // For example, a 1366x768 window gives a scale of 1, while a 1920x1080 window gives
            // about 0.711 and a canvas of about 1365x768.
            double scale = 768.0 / shorterWidth;
            return new Size(windowSize.Width * scale, windowSize.Height * scale);
        }

        public DrawnGadget(Size canvasSize, AssetFile drawnFile)
        {
            _canvasSize = canvasSize;
            _drawnFile = drawnFile;
        }
        public Size CanvasSize
        {
            get { return _canvasSize; }
        }
        public AssetFile DrawnFile
        {
            get { return _drawnFile; }
        }
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                if (DrawnFile != null)
                {
                    yield return DrawnFile;
                }
            }
        }
        public DrawnGadget Clone()
        {
            return new DrawnGadget(CanvasSize, DrawnFile);
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is DrawnGadget && Equals((DrawnGadget) obj);
        }
    }
}
