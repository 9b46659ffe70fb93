/*
 * Builds a display layer from a single frame of a video file. CreateLayerAsync opens the file,
 * reads the frame at the stored time and renders it as a BMP into memory. It then decodes that BMP
 * into an image source limited by the render size and wraps it in an image layer placed uniformly
 * within the content size. The file and time are fixed in the constructor, so each call repeats
 * the whole read.
 */
namespace QuataTix.Models.Cards.Imaging
{
    using System;
    using Windows.Foundation;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using DravoNiaDX;
    using RuntimeAsyncInfo = System.Runtime.InteropServices.WindowsRuntime.AsyncInfo;

    /// <summary>
    /// 動画ファイルから DXLayer の生成を行うファクトリです。
    /// </summary>
    public sealed class DXVideoLayerFactory : IDXLayerFactory
    {
        /// <summary>対象となる画像ファイルを取得します。</summary>
        private readonly StorageFile _imageFile;

        /// <summary>抽出する動画のフレーム時刻を取得します。</summary>
        private readonly double _seconds;

        /// <summary>
        /// DXVideoLayerFactory のインスタンスを初期化します。
        /// </summary>
        /// <param name="imageFile">対象となるファイル。</param>
        /// <param name="seconds">時刻。</param>
        public DXVideoLayerFactory(StorageFile imageFile, double seconds)
        {
            _imageFile = imageFile;
            _seconds = seconds;
        }

        /// <summary>
        /// 非同期に指定したリソース トランスファーを使用して DXLayer の生成を行います。
        /// </summary>
        /// <param name="transit">リソース トランスファー。</param>
        /// <param name="contentSize">レイヤが論理的に持つ大きさ。</param>
        /// <param name="renderSize">レンダリング先で想定される大きさ。</param>
        /// <returns>非同期処理の結果として DXLayer を返す非同期操作。</returns>
        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return RuntimeAsyncInfo.Run<IDXLayer>(async ct =>
            {
                // The using blocks dispose both streams once the layer is built, so every read
                // from them is awaited inside.
                using (var imageStream = await _imageFile.OpenReadAsync())
                {
                    var producer = new MediaReader(imageStream, MediaStreamTypes.Video).OpenFirstVideoStream();
                    var duration = producer.DurationSeconds;
                    // Clamps the requested time into the video's length: for a 10-second video, 12
                    // becomes 10 and -3 becomes 0.
                    var seconds = Math.Max(0, Math.Min(duration, _seconds));
                    var videoFrame = await producer.GetFrameBySecondsAsync(seconds);
                    using (var tempStream = new InMemoryRandomAccessStream())
                    {
                        await videoFrame.RenderToStreamAsync(DXImageContainerFormats.Bmp, tempStream);
                        await tempStream.FlushAsync();
                        // Rewinds to the start so decoding reads the BMP just written instead of
                        // starting at the end of the stream.
                        tempStream.Seek(0);

                        // 画像ストリームから DXImageSource を生成します。
                        var maxUnitSize = (int)Math.Max(renderSize.Width, renderSize.Height);
                        // The larger render dimension is passed as the size limit; for example, a
                        // 1280×720 render size gives 1280.
                        var source = await DXImageSource.FromStreamAsync(tempStream, maxUnitSize);
                        var imageSize = source.Size;

                        // contentSize 上で描画されている大きさを求めます。
                        var fillRect = DravoNia.Foundation.Math2D.CreateUniformRect(contentSize, imageSize);

                        // DXLayer を生成します。
                        return new DXInstantImageLayer(transit, source, Windows.UI.Colors.Transparent, fillRect);
                    }
                }
            });
        }
    }
}
