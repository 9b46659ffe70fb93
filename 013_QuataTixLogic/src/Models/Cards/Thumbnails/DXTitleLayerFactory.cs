/*
 * Builds a layer that draws a title gadget's text onto a thumbnail. It uses the gadget's font
 * size, color and alignments, and can add a translucent black backdrop.
 */
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards.Gadgets;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;

namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public sealed class DXTitleLayerFactory : IDXLayerFactory
    {
        private readonly TitleGadget _titleGadget;
        private readonly string _fontFamilyName;
        private readonly bool _withBackground;

        public DXTitleLayerFactory(TitleGadget titleGadget, string fontFamilyName, bool withBackground)
        {
            _titleGadget = titleGadget;
            _fontFamilyName = fontFamilyName;
            _withBackground = withBackground;
        }

        public Task<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            // Text is laid out on a canvas derived from the content size. That keeps the gadget's
            // font size relative to its window layout.
            var sizeInWindow = TitleGadget.CanvasSizeFromWindowSize(contentSize);
            // destRect fits that canvas into renderSize, so the text is scaled to the thumbnail's
            // pixel size.
            var destRect = Math2D.CreateUniformRect(renderSize, sizeInWindow);

            // The backdrop is black at alpha 96 of 255 when enabled and fully transparent
            // otherwise. Padding is 20 on each side. The layer is built synchronously and returned
            // as a completed task.
            return Task.FromResult<IDXLayer>(new DXInstantTextLayer(transit, sizeInWindow, _titleGadget.Text, _fontFamilyName, _titleGadget.FontSize, _titleGadget.Forecolor, _titleGadget.HorizontalAlignment, _titleGadget.VerticalAlignment, new Thickness(20), _withBackground ? Color.FromArgb(96, 0, 0, 0) : Color.FromArgb(0, 0, 0, 0), destRect));
        }
    }
}
