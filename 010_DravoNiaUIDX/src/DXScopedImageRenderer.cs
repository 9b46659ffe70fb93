using System;

using DravoNiaDX;

using Windows.Foundation;
using Windows.Storage.Streams;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// 破棄するのときに <see cref="DXImageRenderer.RemoveAllLayers"/> を呼び出す <see cref="DXImageRenderer"/> の netstandard 版ファサードクラスを表します。
    /// </summary>
    public sealed class DXScopedImageRenderer : IDisposable
    {
        /// <summary>
        /// イメージレンダラーオブジェクト。
        /// </summary>
        private DravoNiaDX.DXImageRenderer _imageRenderer = null;

        /// <summary>
        /// 指定した <paramref name="imageRenderer"/> を使用して <see cref="DXScopedImageRenderer"/> を初期化します。
        /// </summary>
        /// <param name="imageRenderer">オーダーオブジェクト。</param>
        public DXScopedImageRenderer(DXImageRenderer imageRenderer)
        {
            // The wrapper does not create the renderer. It only clears the renderer's layers on
            // Dispose and never disposes the renderer itself.
            _imageRenderer = imageRenderer;
        }

        #region ファサード用メンバー

        /// <summary>
        /// 出力結果の画像データのサイズを取得する値。
        /// </summary>
        /// <returns>出力結果の画像データのサイズ。</returns>
        /// <remarks>各レイヤーの内容に影響します。</remarks>
        public uint Height
        {
            get
            {
                // Every member reads the field directly. After Dispose the field is null, so any
                // call throws NullReferenceException.
                return _imageRenderer.Height;
            }
        }

        /// <summary>
        /// 出力結果の画像データのレイヤー数を取得する値。
        /// </summary>
        /// <returns>出力結果の画像データのレイヤー数。</returns>
        public uint LeyerCount
        {
            get
            {
                // The renderer's own member name is used unchanged.
                return _imageRenderer.LeyerCount;
            }
        }

        /// <summary>
        /// 出力結果の画像データの１ピクセル毎のバイト数を取得する値。
        /// </summary>
        /// <returns>出力結果の画像データの１ピクセル毎のバイト数。</returns>
        /// <seealso cref="RenderToBuffer"/>
        public uint RawBytesPerPixel
        {
            get
            {
                return _imageRenderer.RawBytesPerPixel;
            }
        }

        /// <summary>
        /// 出力結果の画像データのサイズを取得する値。
        /// </summary>
        /// <returns>出力結果の画像データのサイズ。</returns>
        /// <remarks>各レイヤーの内容に影響します。</remarks>
        public uint Width
        {
            get
            {
                return _imageRenderer.Width;
            }
        }


        /// <summary>
        /// 表示レイヤーを追加する。
        /// </summary>
        /// <param name="layer">表示レイヤー。</param>
        /// <returns>レイヤートークン。</returns>
        /// <exception cref="DXException">追加に失敗した場合。</exception>
        /// <seealso cref="DXImageRenderer.LeyerCount"/>
        public Guid AddLayer(IDXLayer layer)
        {
            // The returned token identifies the layer in later calls to LayerTokenToIndex,
            // RemoveLayer and SwapLayer.
            return _imageRenderer.AddLayer(layer);
        }

        /// <exception cref="DXException">操作に失敗した場合。</exception>
        public uint LayerTokenToIndex(Guid token)
        {
            return _imageRenderer.LayerTokenToIndex(token);
        }

        /// <summary>
        /// すべての表示レイヤーを除去する。
        /// </summary>
        public void RemoveAllLayers()
        {
            _imageRenderer.RemoveAllLayers();
        }

        /// <summary>
        /// 表示レイヤーのオーダーオブジェクトを除去する。
        /// </summary>
        /// <param name="token">除去する作成レイヤーのトークン。</param>
        /// <exception cref="DXException">操作に失敗した場合。</exception>
        public void RemoveLayer(Guid token)
        {
            _imageRenderer.RemoveLayer(token);
        }

        /// <summary>
        /// 描画結果の画像データをビットマップファイルフォーマットとしてストリームに出力する。
        /// </summary>
        /// <param name="outStream">出力先のランダム アクセス ストリーム。</param>
        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。</exception>
        public void RenderToBmpStream(IRandomAccessStream outStream)
        {
            _imageRenderer.RenderToBmpStream(outStream);
        }

        /// <summary>
        /// 描画結果の画像データをビットマップファイルフォーマットとしてストリームに出力する。
        /// </summary>
        /// <param name="outStream">出力先のランダム アクセス ストリーム。</param>
        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。</exception>
        public IAsyncAction RenderToBmpStreamAsync(IRandomAccessStream outStream)
        {
            return _imageRenderer.RenderToBmpStreamAsync(outStream);
        }

        /// <exception cref="DXException">操作に失敗し際。</exception>
        /// <exception cref="OverflowException"><paramref name="buffer"/> の <see cref="IBuffer.Capacity"/> が <see cref="Int32.MaxValue"/> より大きい場合。</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="buffer"/> が null の場合。</exception>
        /// <exception cref="InvalidOperationException">画像データが小さい場合。</exception>
        public void RenderToBuffer(IBuffer buffer, uint stride, bool flipVertical)
        {
            // Stride is passed through as given. The buffer must hold stride times the height in
            // bytes, or the renderer reports the image data as too small.
            _imageRenderer.RenderToBuffer(buffer, stride, flipVertical);
        }

        /// <remarks>
        /// このメソッドで渡すバッファーオブジェクトは <see cref="DravoNiaDX.DXNativeUtility.CreateBuffer"/> によって作成されたものでなければなりません。Lockした状態で渡される必要はありません。
        /// </remarks>
        /// <exception cref="DXException">操作に失敗し際。</exception>
        /// <exception cref="OverflowException"><paramref name="buffer"/> の <see cref="IBuffer.Capacity"/> が <see cref="Int32.MaxValue"/> より大きい場合。</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="buffer"/> が null の場合。</exception>
        /// <exception cref="InvalidOperationException">画像データが小さい場合。</exception>
        public IAsyncAction RenderToBufferAsync(IBuffer buffer, uint stride, bool flipVertical)
        {
            // The buffer must come from DXNativeUtility.CreateBuffer, as the remarks state. The
            // call only starts the operation, so the buffer has to stay alive until it completes.
            return _imageRenderer.RenderToBufferAsync(buffer, stride, flipVertical);
        }

        /// <summary>
        /// 描画結果の画像データをJPEGファイルフォーマットとしてストリームに出力する。
        /// </summary>
        /// <param name="outStream">出力先のランダム アクセス ストリーム。</param>
        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。</exception>
        public void RenderToJpegStream(IRandomAccessStream outStream)
        {
            _imageRenderer.RenderToJpegStream(outStream);
        }

        /// <summary>
        /// 描画結果の画像データをJPEGファイルフォーマットとしてストリームに出力する。
        /// </summary>
        /// <param name="outStream">出力先のランダム アクセス ストリーム。</param>
        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。</exception>
        public IAsyncAction RenderToJpegStreamAsync(IRandomAccessStream outStream)
        {
            return _imageRenderer.RenderToJpegStreamAsync(outStream);
        }

        /// <summary>
        /// 描画結果の画像データをPNGファイルフォーマットとしてストリームに出力する。
        /// </summary>
        /// <param name="outStream">出力先のランダム アクセス ストリーム。</param>
        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。</exception>
        public void RenderToPngStream(IRandomAccessStream outStream)
        {
            _imageRenderer.RenderToPngStream(outStream);
        }

        /// <summary>
        /// 描画結果の画像データをPNGファイルフォーマットとしてストリームに出力する。
        /// </summary>
        /// <param name="outStream">出力先のランダム アクセス ストリーム。</param>
        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。</exception>
        public IAsyncAction RenderToPngStreamAsync(IRandomAccessStream outStream)
        {
            return _imageRenderer.RenderToPngStreamAsync(outStream);
        }

        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。
        /// \n-または-
        /// 操作から WIC オブジェクトが返された場合。</exception>
        public void RenderToStream(Guid containerFormat, IRandomAccessStream outStream)
        {
            // The container format identifies the encoder to use. The Bmp, Jpeg and Png methods
            // cover the common formats without needing one.
            _imageRenderer.RenderToStream(containerFormat, outStream);
        }

        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。
        /// \n-または-
        /// 操作から WIC オブジェクトが返された場合。</exception>
        public IAsyncAction RenderToStreamAsync(Guid containerFormat, IRandomAccessStream outStream)
        {
            return _imageRenderer.RenderToStreamAsync(containerFormat, outStream);
        }

        /// <remarks>描画画像データの内容を保持しません。</remarks>
        /// <exception cref="DXException">操作に失敗した場合。</exception>
        public void ResetSize(uint width, uint height)
        {
            // Resizing discards the current image contents. Render again before reading output.
            _imageRenderer.ResetSize(width, height);
        }

        /// <exception cref="DXException">ストリームの書き込みに失敗した場合。
        /// \n-または-
        /// 操作から WIC オブジェクトが返された場合。</exception>
        public IDXLayer SwapLayer(Guid token, IDXLayer layer)
        {
            // The layer previously held under the token is returned to the caller, who then
            // becomes responsible for it.
            return _imageRenderer.SwapLayer(token, layer);
        }

        /// <exception cref="DXException">操作に失敗した場合。</exception>
        public DXResourceTransit TakeResources()
        {
            // Passes the renderer's resources out as a DXResourceTransit. This is the same kind of
            // object the view layer providers use to build background layers.
            return _imageRenderer.TakeResources();
        }

        #endregion

        #region IDisposable メンバー

        /// <summary>
        /// このインスタンスが使用しているすべてのリソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // A second Dispose returns here because the field is already null, so repeated
            // disposal is harmless.
            if (_imageRenderer == null)
            {
                return;
            }
            // Layers are cleared before the reference is dropped. Clearing them afterwards would
            // no longer be possible through this wrapper.
            _imageRenderer.RemoveAllLayers();
            // Dropping the reference marks the wrapper as disposed. The renderer itself stays
            // usable by any other holder.
            _imageRenderer = null;
        }

        #endregion
    }
}
