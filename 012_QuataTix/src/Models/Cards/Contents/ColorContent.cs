/*
 * Represents a single-color card screen with a fixed size and a background color. The color is
 * stored, and a brush for it is built on first read and cached. It holds no asset files, so Assets
 * is always empty.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml.Media;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Contents
{
	/// <summary>
	/// 単色の画面内容。
	/// </summary>
	public sealed class ColorContent : IContent, IAssetHolder
	{

		public ColorContent(Size size)
		{
			_size = size;
		}


		/// <summary>
		/// サイズ
		/// </summary>
		/// <value>サイズ</value>
		public Size Size
		{
			get { return _size; }
		}

		public IContent Clone()
		{
			// Assigning Background also sets the copy's color from that brush, and the copy shares
			// this brush instance rather than building a new one.
			return new ColorContent(_size) { Background = Background };
		}








		/// <summary>
		/// 背景色
		/// </summary>
		/// <value>背景色</value>
		public Color Backcolor
		{
			get
			{
				return _backcolor;
			}
			set
			{
				if (_background!=null && _background.Color!=value) _background = null;
				_backcolor = value;
			}
		}

		/// <summary>
		/// 背景ブラシ
		/// </summary>
		/// <value>背景ブラシ</value>
		public SolidColorBrush Background
		{
			get { return _background ?? (_background = CardBrushes.GetBrush(Backcolor)); }
			set
			{
				_background = value;
				_backcolor = _background==null ? Colors.Transparent : value.Color;
			}
		}

		/// <summary>
		/// アセットと依存関係がある場合、反復子を取得します。
		/// </summary>
		/// <value>アセットの反復子</value>
		public IEnumerable<AssetFile> Assets
		{
			get { return Enumerable.Empty<AssetFile>(); }
		}

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly Size _size;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		SolidColorBrush _background;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		Color _backcolor;
	}
}
