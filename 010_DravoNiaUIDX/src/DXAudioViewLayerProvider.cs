/*
 * Builds the view layer provider for audio content. PrepareAsync checks the source and loads its
 * content ink, optional annotation ink, the audio file and optional narration, then calls the
 * private constructor. The base class later asks CreateBackgroundLayerAsync for a DXAudioLayer,
 * which is bound to the source's in point, out point and background colour.
 * OnReleaseBackgroundLayer removes those bindings again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
  public sealed class DXAudioViewLayerProvider : DXViewLayerProvider<IDXAudioLayerSource>
  {
    /// <summary>
    /// Kept from PrepareAsync so each call to CreateBackgroundLayerAsync can open a fresh read
    /// stream on it.
    /// </summary>
    readonly StorageFile _audioFile;

    /// <summary>
    /// Private, so instances come only from PrepareAsync; audio content passes isTextAtBack as
    /// true, unlike the drawn provider.
    /// </summary>
    DXAudioViewLayerProvider(IDXAudioLayerSource source, StorageFile audioFile, NarrationFile narrationFile, IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider)
      : base(source, narrationFile, drawnDataProvider, annotationDataProvider, isTextAtBack: true)
    {
      _audioFile = audioFile;
    }

    public override bool UseVideo
    {
      get
      {
        return false;
      }
    }

    protected override async Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, CancellationToken cancellationToken)
    {
      // The stream is disposed when the using block ends, right after the layer is constructed and
      // before the caller receives it.
      using (var fileStream = await _audioFile.OpenReadAsync().AsTask(cancellationToken))
      {
        var layer = new DXAudioLayer(transit, Source.ContentSize, fileStream, _audioFile.Path);
        // Each binding uses the default one-way mode, so later changes to InSeconds, OutSeconds or
        // Background on the source flow into the layer.
        BindingOperations.SetBinding(layer, DXAudioLayer.InSecondsProperty, new Binding { Source = Source, Path = new PropertyPath("InSeconds") });
        BindingOperations.SetBinding(layer, DXAudioLayer.OutSecondsProperty, new Binding { Source = Source, Path = new PropertyPath("OutSeconds") });
        BindingOperations.SetBinding(layer, DXAudioLayer.ColorProperty, new Binding { Source = Source, Path = new PropertyPath("Background") });
        return layer;
      }
    }

    protected override void OnReleaseBackgroundLayer(DXPlayer layer)
    {
      // Clears exactly the three properties bound in CreateBackgroundLayerAsync; any binding added
      // there needs a matching clear here.
      layer.SafeClearValue(DXAudioLayer.InSecondsProperty);
      layer.SafeClearValue(DXAudioLayer.OutSecondsProperty);
      layer.SafeClearValue(DXAudioLayer.ColorProperty);
    }

    public static async Task<IDXViewLayerProvider> PrepareAsync(IDXAudioLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
    {
      if (!source.IsValidContent) return await DXInvalidViewLayerProvider.PrepareAsync(source, cancellationToken, progress, false); // NOTE: エラーを発生させずに詰むアプローチ

      IDetachable<IScopedInkObjectDataProvider> drawnDataProvider = null;
      IDetachable<IScopedInkObjectDataProvider> annotationDataProvider = null;
      try
      {
        // If any later await throws or is cancelled, the finally block still disposes both
        // wrappers; on success the constructor receives what Detach returns.
        drawnDataProvider = (await source.GetContentDrawnDataAsync(cancellationToken, progress)).Attach();
        annotationDataProvider = (await source.TryGetAnnotationDrawnDataAsync(cancellationToken, progress)).Attach();
        var audioFile = await source.GetAudioFileAsync(cancellationToken, progress);
        var narrationFile = await source.TryGetNarrationFileAsync(cancellationToken, progress);
        return new DXAudioViewLayerProvider(source, audioFile, narrationFile, drawnDataProvider.Detach(), annotationDataProvider.Detach());
      }
      finally
      {
        if (drawnDataProvider != null) drawnDataProvider.Dispose();
        if (annotationDataProvider != null) annotationDataProvider.Dispose();
      }
    }
  }
}
