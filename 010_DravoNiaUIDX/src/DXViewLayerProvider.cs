/*
 * Builds and owns the layers that make up one view: a background player that a subclass supplies,
 * an optional icon layer, a text layer bound to the source's text settings, and one or two ink
 * layers. SetupAsync creates the background first, because the narration audio, the icon layer and
 * both ink layers are built on it. The layer properties return null until SetupAsync has run.
 * Narration audio is attached at setup and can be replaced later through UpdateNarrationAsync.
 * Dispose releases the layers once and then disposes the ink data providers.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// Subclasses must supply the background player and may override the icon-layer and
    /// background-release hooks.
    /// </summary>
    public abstract class DXViewLayerProvider<TSource> : IDXViewLayerProvider, IDisposable
        where TSource : IDXViewLayerSource
    {
        private bool _isDisposed;

        protected readonly TSource Source;
        private NarrationFile _narrationFile;

        /// <summary>
        /// Chooses whether the single text layer is exposed through BackTextLayer or ForeTextLayer,
        /// and whether it gets a dark backdrop.
        /// </summary>
        private readonly bool _isTextAtBack;
        private readonly IScopedInkObjectDataProvider _drawnDataProvider;
        /// <summary>
        /// May be null; then no annotation layer is created and AnnotationDrawnDataFlushAsync does
        /// nothing. The drawn provider has no such null checks and is required.
        /// </summary>
        private readonly IScopedInkObjectDataProvider _annotationDataProvider;

        public abstract bool UseVideo { get; }

        private DXPlayer _backgroundLayer;
        private DXPathLayer _iconLayer;
        private DXTextLayer _textLayer;
        private DXInkLayer _contentDrawnLayer;
        private DXInkLayer _annotationDrawnLayer;

        protected abstract Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, CancellationToken cancellationToken);

        protected DXViewLayerProvider(TSource source, NarrationFile narrationFile, IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider, bool isTextAtBack)
        {
            Source = source;
            _narrationFile = narrationFile;
            _isTextAtBack = isTextAtBack;
            _drawnDataProvider = drawnDataProvider;
            _annotationDataProvider = annotationDataProvider;
        }

        public virtual void Dispose()
        {
            // A repeated call returns here, so the Disposing hook and the provider Dispose calls
            // run at most once.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Runs before ReleaseLayers, so an override still sees every layer attached.
            Disposing();
            ReleaseLayers();
            _narrationFile = null;
            _drawnDataProvider.Dispose();
            _annotationDataProvider?.Dispose();
        }

        protected virtual void Disposing()
        {
        }

        /// <summary>
        /// The ink layers are detached before the background they were created on is released. The
        /// icon layer is only dropped, and the text layer has its bindings cleared rather than
        /// being detached.
        /// </summary>
        private void ReleaseLayers()
        {
            if (_annotationDrawnLayer != null)
            {
                _annotationDrawnLayer.Detach();
                _annotationDrawnLayer = null;
            }
            if (_contentDrawnLayer != null)
            {
                _contentDrawnLayer.Detach();
                _contentDrawnLayer = null;
            }
            _iconLayer = null;
            if (_backgroundLayer != null)
            {
                // The narration stream is detached before the subclass hook sees the player.
                _backgroundLayer.DetachAudioStream();
                OnReleaseBackgroundLayer(_backgroundLayer);
                _backgroundLayer = null;
            }
            if (_textLayer != null)
            {
                UnbindTextLayer(_textLayer);
                _textLayer = null;
            }
        }

        public async Task SetupAsync(DXResourceTransit transit, FontFamily fontFamily, CancellationToken cancellationToken)
        {
            // Awaited first because every later step except the text layer needs this player.
            var layer = await CreateBackgroundLayerAsync(transit, cancellationToken);
            _backgroundLayer = layer;

            if (_narrationFile != null)
            {
                // The read stream is opened with the caller's cancellation token and closed when
                // the using block ends.
                using (var s = await _narrationFile.StorageFile.OpenReadAsync().AsTask(cancellationToken))
                {
                    _backgroundLayer.AttachAudioStream(_narrationFile.StartSeconds, s);
                }
            }

            _iconLayer = GetIconLayer(transit, _backgroundLayer);

            _textLayer = new DXTextLayer(transit, Source.TitleCanvasSize)
            {
                Padding = new Thickness(20),
                FontFamily = fontFamily
            };
            if (!_isTextAtBack)
            {
                // Alpha 96 of 255 gives about 38% black behind the text, and only when the text is
                // drawn in front.
                _textLayer.Background = new SolidColorBrush(Color.FromArgb(96, 0, 0, 0));
            }

            BindTextLayer(Source, _textLayer);

            _contentDrawnLayer = new DXInkLayer(transit, _backgroundLayer);
            _contentDrawnLayer.Attach(_drawnDataProvider);
            _contentDrawnLayer.StateChanged += _contentDrawnLayer_StateChanged;

            if (_annotationDataProvider != null)
            {
                _annotationDrawnLayer = new DXInkLayer(transit, _backgroundLayer);
                _annotationDrawnLayer.Attach(_annotationDataProvider);
                _annotationDrawnLayer.StateChanged += _annotationDrawnLayer_StateChanged;
            }
        }

        protected virtual void OnReleaseBackgroundLayer(DXPlayer layer)
        {
        }

        public DXPlayer BackgroundLayer
        {
            get { return _backgroundLayer; }
        }

        protected virtual DXPathLayer GetIconLayer(DXResourceTransit transit, DXPlayer backgroundLayer)
        {
            return null;
        }

        public virtual DXPathLayer IconLayer
        {
            get { return _iconLayer; }
        }

        public DXTextLayer BackTextLayer
        {
            // With _isTextAtBack true this returns the text layer and ForeTextLayer returns null;
            // with false it is the other way round. After setup, exactly one of the two is
            // non-null.
            get { return !_isTextAtBack ? null : _textLayer; }
        }

        public DXInkLayer ContentDrawnLayer
        {
            get { return _contentDrawnLayer; }
        }

        public DXTextLayer ForeTextLayer
        {
            get { return _isTextAtBack ? null : _textLayer; }
        }

        public DXInkLayer AnnotationDrawnLayer
        {
            get { return _annotationDrawnLayer; }
        }

        public async Task UpdateNarrationAsync(CancellationToken cancellationToken)
        {
            // Before setup or after Dispose there is no player, so the call returns without
            // touching the narration.
            var layer = _backgroundLayer;
            if (layer == null)
            {
                return;
            }
            layer.DetachAudioStream();
            // Cleared before the await, so a failed or cancelled lookup leaves no stale file
            // recorded while the player has no audio.
            _narrationFile = null;

            // The progress object is created here and never read, so transfer progress is not
            // reported to the caller.
            var v = await Source.TryGetNarrationFileAsync(cancellationToken, new Progress<AmountOfDataTransferred>());
            _narrationFile = v;

            if (_narrationFile != null)
            {
                using (var s = await _narrationFile.StorageFile.OpenReadAsync().AsTask(cancellationToken))
                {
                    _backgroundLayer.AttachAudioStream(_narrationFile.StartSeconds, s);
                }
            }
        }

        public async Task ContentDrawnDataFlushAsync()
        {
            await _drawnDataProvider.FlushAsync();
        }

        public event EventHandler ContentDrawnLayerStateChanged;

        /// <summary>
        /// Forwards the original sender but replaces the layer's argument with EventArgs.Empty.
        /// </summary>
        private void _contentDrawnLayer_StateChanged(object sender, object args)
        {
            ContentDrawnLayerStateChanged?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Completes at once when no annotation provider was given.
        /// </summary>
        public async Task AnnotationDrawnDataFlushAsync()
        {
            if (_annotationDataProvider != null)
            {
                await _annotationDataProvider.FlushAsync();
            }
        }

        public event EventHandler AnnotationDrawnLayerStateChanged;

        private void _annotationDrawnLayer_StateChanged(object sender, object args)
        {
            AnnotationDrawnLayerStateChanged?.Invoke(sender, EventArgs.Empty);
        }

        private static void UnbindTextLayer(DXTextLayer textLayer)
        {
            // Clears the same five properties that BindTextLayer sets, so the layer stops
            // following the source's text object.
            textLayer.SafeClearValue(DXTextLayer.TextProperty);
            textLayer.SafeClearValue(DXTextLayer.ForegroundProperty);
            textLayer.SafeClearValue(DXTextLayer.FontSizeProperty);
            textLayer.SafeClearValue(DXTextLayer.TextAlignmentProperty);
            textLayer.SafeClearValue(DXTextLayer.VerticalAlignmentProperty);
        }

        private static void BindTextLayer(IDXViewLayerSource source, DXTextLayer textLayer)
        {
            var text = source.TextSource;
            // Each binding reads a property of the TextSource object by name, so these path
            // strings must match that object's property names.
            BindingOperations.SetBinding(textLayer, DXTextLayer.TextProperty, new Binding { Source = text, Path = new PropertyPath("Text") });
            BindingOperations.SetBinding(textLayer, DXTextLayer.ForegroundProperty, new Binding { Source = text, Path = new PropertyPath("Foreground") });
            BindingOperations.SetBinding(textLayer, DXTextLayer.FontSizeProperty, new Binding { Source = text, Path = new PropertyPath("FontSize") });
            BindingOperations.SetBinding(textLayer, DXTextLayer.TextAlignmentProperty, new Binding { Source = text, Path = new PropertyPath("TextAlignment") });
            BindingOperations.SetBinding(textLayer, DXTextLayer.VerticalAlignmentProperty, new Binding { Source = text, Path = new PropertyPath("VerticalAlignment") });
        }
    }
}
