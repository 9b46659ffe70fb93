/*
 * Content that shows only a background color at a fixed tile size and uses no asset files. The
 * color and brush pairing works as in AudioContent: the brush is built lazily from the color, and
 * each setter keeps both in step. Until a color is set, Backcolor holds the default Color value.
 */
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.Models.Cards.Contents
{
    /// <summary>
    /// Represents an content displaying a color.
    /// </summary>
    public sealed class ColorContent : IContent, IAssetHolder
    {
        #region Fields

        private readonly Size _size;
        private SolidColorBrush _background;
        private Color _backcolor;

        #endregion

        #region Constructors

        /// <summary>
        /// 指定した大きさで初期化します。
        /// </summary>
        /// <param name="size">タイルの大きさ。</param>
        public ColorContent(Size size)
        {
            // Only the size is set; color and brush start unset.
            _size = size;
        }

        #endregion

        #region Properties

        /// <summary>
        /// タイルの大きさを取得します。
        /// </summary>
        public Size Size
        {
            get { return _size; }
        }

        /// <summary>
        /// このインスタンスの複製を返します。
        /// </summary>
        /// <returns>クローンされた <see cref="IContent"/>。</returns>
        public IContent Clone()
        {
            // Reading Background forces the source's brush into existence, and the copy's setter
            // takes that same brush object and its color, so both instances share one brush.
            return new ColorContent(_size) {Background = Background};
        }

        /// <summary>
        /// 背景に表示される色を取得または設定します。
        /// </summary>
        public Color Backcolor
        {
            get { return _backcolor; }
            set
            {
                // A brush is kept only while its color still matches the new value.
                if (_background != null && _background.Color != value)
                {
                    _background = null;
                }
                _backcolor = value;
            }
        }

        /// <summary>
        /// 背景に表示される色を表す <see cref="SolidColorBrush"/> オブジェクトを取得または設定します。
        /// </summary>
        public SolidColorBrush Background
        {
            get { return _background ?? (_background = CardBrushes.GetBrush(Backcolor)); }
            set
            {
                _background = value;
                _backcolor = _background != null ? value.Color : Colors.Transparent;
            }
        }

        /// <summary>
        /// コンテンツが使用しているアセットファイルを取得します。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            // Always empty, since a plain color needs no file.
            get { return Enumerable.Empty<AssetFile>(); }
        }

        #endregion
    }
}
