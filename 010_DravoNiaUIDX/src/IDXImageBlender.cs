/*
 * Shared by DXImageBlender and its scoped wrapper: callers add layers and render them to a stream
 * as BMP, JPEG or PNG, either synchronously or asynchronously.
 */
using DravoNiaDX;
using System;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// 画像合成器
    /// </summary>
    public interface IDXImageBlender : IDisposable
    {
        DXResourceTransit TakeResources();
        void AddLayer(IDXLayer layer);
        void RemoveAllLayers();

        Task RenderToBmpStreamAsync(IRandomAccessStream stream);
        Task RenderToJpegStreamAsync(IRandomAccessStream stream);
        Task RenderToPngStreamAsync(IRandomAccessStream stream);

        void RenderToBmpStream(IRandomAccessStream stream);
        void RenderToJpegStream(IRandomAccessStream stream);
        void RenderToPngStream(IRandomAccessStream stream);

        /// <summary>
        /// Gives the current canvas size, which the host's Prepare may change between uses.
        /// </summary>
        uint Width { get; }
        uint Height { get; }
    }
}
