/*
 * Builds the view layer provider for content that has only ink, whose background is a plain colour
 * layer. PrepareAsync checks the source, loads content ink, optional annotation ink and optional
 * narration, and constructs the provider. The base class then calls CreateBackgroundLayerAsync to
 * get a DXColorLayer bound to the source's Background, and OnReleaseBackgroundLayer to clear that
 * binding.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
  public sealed class DXDrawnViewLayerProvider : DXViewLayerProvider<IDXDrawnLayerSource>
  {
    /// <summary>
    /// Private, so instances come only from PrepareAsync; unlike the audio provider, it passes
    /// isTextAtBack as false.
    /// </summary>
    DXDrawnViewLayerProvider(IDXDrawnLayerSource source, NarrationFile narrationFile, IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider)
      : base(source, narrationFile, drawnDataProvider, annotationDataProvider, isTextAtBack: false)
    {
    }

    public override bool UseVideo
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Nothing is loaded here, so the layer is built synchronously and wrapped in a completed task;
    /// the cancellation token is not used.
    /// </summary>
    protected override Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, CancellationToken cancellationToken)
    {
      var layer = new DXColorLayer(transit, Source.ContentSize);
      BindingOperations.SetBinding(layer, DXColorLayer.ColorProperty, new Binding { Source = Source, Path = new PropertyPath("Background") });
      return Task.FromResult<DXPlayer>(layer);
    }

    protected override void OnReleaseBackgroundLayer(DXPlayer layer)
    {
      // Clears the one property bound in CreateBackgroundLayerAsync, so the layer stops following
      // the source.
      layer.SafeClearValue(DXColorLayer.ColorProperty);
    }

    public static async Task<IDXViewLayerProvider> PrepareAsync(IDXDrawnLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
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
        var narrationFile = await source.TryGetNarrationFileAsync(cancellationToken, progress);
        return new DXDrawnViewLayerProvider(source, narrationFile, drawnDataProvider.Detach(), annotationDataProvider.Detach());
      }
      finally
      {
        if (drawnDataProvider != null) drawnDataProvider.Dispose();
        if (annotationDataProvider != null) annotationDataProvider.Dispose();
      }
    }
  }
}
