/*
 * Describes an editable text block on a card canvas: its text, font size, alignment and foreground
 * color. The color is the stored value, and a SolidColorBrush is built from it on first read and
 * cached until a different color is set. Assigning a brush sets the color from that brush. A
 * static helper scales a window size to the canvas coordinate space, and Clone makes a value copy.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Gadgets
{
	/// <summary>
	/// キャンバス上で編集可能なテキストを表示します。
	/// </summary>
	public sealed class TitleGadget : IGadget, IAssetHolder
	{
		/// <summary>
		/// ウィンドウサイズからキャンバスサイズを計算します。
		/// </summary>
		/// <param name="windowSize">ウィンドウサイズ</param>
		/// <returns>キャンバスサイズ</returns>
		public static Size CanvasSizeFromWindowSize(Size windowSize)
		{
			// Scales so the shorter side becomes 360 while keeping the aspect ratio: a 1280x720
			// window gives scale 0.5 and a 640x360 canvas. A zero-length side makes the scale
			// infinite, so the result holds infinity or NaN instead of throwing.
			var windowShortSide = System.Math.Min(windowSize.Width, windowSize.Height);
			const double CanvasShortSide = 360;
			var scale = CanvasShortSide / windowShortSide;
			return new Size(windowSize.Width * scale, windowSize.Height * scale);
		}


		/// <summary>
		/// 生成
		/// </summary>
		public TitleGadget()
		{
			Text = string.Empty;
			FontSize = 40.0;
			HorizontalAlignment = TextAlignment.Left;
			VerticalAlignment = VerticalAlignment.Top;
		}

		/// <summary>
		/// 文字列
		/// </summary>
		/// <value>文字列</value>
		public string Text { get; set; }

		/// <summary>
		/// フォントサイズ
		/// </summary>
		/// <value>フォントサイズ</value>
		public double FontSize { get; set; }

		/// <summary>
		/// 前景色
		/// </summary>
		/// <value>前景色</value>
		public Color Forecolor
		{
			get
			{
				return _forecolor;
			}
			set
			{
				if (_foreground!=null && _foreground.Color!=value) _foreground = null;
				_forecolor = value;
			}
		}



		/// <summary>
		/// 横方向配置
		/// </summary>
		/// <value>横方向配置</value>
		public TextAlignment HorizontalAlignment { get; set; }

		/// <summary>
		/// 縦方向配置
		/// </summary>
		/// <value>縦方向配置</value>
		public VerticalAlignment VerticalAlignment { get; set; }

		/// <summary>
		/// 前景ブラシ
		/// </summary>
		/// <value>前景ブラシ</value>
		public SolidColorBrush Foreground
		{
			get { return _foreground ?? (_foreground = CardBrushes.GetBrush(Forecolor)); }
			set
			{
				if (Equals(_foreground, value)) return;
				_foreground = value;
				_forecolor = _foreground==null ? Colors.Transparent : _foreground.Color;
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
		/// ヘルパーメソッド
		/// </summary>
		/// <returns>同じ値のインスタンスを返す</returns>
		public TitleGadget Clone()
		{
			// Reading Foreground here may build and cache a brush on this instance, and the copy
			// then shares that brush instance.
			return new TitleGadget
			{
				Text = Text,
				FontSize = FontSize,
				HorizontalAlignment = HorizontalAlignment,
				VerticalAlignment = VerticalAlignment,
				Foreground = Foreground,
			};
		}

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		SolidColorBrush _foreground;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		Color _forecolor;
	}
}
