/*
 * Represents a gadget that holds a hand-drawn figure as a canvas size plus an optional asset file,
 * both fixed at construction. Equality compares the canvas size by value and the file by
 * reference, and the hash code combines the same two fields so equal instances hash alike.
 * CanvasSizeFromWindowSize scales a window size so its shorter side becomes 768 while the aspect
 * ratio is kept. Clone shares the same file instance, so a clone compares equal to its source.
 */
namespace QuataTix.Models.Cards.Gadgets
{
    using System;
    using System.Collections.Generic;
    using Windows.Foundation;
    using QuataTix.Models.Assets;
    using DravoNia.Foundation;

    /// <summary>
    /// 手書き図形を収めたガジェットを表します。
    /// </summary>
    public sealed class DrawnGadget : IGadget, IAssetHolder, IEquatable<DrawnGadget>
    {
        public bool Equals(DrawnGadget other)
        {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            if (_canvasSize != other._canvasSize) {
                    return false;
            }

            // Files count as equal only when they are the same instance or both null. Two distinct
            // AssetFile objects with identical contents make the gadgets unequal.
            return ReferenceEquals(_drawnFile, other._drawnFile);
        }

        public override int GetHashCode()
        {
            unchecked {
                // unchecked lets the multiplication wrap instead of throwing when it overflows. A
                // missing file contributes 0, matching the null case in Equals.
                return (_canvasSize.GetHashCode() * 397) ^ (_drawnFile != null ? _drawnFile.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// With two arguments, Equals resolves to the static object.Equals. It handles null
        /// operands (two nulls are equal) and otherwise calls the Equals(object) override below.
        /// </summary>
        public static bool operator ==(DrawnGadget left, DrawnGadget right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DrawnGadget left, DrawnGadget right)
        {
            return !Equals(left, right);
        }

        /// <summary>キャンバスサイズを取得します。</summary>
        private readonly Size _canvasSize;

        /// <summary>描画しているファイル情報を取得します。</summary>
        private readonly AssetFile _drawnFile;
        
        /// <summary>
        /// ウィンドウ サイズからキャンバス サイズを取得します。
        /// </summary>
        /// <param name="windowSize">ウィンドウ サイズ。</param>
        /// <returns>キャンバス サイズ。</returns>
        public static Size CanvasSizeFromWindowSize(Size windowSize)
        {
            // A zero, NaN or infinite side would make the factor below infinite or NaN, so such
            // windows map to an empty canvas. 1e-10 is the tolerance used for zero.
            if (windowSize.Width.IsNaNOrInfinityOrZero(1e-10) ||
                windowSize.Height.IsNaNOrInfinityOrZero(1e-10))
            {
                return new Size(0, 0);
            }

            var minSize = Math.Min(windowSize.Width, windowSize.Height);
            // Example: a 683×384 window gives factor 768 / 384 = 2 and a canvas of 1366×768, while
            // a 1366×768 window gives factor 1 and stays unchanged.
            var factor = 768 / minSize;
            return new Size(windowSize.Width * factor, windowSize.Height * factor);
        }

        /// <summary>
        /// DrawnGadget クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="canvasSize">キャンバスのサイズ。</param>
        /// <param name="drawnFile">描画ファイルの情報。</param>
        public DrawnGadget(Size canvasSize, AssetFile drawnFile = null)
        {
            _canvasSize = canvasSize;
            _drawnFile = drawnFile;
        }

        /// <summary>
        /// キャンバスのサイズを取得します。
        /// </summary>
        public Size CanvasSize { get { return _canvasSize; } }

        /// <summary>
        /// 描画ファイルを取得します。
        /// </summary>
        public AssetFile DrawnFile { get { return _drawnFile; } }

        /// <summary>
        /// このガジェットが保持しているすべてのアセット ファイルを列挙します。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                if (_drawnFile != null)
                {
                    yield return _drawnFile;
                }
            }
        }

        /// <summary>
        /// このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製。</returns>
        public DrawnGadget Clone()
        {
            // The clone reuses the same AssetFile instance, so under the reference rule in Equals
            // it is equal to the original.
            return new DrawnGadget(this.CanvasSize, this.DrawnFile);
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

            // Objects of any other type are unequal; a DrawnGadget goes on to the typed comparison
            // of size and file.
            return obj is DrawnGadget && Equals((DrawnGadget)obj);
        }
    }
}
