using System;
using Windows.Storage.Streams;
using System.Threading.Tasks;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// Image blender
    /// <para lang="ja">画像合成器</para>
    /// </summary>
    public sealed class DXImageBlender : IDXImageBlender, IDisposable
    {
        /// <summary>
        /// <para lang="ja">画像レンダラー</para>
        /// </summary>
        private DXImageRenderer _imageRenderer;

        /// <summary>
        /// <para lang="ja">コンストラクター。初期化を行います。</para>
        /// </summary>
        /// <param name="width">レイヤーの幅</param>
        /// <param name="height">レイヤーの高さ</param>
        /// <exception cref="System.ArgumentException" />
        public DXImageBlender(uint width, uint height)
        {
            // A zero width or height is rejected before any renderer is created, so a failed
            // constructor allocates nothing.
            if (width == 0 || height == 0)
            {
                throw new ArgumentException();
            }
            _imageRenderer = new DXImageRenderer(width, height);
        }

        /// <summary>
        /// <para lang="ja">キャンバスの幅を取得します。</para>
        /// </summary>
        public uint Width
        {
            get { return _imageRenderer.Width; }
        }

        /// <summary>
        /// <para lang="ja">キャンバスの高さを取得します。</para>
        /// </summary>
        public uint Height
        {
            get { return _imageRenderer.Height; }
        }
        
        /// <summary>
        /// <para lang="ja">キャンバスの大きさを変更します。</para>
        /// </summary>
        /// <param name="width">キャンバスの幅</param>
        /// <param name="height">キャンバスの高さ</param>
        /// <exception cref="System.ArgumentException" />
        /// <exception cref="System.ObjectDisposedException" />
        public void ResetSize(uint width, uint height)
        {
            // The renderer is resized only when the size actually changes. Calling again with the
            // same width and height leaves its resources alone. For example, 800x600 after 800x600
            // is a no-op, while 800x601 resizes.
            if (_imageRenderer.Width != width || _imageRenderer.Height != height)
            {
                _imageRenderer.ResetSize(width, height);
            }
        }

        /// <summary>
        /// <para lang="ja">レンダーリソースを取り出します。</para>
        /// <para lang="ja">同じインスタンスに対して、バッファリング以外の用途では1つのレンダー毎に実行するという前提で設計します。</para>
        /// </summary>
        public DXResourceTransit TakeResources()
        {
            // Call this once per render, except when buffering.
            return _imageRenderer.TakeResources();
        }

        /// <summary>
        /// <para lang="ja">レイヤーを追加します。</para>
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <exception cref="System.ObjectDisposedException" />
        public void AddLayer(IDXLayer layer)
        {
            _imageRenderer.AddLayer(layer);
        }

        /// <summary>
        /// <para lang="ja">全てのレイヤーを削除します。</para>
        /// </summary>
        /// <exception cref="System.ObjectDisposedException" />
        public void RemoveAllLayers()
        {
            _imageRenderer.RemoveAllLayers();
        }

        /// <summary>
        /// <para lang="ja">レイヤーをBMPに変換してストリームに書き出します。</para>
        /// </summary>
        /// <param name="stream">出力するストリーム</param>
        /// <exception cref="System.ObjectDisposedException" />
        public async Task RenderToBmpStreamAsync(IRandomAccessStream stream)
        {
            // Because of the await, errors from the renderer are raised through the returned task,
            // not at the call.
            await _imageRenderer.RenderToBmpStreamAsync(stream);
        }

        /// <summary>
        /// <para lang="ja">レイヤーをJPEGに変換してストリームに書き出します。</para>
        /// </summary>
        /// <param name="stream">出力するストリーム</param>
        /// <exception cref="System.ObjectDisposedException" />
        public async Task RenderToJpegStreamAsync(IRandomAccessStream stream)
        {
            await _imageRenderer.RenderToJpegStreamAsync(stream);
        }

        /// <summary>
        /// <para lang="ja">レイヤーをPNGに変換してストリームに書き出します。</para>
        /// </summary>
        /// <param name="stream">出力するストリーム</param>
        /// <exception cref="System.ObjectDisposedException" />
        public async Task RenderToPngStreamAsync(IRandomAccessStream stream)
        {
            await _imageRenderer.RenderToPngStreamAsync(stream);
        }

        /// <summary>
        /// <para lang="ja">レイヤーをBMPに変換してストリームに書き出します。</para>
        /// </summary>
        /// <param name="stream">出力するストリーム</param>
        /// <exception cref="System.ObjectDisposedException" />
        public void RenderToBmpStream(IRandomAccessStream stream)
        {
            // Blocks the caller until the renderer has written the whole image to the stream.
            _imageRenderer.RenderToBmpStream(stream);
        }

        /// <summary>
        /// <para lang="ja">レイヤーをJPEGに変換してストリームに書き出します。</para>
        /// </summary>
        /// <param name="stream">出力するストリーム</param>
        /// <exception cref="System.ObjectDisposedException" />
        public void RenderToJpegStream(IRandomAccessStream stream)
        {
            _imageRenderer.RenderToJpegStream(stream);
        }

        /// <summary>
        /// <para lang="ja">レイヤーをPNGに変換してストリームに書き出します。</para>
        /// </summary>
        /// <param name="stream">出力するストリーム</param>
        /// <exception cref="System.ObjectDisposedException" />
        public void RenderToPngStream(IRandomAccessStream stream)
        {
            _imageRenderer.RenderToPngStream(stream);
        }

        /// <summary>
        /// <para lang="ja">レンダラーを破棄します。</para>
        /// </summary>
        public void Dispose()
        {
            // After disposal the renderer reference is null, so the other members fail with
            // NullReferenceException rather than ObjectDisposedException.
            if (_imageRenderer != null)
            {
                _imageRenderer.Dispose();
                _imageRenderer = null;
            }
        }
    }
}
