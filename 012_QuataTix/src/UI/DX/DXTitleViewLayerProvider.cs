/*
 * Supplies the view layers for a title item: a solid color background bound to the source's
 * Background property and no video, plus drawn, annotation and narration data passed to the base
 * provider. Instances come only from PrepareAsync, which hands off to DXInvalidViewLayerProvider
 * when the source reports invalid content.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using Microsoft.Graphics.Canvas;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Data = Windows.UI.Xaml.Data;

namespace QuataTix.UI.DX {
  public sealed class DXTitleViewLayerProvider : DXViewLayerProvider<IDXTitleLayerSource> {
    private DXTitleViewLayerProvider(IDXTitleLayerSource source,
                                     NarrationFile narrationFile,
                                     IScopedInkObjectDataProvider drawnDataProvider,
                                     IScopedInkObjectDataProvider annotationDataProvider)
        : base(source, narrationFile, drawnDataProvider, annotationDataProvider, true) { }

    public override bool UseVideo {
      get { return false; }
    }

    /// <summary>
    /// The layer's Color is bound to the source's Background, so later changes reach it; creation
    /// is synchronous and returns an already completed task.
    /// </summary>
    protected override Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, CancellationToken cancellationToken) {
      var layer = new DXColorLayer(transit, this.Source.ContentSize);
      Data.BindingOperations.SetBinding(layer, DXColorLayer.ColorProperty, new Data.Binding { Source = this.Source, Path = new PropertyPath("Background") });
      return Task.FromResult<DXPlayer>(layer);
    }

    /// <summary>
    /// Removes the Color binding set when the layer was created.
    /// </summary>
    protected override void OnReleaseBackgroundLayer(DXPlayer layer) {
      layer.SafeClearValue(DXColorLayer.ColorProperty);
    }

    public static async Task<IDXViewLayerProvider> PrepareAsync(IDXTitleLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress) {
      if (!source.IsValidContent) {
        return await DXInvalidViewLayerProvider.PrepareAsync(source, cancellationToken, progress, true);
      }

      var drawn = await source.GetContentDrawnDataAsync(cancellationToken, progress);
      // The drawn and annotation data are held in using blocks while the narration is fetched; if
      // that fetch throws, the blocks end before Detach is called, and Detach runs only when the
      // provider is built.
      using (var drawnData = Detachable.Attach(drawn))
      using (var annotations = Detachable.Attach(await source.TryGetAnnotationDrawnDataAsync(cancellationToken, progress)))
      {
        var narration = await source.TryGetNarrationFileAsync(cancellationToken, progress);

        return new DXTitleViewLayerProvider(source, narration, drawnData.Detach(), annotations.Detach());
      }
    }
  }
}
