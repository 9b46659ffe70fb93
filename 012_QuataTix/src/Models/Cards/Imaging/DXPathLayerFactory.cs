/*
 * Builds a vector-path layer from path data, a layout, fill and stroke colours and a stroke
 * thickness, all fixed at construction. For each request it computes a clip rect from the layout
 * canvas size and the content size. It then turns the space between that rect and the content
 * edges into a Thickness in canvas units for DXInstantPathLayer.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml;

namespace QuataTix.Models.Cards.Imaging
{
    public sealed class DXPathLayerFactory : IDXLayerFactory
    {
        readonly string _data;

        readonly DXPathLayout _layout;

        readonly Color _fill;

        readonly Color _stroke;

        readonly float _strokeThickness;

        public DXPathLayerFactory(string data, DXPathLayout layout, Color fill, Color stroke, float strokeThickness)
        {
            _data = data;
            _layout = layout;
            _fill = fill;
            _stroke = stroke;
            _strokeThickness = strokeThickness;
        }

        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return AsyncInfo.Run(ct =>
                {
                    var clipRect = _layout.CanvasSize.CreateUniformRect(contentSize);

                    // Canvas-to-content ratio per axis. A 200×100 canvas over 100×100 content
                    // gives 2 and 1.
                    var hMag = _layout.CanvasSize.Width / contentSize.Width;
                    var vMag = _layout.CanvasSize.Height / contentSize.Height;

                    // Left and top are the clip rect's offsets. Right and bottom are the content
                    // remaining past its far edges. Each is scaled into canvas units: a clip from
                    // 10 to 90 in a 100-wide content with hMag 2 gives left 20 and right 20.
                    var margin = new Thickness(
                         clipRect.Left * hMag,
                         clipRect.Top * vMag,
                         (contentSize.Width - clipRect.Right) * hMag,
                         (contentSize.Height - clipRect.Bottom) * vMag);

                    return Task.FromResult((IDXLayer)new DXInstantPathLayer(
                        transit,
                        _data,
                        _layout,
                        _fill,
                        _stroke,
                        _strokeThickness,
                        margin));
                });
        }
    }
}
