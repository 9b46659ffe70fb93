/*
 * Lends a shared DXImageBlender to one user. Every member passes straight to the wrapped blender.
 * Dispose clears the blender's layers and drops the reference but does not dispose the blender, so
 * its owner, such as DXImageBlenderHost, can hand it out again. After Dispose the field is null,
 * so any further call on this wrapper throws NullReferenceException.
 */
using DravoNiaDX;
using System;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// Scoped image blender
    /// <para lang="ja">スコープ付きのインメージブレンダー</para>
    /// </summary>
    public sealed class DXScopedImageBlender : IDXImageBlender, IDisposable
    {
        /// <summary>
        /// <para lang="ja">イメージブレンダー</para>
        /// </summary>
        private DXImageBlender _imageBlender;

        /// <summary>
        /// Stores the blender without a null check. Ownership stays with the caller, who must keep
        /// the blender undisposed for as long as this wrapper is in use.
        /// </summary>
        public DXScopedImageBlender(DXImageBlender imageBlender)
        {
            _imageBlender = imageBlender;
        }

        /// <summary>
        /// <para lang="ja">キャンバスの幅を取得します。</para>
        /// </summary>
        public uint Width
        {
            get { return _imageBlender.Width; }
        }

        /// <summary>
        /// <para lang="ja">キャンバスの高さを取得します。</para>
        /// </summary>
        public uint Height
        {
            get { return _imageBlender.Height; }
        }

        /// <summary>
        /// <para lang="ja">レンダーリソースを取り出します。</para>
        /// <para lang="ja">同じインスタンスに対して、バッファリング以外の用途では1つのレンダー毎に実行するという前提で設計します。</para>
        /// </summary>
        public DXResourceTransit TakeResources()
        {
            return _imageBlender.TakeResources();
        }

        /// <summary>
        /// <para lang="ja">レイヤーを追加します。</para>
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <exception cref="System.ArgumentNullException"/>
        public void AddLayer(IDXLayer layer)
        {
            _imageBlender.AddLayer(layer);
        }

        /// <summary>
        /// <para lang="ja">全てのレイヤーを削除します。</para>
        /// </summary>
        public void RemoveAllLayers()
        {
            _imageBlender.RemoveAllLayers();
        }
        /// <summary>
        /// The async variants return the inner task without awaiting it. A call made after Dispose
        /// therefore throws at once, not through the returned task.
        /// </summary>
        public Task RenderToBmpStreamAsync(IRandomAccessStream stream)
        {
            return _imageBlender.RenderToBmpStreamAsync(stream);
        }

        public Task RenderToJpegStreamAsync(IRandomAccessStream stream)
        {
            return _imageBlender.RenderToJpegStreamAsync(stream);
        }

        public Task RenderToPngStreamAsync(IRandomAccessStream stream)
        {
            return _imageBlender.RenderToPngStreamAsync(stream);
        }

        public void RenderToBmpStream(IRandomAccessStream stream)
        {
            _imageBlender.RenderToBmpStream(stream);
        }

        public void RenderToJpegStream(IRandomAccessStream stream)
        {
            _imageBlender.RenderToJpegStream(stream);
        }

        public void RenderToPngStream(IRandomAccessStream stream)
        {
            _imageBlender.RenderToPngStream(stream);
        }

        public void Dispose()
        {
            if (_imageBlender != null)
            {
                // Layers are cleared first so that the next holder of the shared blender starts
                // with an empty layer set. The blender itself stays alive for its owner.
                _imageBlender.RemoveAllLayers();
                // Dropping the reference makes a second Dispose do nothing.
                _imageBlender = null;
            }
        }
    }
}
