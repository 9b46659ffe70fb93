// Plain stand-in for the maker's DirectX renderer DravoNiaDX, which is not served: the image renderer, the panel that
// shows layers on screen and the outlined text surface. They compose their layers without drawing them: the panel
// and the text surface show nothing, and the renderer writes blank images of its size.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace DravoNiaDX
{
    public static class DXImageContainerFormats
    {
        public static Guid Bmp => BitmapEncoder.BmpEncoderId;
        public static Guid Jpeg => BitmapEncoder.JpegEncoderId;
        public static Guid Png => BitmapEncoder.PngEncoderId;
    }

    /// <summary>Layers in drawing order, each known by the token it was added with.</summary>
    internal sealed class DXLayerSlots
    {
        private readonly List<KeyValuePair<Guid, IDXLayer>> _slots = new List<KeyValuePair<Guid, IDXLayer>>();

        public int Count => _slots.Count;

        public Guid Add(IDXLayer layer)
        {
            var token = Guid.NewGuid();
            _slots.Add(new KeyValuePair<Guid, IDXLayer>(token, layer));
            return token;
        }

        public int IndexOf(Guid token) => _slots.FindIndex(s => s.Key == token);

        public void Remove(Guid token) => _slots.RemoveAll(s => s.Key == token);

        public void Clear() => _slots.Clear();

        /// <summary>Puts the layer in the token's slot, adding the slot at the top if it is new; returns the layer it held.</summary>
        public IDXLayer Swap(Guid token, IDXLayer layer)
        {
            var index = IndexOf(token);
            var slot = new KeyValuePair<Guid, IDXLayer>(token, layer);
            if (index < 0)
            {
                _slots.Add(slot);
                return null;
            }
            var old = _slots[index].Value;
            _slots[index] = slot;
            return old;
        }
    }

    public sealed class DXImageRenderer : IDisposable
    {
        private readonly DXLayerSlots _layers = new DXLayerSlots();

        public DXImageRenderer(uint width, uint height)
        {
            ResetSize(width, height);
        }

        public uint Width { get; private set; }
        public uint Height { get; private set; }
        public uint LeyerCount => (uint)_layers.Count;
        public uint RawBytesPerPixel => 4;

        public void ResetSize(uint width, uint height)
        {
            Width = width;
            Height = height;
        }

        public DXResourceTransit TakeResources() => new DXResourceTransit();

        public Guid AddLayer(IDXLayer layer) => _layers.Add(layer);

        public uint LayerTokenToIndex(Guid token)
        {
            var index = _layers.IndexOf(token);
            if (index < 0) throw new ArgumentException(nameof(token));
            return (uint)index;
        }

        public void RemoveLayer(Guid token) => _layers.Remove(token);

        public void RemoveAllLayers() => _layers.Clear();

        public IDXLayer SwapLayer(Guid token, IDXLayer layer) => _layers.Swap(token, layer);

        /// <summary>Leaves the buffer as it is: nothing is drawn.</summary>
        public void RenderToBuffer(IBuffer buffer, uint stride, bool flipVertical)
        {
            if (buffer == null) throw new ArgumentOutOfRangeException(nameof(buffer));
            if (buffer.Capacity < (ulong)stride * Height) throw new InvalidOperationException();
        }

        public IAsyncAction RenderToBufferAsync(IBuffer buffer, uint stride, bool flipVertical)
        {
            RenderToBuffer(buffer, stride, flipVertical);
            return Task.CompletedTask.AsAsyncAction();
        }

        public void RenderToStream(Guid containerFormat, IRandomAccessStream outStream) => WriteBlankAsync(containerFormat, outStream).GetAwaiter().GetResult();
        public IAsyncAction RenderToStreamAsync(Guid containerFormat, IRandomAccessStream outStream) => WriteBlankAsync(containerFormat, outStream).AsAsyncAction();
        public void RenderToBmpStream(IRandomAccessStream outStream) => RenderToStream(DXImageContainerFormats.Bmp, outStream);
        public IAsyncAction RenderToBmpStreamAsync(IRandomAccessStream outStream) => RenderToStreamAsync(DXImageContainerFormats.Bmp, outStream);
        public void RenderToJpegStream(IRandomAccessStream outStream) => RenderToStream(DXImageContainerFormats.Jpeg, outStream);
        public IAsyncAction RenderToJpegStreamAsync(IRandomAccessStream outStream) => RenderToStreamAsync(DXImageContainerFormats.Jpeg, outStream);
        public void RenderToPngStream(IRandomAccessStream outStream) => RenderToStream(DXImageContainerFormats.Png, outStream);
        public IAsyncAction RenderToPngStreamAsync(IRandomAccessStream outStream) => RenderToStreamAsync(DXImageContainerFormats.Png, outStream);

        /// <summary>Writes a transparent image of the renderer's size in the container format asked for.</summary>
        private async Task WriteBlankAsync(Guid containerFormat, IRandomAccessStream outStream)
        {
            var encoder = await BitmapEncoder.CreateAsync(containerFormat, outStream).AsTask().ConfigureAwait(false);
            encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, Width, Height, 96, 96, new byte[Width * Height * 4]);
            await encoder.FlushAsync().AsTask().ConfigureAwait(false);
        }

        public void Dispose() => _layers.Clear();
    }

    public struct DXViewTransform
    {
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }
        public float TranslateX { get; set; }
        public float TranslateY { get; set; }
    }

    /// <summary>The on-screen panel: it holds its layers and view transform and shows nothing.</summary>
    public class DXVSyncPanel : SwapChainPanel
    {
        public static readonly DependencyProperty TransformOriginProperty =
            DependencyProperty.Register("TransformOrigin", typeof(Point), typeof(DXVSyncPanel), new PropertyMetadata(new Point(0.5, 0.5)));
        public static readonly DependencyProperty TransitionPointProperty =
            DependencyProperty.Register("TransitionPoint", typeof(double), typeof(DXVSyncPanel), new PropertyMetadata(1.0));

        private readonly DXLayerSlots _layers = new DXLayerSlots();
        private DXViewTransform _transform = new DXViewTransform { ScaleX = 1f, ScaleY = 1f };

        public bool VideoSupporting { get; set; }

        public DXResourceTransit TakeResources() => new DXResourceTransit();

        public Guid AddLayer(IDXLayer layer) => _layers.Add(layer);

        public void RemoveLayer(Guid token) => _layers.Remove(token);

        public IDXLayer SwapLayer(Guid token, IDXLayer layer) => _layers.Swap(token, layer);

        public void ResetTransform(DXViewTransform transform) => _transform = transform;

        /// <summary>Starts a transition to the transform; returns the transform it starts from.</summary>
        public DXViewTransform ResetTransition(DXViewTransform transform)
        {
            var from = _transform;
            _transform = transform;
            return from;
        }

        public void StartFadeOut()
        {
        }

        public void StopFadeOut()
        {
        }
    }

    /// <summary>Lays text out for an outlined text surface; the size is estimated from the font size, as nothing is drawn.</summary>
    public sealed class DXOutlineTextLayout
    {
        public void SetFillColor(Color color)
        {
        }

        public void SetStrokeColor(Color color)
        {
        }

        public Size UpdateLayout(Size availableSize, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment,
            TextAlignment textAlignment, TextWrapping textWrapping, Thickness padding, FontFamily fontFamily, double fontSize,
            FontWeight fontWeight, string text)
        {
            var lines = (text ?? string.Empty).Split('\n');
            var width = lines.Max(l => l.Length) * fontSize * 0.6 + padding.Left + padding.Right;
            var height = lines.Length * fontSize * 1.3 + padding.Top + padding.Bottom;
            return new Size(Math.Min(width, availableSize.Width), Math.Min(height, availableSize.Height));
        }
    }

    /// <summary>The image surface an outlined text is drawn into; it stays blank.</summary>
    public sealed class DXOutlineTextSource : SurfaceImageSource
    {
        public DXOutlineTextSource(DXOutlineTextLayout layout, Size size, float scale)
            : base((int)Math.Ceiling(size.Width * scale), (int)Math.Ceiling(size.Height * scale))
        {
        }

        public void DrawTextLayout()
        {
        }

        public void Validate()
        {
        }

        public void Trim()
        {
        }

        public void Invalidate()
        {
        }
    }
}
