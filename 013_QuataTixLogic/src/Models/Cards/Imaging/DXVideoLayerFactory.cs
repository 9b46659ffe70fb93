/*
 * Produces an image layer from one frame of a video file. On each request it opens the file, reads
 * its first video stream and takes the frame at the stored time, clamped to the video's length. It
 * then encodes that frame as BMP into memory and decodes it at a size derived from the render
 * area. The result is wrapped in a DXInstantImageLayer placed within the content size. Every
 * CreateLayerAsync call reopens the file and decodes again; nothing is kept between calls.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using DravoNia.Foundation;
using DravoNiaDX;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;

namespace QuataTix.Logic.Models.Cards.Imaging
{
    /// <summary>
    /// 代表性ビデオフレーム画像レイヤーの生成を請け負うファクトリです。
    /// </summary>
    public sealed class DXVideoLayerFactory : IDXLayerFactory
    {
        #region Fields

        private readonly StorageFile _imageFile;
        /// <summary>
        /// May lie outside the video's length; it is clamped only when a layer is created.
        /// </summary>
        private readonly double _seconds;

        #endregion

        #region Constructors

        /// <summary>
        /// 指定したビデオファイルと時刻からファクトリのインスタンスを初期化します。
        /// </summary>
        /// <param name="imageFile">ビデオファイルを表す <see cref="StorageFile"/> オブジェクト。</param>
        /// <param name="seconds">取り出す代表画像の再生時刻。</param>
        public DXVideoLayerFactory(StorageFile imageFile, double seconds)
        {
            _imageFile = imageFile;
            _seconds = seconds;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 指定した転送ノードと領域に応じて <see cref="IDXLayer"/> を生成します。
        /// </summary>
        /// <param name="transit">生成されるレイヤーが属する <see cref="DXResourceTransit"/> オブジェクト。</param>
        /// <param name="contentSize">生成されるタイルが本来意図された見た目になる大きさ。</param>
        /// <param name="renderSize">生成されたレイヤーが描画される範囲。</param>
        /// <returns>生成されたレイヤーを返す <see cref="IAsyncOperation{TResult}"/> オブジェクト。</returns>
        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return AsyncInfo.Run<IDXLayer>(async ct =>
            {
                // ファイルの読み込んでビデオストリームを開く
                using (var stream = await _imageFile.OpenReadAsync())
                {
                    VideoFrame frame;
                    var reader = new MediaReader(stream, MediaStreamTypes.Video).OpenFirstVideoStream();

                    // 指定した時刻のフレームを取り出す
                    var duration = reader.DurationSeconds;
                    // Clamps the requested time into the video's length: with a 12.5 second video,
                    // 20 becomes 12.5 and -3 becomes 0.
                    var seconds = Math.Max(0.0, Math.Min(duration, _seconds));
                    frame = await reader.GetFrameBySecondsAsync(seconds);

                    // フレームを画像にして取り出す
                    using (var ras = new InMemoryRandomAccessStream())
                    {
                        await frame.RenderToStreamAsync(DXImageContainerFormats.Bmp, ras);
                        await ras.FlushAsync();
                        // Rewinds after writing; without this the decoder would start reading at
                        // the end of the data just written.
                        ras.Seek(0);

                        // The longer side of the render size, truncated to an integer (300 × 180.7
                        // gives 300), is passed as the size for decoding.
                        var size = (int)Math.Max(renderSize.Width, renderSize.Height);
                        var image = await DXImageSource.FromStreamAsync(ras, size);

                        // ペイントの大きさと配置を決める
                        var paintSize = Math2D.CreateUniformRect(contentSize, image.Size);

                        // 生成されたレイヤーを返す
                        return new DXInstantImageLayer(transit, image, Colors.Transparent, paintSize);
                    }
                }
            });
        }

        #endregion
    }
}
