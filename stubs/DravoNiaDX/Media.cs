// Plain stand-in for the maker's DirectX renderer DravoNiaDX, which is not served: the layers made once for an image
// renderer, image sources, the display output, media reading, the audio meter and the movie maker. It decodes,
// draws and encodes nothing: sizes come from the Windows imaging and display APIs, frames render as blank images,
// and a movie is written empty.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;

namespace DravoNiaDX
{
    public sealed class DXInstantColorLayer : IDXLayer
    {
        public DXInstantColorLayer(DXResourceTransit transit, Size size, Color color, Rect clip)
        {
        }
    }

    public sealed class DXInstantImageLayer : IDXLayer
    {
        public DXInstantImageLayer(DXResourceTransit transit, DXImageSource source, Color background, Rect rect)
        {
        }
    }

    public sealed class DXInstantInkLayer : IDXLayer
    {
        public DXInstantInkLayer(DXResourceTransit transit, IInkObjectDataSet dataSet, Rect clip)
        {
        }
    }

    public sealed class DXInstantPathLayer : IDXLayer
    {
        public DXInstantPathLayer(DXResourceTransit transit, string data, DXPathLayout layout, Color fill, Color stroke, float strokeThickness, Thickness margin)
        {
        }
    }

    public sealed class DXInstantTextLayer : IDXLayer
    {
        public DXInstantTextLayer(DXResourceTransit transit, Size canvasSize, string text, string fontFamilyName, double fontSize, Color foreground,
            TextAlignment textAlignment, VerticalAlignment verticalAlignment, Thickness padding, Color background, Rect clip)
        {
        }
    }

    /// <summary>An image to compose, known by its pixel size, which is fitted within maxUnitSize when one is given.</summary>
    public sealed class DXImageSource
    {
        private DXImageSource(Size size)
        {
            Size = size;
        }

        public Size Size { get; }

        public static IAsyncOperation<DXImageSource> FromStreamAsync(IRandomAccessStream stream, int maxUnitSize = 0)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                var decoder = await BitmapDecoder.CreateAsync(stream).AsTask(cancellationToken);
                double width = decoder.PixelWidth, height = decoder.PixelHeight;
                var scale = maxUnitSize > 0 ? Math.Min(1.0, maxUnitSize / Math.Max(width, height)) : 1.0;
                return new DXImageSource(new Size(width * scale, height * scale));
            });
        }
    }

    public static class DXOutput
    {
        /// <summary>The bounds of the display the app is on, in raw pixels.</summary>
        public static Rect GetBounds()
        {
            var display = DisplayInformation.GetForCurrentView();
            return new Rect(0, 0, display.ScreenWidthInRawPixels, display.ScreenHeightInRawPixels);
        }
    }

    [Flags]
    public enum MediaStreamTypes { None = 0, Video = 1, Audio = 2 }

    /// <summary>Reads nothing from the media: its video stream gives blank 1 x 1 frames, and durations are zero.</summary>
    public sealed class MediaReader
    {
        public MediaReader(IRandomAccessStream stream, MediaStreamTypes streamTypes)
        {
        }

        public double DurationSeconds => 0.0;

        public VideoStreamReader OpenFirstVideoStream() => new VideoStreamReader();

        /// <summary>Tells the stream types from the file's content type, such as "video/mp4".</summary>
        public static Task<MediaStreamTypes> GetMediaStreamTypesAsync(IStorageFile file)
        {
            var contentType = file.ContentType ?? string.Empty;
            if (contentType.StartsWith("video/", StringComparison.OrdinalIgnoreCase)) return Task.FromResult(MediaStreamTypes.Video | MediaStreamTypes.Audio);
            if (contentType.StartsWith("audio/", StringComparison.OrdinalIgnoreCase)) return Task.FromResult(MediaStreamTypes.Audio);
            return Task.FromResult(MediaStreamTypes.None);
        }
    }

    public sealed class VideoStreamReader
    {
        public uint Width => 1;
        public uint Height => 1;
        public double DurationSeconds => 0.0;

        public Task<VideoFrame> NextFrameAsync() => Task.FromResult(new VideoFrame(Width, Height));

        public Task<VideoFrame> GetFrameBySecondsAsync(double seconds) => NextFrameAsync();
    }

    /// <summary>A video frame that renders as a blank image.</summary>
    public sealed class VideoFrame
    {
        public VideoFrame(uint width, uint height)
        {
            Width = width;
            Height = height;
        }

        public uint Width { get; }
        public uint Height { get; }

        public IAsyncAction RenderToStreamAsync(Guid containerFormat, IRandomAccessStream stream) => RenderToStreamAsync(Width, Height, containerFormat, stream);

        public IAsyncAction RenderToStreamAsync(uint width, uint height, Guid containerFormat, IRandomAccessStream stream)
        {
            var renderer = new DXImageRenderer(width, height);
            return renderer.RenderToStreamAsync(containerFormat, stream);
        }
    }

    public sealed class AudioMeter
    {
        public Task ActivateAsync() => Task.CompletedTask;

        /// <summary>Nothing is measured, so the peak is silence.</summary>
        public double PeakMeter() => 0.0;
    }

    public struct DXProgress
    {
        public ulong Proceeded { get; set; }
        public ulong Total { get; set; }
    }

    public enum DXMovieSceneMediaType { Image, Audio, Video }

    public interface IDXMovieScene
    {
        Size ContentSize { get; }
        double DurationSeconds { get; }
        double InSeconds { get; }
        double OutSeconds { get; }
        DXMovieSceneMediaType MediaType { get; }
        bool HasSlaveAudioFile { get; }
        IAsyncOperationWithProgress<IEnumerable<IDXLayer>, DXProgress> GetVideoLayersAsync(DXResourceTransit transit, Size renderSize);
    }

    public interface IDXMovieSceneWithMediaFile : IDXMovieScene
    {
        IAsyncOperationWithProgress<StorageFile, DXProgress> GetMediaFileAsync();
    }

    public interface IDXMovieSceneWithSlaveAudioFile : IDXMovieScene
    {
        double SlaveAudioStartSeconds { get; }
        IAsyncOperationWithProgress<StorageFile, DXProgress> GetSlaveAudioFileAsync();
    }

    public sealed class DXMovieMakerSettings
    {
        public DXMovieMakerSettings(uint width, uint height, uint bitsPerSecond)
        {
        }
    }

    public struct DXMovieProgress
    {
        public double videoProgressPercentage;
        public bool hasAudio;
        public double audioProgressPercentage;
    }

    /// <summary>Takes the scenes of a movie; encoding writes nothing and reports the video done.</summary>
    public sealed class DXMovieMaker
    {
        private readonly List<IDXMovieScene> _scenes = new List<IDXMovieScene>();

        public void AddScene(IDXMovieScene scene) => _scenes.Add(scene);

        public IAsyncActionWithProgress<DXMovieProgress> RunAsync(DXMovieMakerSettings settings, IRandomAccessStream stream)
        {
            return AsyncInfo.Run<DXMovieProgress>((cancellationToken, progress) =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                progress.Report(new DXMovieProgress { videoProgressPercentage = 100.0 });
                return Task.CompletedTask;
            });
        }
    }
}
