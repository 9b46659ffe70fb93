/*
 * Holds a card's title text with its font size, alignment and colour, and keeps a colour value and
 * a cached brush in step. Setting Forecolor drops the cached brush only when the brush's colour
 * differs. Reading Foreground then builds a brush lazily through CardBrushes.GetBrush. Setting
 * Foreground copies the brush's colour back, or Transparent when the brush is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using QuataTix.Logic.Models.Assets;

namespace QuataTix.Logic.Models.Cards.Gadgets
{
    public sealed class TitleGadget : IGadget, IAssetHolder
    {
        private SolidColorBrush _foreground;
        private Color _forecolor;
        public static Size CanvasSizeFromWindowSize(Size windowSize)
        {
            double shorterWidth = Math.Min(windowSize.Width, windowSize.Height);
            // For example, a 1280x720 window gives a scale of 0.5 and a 640x360 canvas.
            double scale = 360.0 / shorterWidth;
            return new Size(windowSize.Width * scale, windowSize.Height * scale);
        }
        public TitleGadget()
        {
            // Forecolor is not set here, so it keeps the default Color value until a colour or
            // brush is assigned.
            Text = string.Empty;
            FontSize = 40.0;
            HorizontalAlignment = TextAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }
        public string Text { get; set; }
        public double FontSize { get; set; }
        public Color Forecolor
        {
            get { return _forecolor; }
            set
            {
                if (_foreground != null && _foreground.Color != value)
                { // ちゃんと色が同じだったときはブラシをそのまま使うためにリセットしない
                    _foreground = null;
                }
                _forecolor = value;
            }
        }
        public TextAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public SolidColorBrush Foreground
        {
            get { return _foreground ?? (_foreground = CardBrushes.GetBrush(Forecolor)); }
            set
            {
                // Assigning the same brush, or null when none is cached, returns early and leaves
                // Forecolor unchanged.
                if (Equals(_foreground, value))
                {
                    return;
                }
                _foreground = value;
                _forecolor = _foreground != null ? _foreground.Color : Colors.Transparent;
            }
        }
        public IEnumerable<AssetFile> Assets
        {
            // A title contributes no asset files.
            get { return Enumerable.Empty<AssetFile>(); }
        }
        public TitleGadget Clone()
        {
            // Copying Foreground may first build the source's brush. The clone then shares that
            // brush instance, and its Foreground setter also sets the clone's colour.
            return new TitleGadget
            {
                Text = Text,
                FontSize = FontSize, 
                HorizontalAlignment = HorizontalAlignment,
                VerticalAlignment = VerticalAlignment, 
                Foreground = Foreground
            };
        }
    }
}
