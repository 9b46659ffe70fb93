/*
 * Builds a text layer that draws a TitleGadget's text, font size, colour and alignment with a
 * chosen font family, optionally over a translucent black backdrop. The layer is built
 * synchronously and handed back through an asynchronous operation that is already complete.
 */
using System.Threading.Tasks;
using QuataTix.Models.Cards.Gadgets;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using DravoNiaDX;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;

namespace QuataTix.Models.Cards.Imaging
{
    /// <summary>
    /// Title を描画する IDXLayerFactory
    /// </summary>
    public sealed class DXTitleLayerFactory : IDXLayerFactory
    {
        #region Instance members

        private readonly TitleGadget _titleGadget;
        private readonly string _fontFamilyName;
        /// <summary>
        /// When true, the text sits on black at alpha 96 of 255; otherwise the background is fully
        /// transparent.
        /// </summary>
        private readonly bool _withBackground;

        public DXTitleLayerFactory(TitleGadget titleGadget, string fontFamilyName, bool withBackground)
        {
            _titleGadget = titleGadget;
            _fontFamilyName = fontFamilyName;
            _withBackground = withBackground;
        }

        #endregion

        #region IDXLayerFactory members

        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return AsyncInfo.Run((CancellationToken ct) =>
            {
                // The canvas size derives from contentSize through TitleGadget. The renderSize
                // argument is not used here.
                var canvasSize = TitleGadget.CanvasSizeFromWindowSize(contentSize);
                var origin = new Rect(new Point(), canvasSize);
                // The text is padded by 20 on each side inside a rectangle that starts at the
                // origin and spans the whole canvas.
                var title = new DXInstantTextLayer(transit, canvasSize, _titleGadget.Text, _fontFamilyName, _titleGadget.FontSize, _titleGadget.Forecolor, _titleGadget.HorizontalAlignment, _titleGadget.VerticalAlignment, new Thickness(20), (_withBackground ? Color.FromArgb(96, 0, 0, 0) : Color.FromArgb(0, 0, 0, 0)), origin);
                // The work finishes before returning, so the cancellation token supplied by
                // AsyncInfo.Run is never observed.
                return Task.FromResult(title as IDXLayer);
            });
        }

        #endregion
    }
}
