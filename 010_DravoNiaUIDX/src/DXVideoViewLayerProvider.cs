/*
 * Builds a view layer provider whose background layer plays a video file taken from the source.
 * PrepareAsync gathers the drawn data, annotation data, video file and narration from the source
 * before constructing the provider. CreateBackgroundLayerAsync later opens the video and binds the
 * layer's in and out points to the source. OnReleaseBackgroundLayer undoes those bindings.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;

namespace DravoNia.UI.DX
{
    public sealed class DXVideoViewLayerProvider : DXViewLayerProvider<IDXVideoLayerSource>
    {
        readonly StorageFile _videoFile;

        /// <summary>
        /// Private, so instances come only from PrepareAsync once every awaited input has been
        /// obtained.
        /// </summary>
        DXVideoViewLayerProvider(
            IDXVideoLayerSource source, StorageFile videoFile, NarrationFile narrationFile,
            IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider)
            : base(source, narrationFile, drawnDataProvider, annotationDataProvider, false)
        {
            _videoFile = videoFile;
        }

        public override bool UseVideo
        {
            get { return true; }
        }

        protected override async Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, CancellationToken cancellationToken)
        {
            // The read stream is disposed as soon as the method returns the layer.
            using (var rIcfs = await _videoFile.OpenReadAsync().AsTask(cancellationToken))
            {
                var rVideoLayer = new DXVideoLayer(transit, Source.ContentSize, rIcfs, _videoFile.Path);
                // Videoマーク付き番組へのIn/Outマークの反映
                Windows.UI.Xaml.Data.BindingOperations.SetBinding(rVideoLayer, DXVideoLayer.InSecondsProperty, new Windows.UI.Xaml.Data.Binding() { Source = Source, Path = new Windows.UI.Xaml.PropertyPath("InSeconds") });
                // With both bindings, changes to the source's InSeconds and OutSeconds flow into
                // the layer while it lives.
                Windows.UI.Xaml.Data.BindingOperations.SetBinding(rVideoLayer, DXVideoLayer.OutSecondsProperty, new Windows.UI.Xaml.Data.Binding() { Source = Source, Path = new Windows.UI.Xaml.PropertyPath("OutSeconds") });
                return rVideoLayer;
            }
        }

        /// <summary>
        /// Clears the two bindings set in CreateBackgroundLayerAsync so the released layer stops
        /// tracking the source.
        /// </summary>
        protected override void OnReleaseBackgroundLayer(DXPlayer layer)
        {
            (layer as DXVideoLayer).SafeClearValue(DXVideoLayer.InSecondsProperty);
            (layer as DXVideoLayer).SafeClearValue(DXVideoLayer.OutSecondsProperty);
        }

        public static async Task<IDXViewLayerProvider> PrepareAsync(IDXVideoLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Invalid content falls back to the invalid-content provider instead of loading video
            // data.
            if (!source.IsValidContent)
            {
                return await DXInvalidViewLayerProvider.PrepareAsync(source, cancellationToken, progress, false);
            }
            var riidp = await source.GetContentDrawnDataAsync(cancellationToken, progress);
            // The using blocks cover the later awaits for the video and narration files, and
            // Detach hands both providers to the new instance.
            using (var rDrawnDataProvider = riidp.Attach())
            using (var rAnnotationDataProvider = (await source.TryGetAnnotationDrawnDataAsync(cancellationToken, progress)).Attach())
            {
                var rFile = await source.GetVideoFileAsync(cancellationToken, progress);
                var rNarration = await source.TryGetNarrationFileAsync(cancellationToken, progress);
                return new DXVideoViewLayerProvider(source, rFile, rNarration,
                    rDrawnDataProvider.Detach(), rAnnotationDataProvider.Detach());
            }
        }
    }
}
