using System;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// Shares one DXImageRenderer between renders: each Prepare resizes it when needed and hands it
    /// out in a scope that clears its layers when disposed.
    /// </summary>
    public sealed class DXImageRendererHost : IDisposable
    {
        private DXImageRenderer _imageRenderer;

        public DXScopedImageRenderer Prepare(uint width, uint height)
        {
            if (_imageRenderer == null)
            {
                _imageRenderer = new DXImageRenderer(width, height);
            }
            else if (_imageRenderer.Width != width || _imageRenderer.Height != height)
            {
                _imageRenderer.ResetSize(width, height);
            }
            return new DXScopedImageRenderer(_imageRenderer);
        }

        public void Dispose()
        {
            _imageRenderer?.Dispose();
            _imageRenderer = null;
        }
    }
}
