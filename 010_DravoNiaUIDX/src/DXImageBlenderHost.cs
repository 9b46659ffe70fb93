/*
 * Keeps one DXImageBlender alive across calls to Prepare: it creates the blender on first use,
 * resizes it on later calls, and wraps it in a new DXScopedImageBlender each time. Only the host's
 * own Dispose disposes the shared blender.
 */
using System;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// Share ImageBlender
    /// <para lang="ja">DXImageBlenderを共有します。</para>
    /// </summary>
    public sealed class DXImageBlenderHost : IDisposable
    {
        private DXImageBlender _imageBlender;

        /// <summary>
        /// <para lang="ja">イメージブレンダーを準備します。</para>
        /// </summary>
        /// <param name="width"><para lang="ja">キャンバスの幅</para></param>
        /// <param name="height"><para lang="ja">キャンバスの高さ</para></param>
        /// <exception cref="System.ArgumentException" />
        public IDXImageBlender Prepare(uint width, uint height)
        {
            try
            {
                if (_imageBlender == null)
                {
                    _imageBlender = new DXImageBlender(width, height);
                }
                else
                {
                    _imageBlender.ResetSize(width, height);
                }
                return new DXScopedImageBlender(_imageBlender);
            }
            catch (Exception)
            {
                // If creating, resizing or wrapping fails, the shared blender is thrown away so
                // that the next Prepare builds a new one and does not reuse one in an unknown
                // state. The original exception is then rethrown.
                if (_imageBlender != null)
                {
                    _imageBlender.Dispose();
                    _imageBlender = null;
                }
                throw;
            }
        }

        public void Dispose()
        {
            if (_imageBlender != null)
            {
                _imageBlender.Dispose();
                _imageBlender = null;
            }
        }
    }
}
