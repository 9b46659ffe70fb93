/*
 * Presents a view source as a stack of render layers on a DXVSyncPanel and lets the user pan, zoom
 * and draw ink over it. A Source change subscribes to the source's events and drives loading: an
 * AsyncLoader runs LoadSourceAsync, which prepares the layers and then waits on an active gate
 * before ActivateLayers swaps them into fixed panel slots; UnloadSource swaps placeholders back.
 * The view transform lives in _lastTransform and is shown through visual-state storyboards; wheel,
 * touch manipulation, padding and text-input changes all compute a new transform through the
 * shared ScaleTranslationAccumulator. Pointer input goes through a gesture recognizer that sends
 * each contact either to a manipulation or to an ink stroke on the layer picked by DrawTarget.
 * Undo, redo and erase commands, player bindings and text-layer bindings are wired to the loaded
 * layers.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using DravoNia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.UI.Lite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.ApplicationModel;
using Windows.Devices.Input;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// The template must also hold an element named "Root" whose visual state groups include
    /// "ViewTransformStates" with the states "ViewTransformEasingUpdating" and
    /// "ViewTransformDecided"; OnApplyTemplate looks these up through dictionary indexers, which
    /// throw KeyNotFoundException when a name is missing.
    /// </summary>
    [TemplatePart(Name = "ScreenElement", Type = typeof(FrameworkElement))]
    [ContentProperty(Name = "OverlayContent")]
    public sealed class DXVSyncView
        : Control, IDXPresenter, IManipulationOverride, ILoadingState
    {
        /// <summary>
        /// Keyframe animations of the "ViewTransformEasingUpdating" state; BeginUpdateTransform
        /// writes the starting scale and translation into their first keyframe.
        /// </summary>
        private DoubleAnimationUsingKeyFrames _scaleXEasingUpdatingAnimation;
        private DoubleAnimationUsingKeyFrames _scaleYEasingUpdatingAnimation;
        private DoubleAnimationUsingKeyFrames _translateXEasingUpdatingAnimation;
        private DoubleAnimationUsingKeyFrames _translateYEasingUpdatingAnimation;
        /// <summary>
        /// Keyframe animations of the "ViewTransformDecided" state; EndUpdateTransform writes the
        /// target transform into their first keyframe, so entering that state holds the view at the
        /// decided values.
        /// </summary>
        private DoubleAnimationUsingKeyFrames _scaleXDecidedAnimation;
        private DoubleAnimationUsingKeyFrames _scaleYDecidedAnimation;
        private DoubleAnimationUsingKeyFrames _translateXDecidedAnimation;
        private DoubleAnimationUsingKeyFrames _translateYDecidedAnimation;
        /// <summary>
        /// Animations from the state group's first transition; when a Navigate call asks for
        /// transitions, EndUpdateTransform sets their From and To so the move into the decided
        /// state is eased.
        /// </summary>
        private DoubleAnimation _scaleXEasingDecidedTransition;
        private DoubleAnimation _scaleYEasingDecidedTransition;
        private DoubleAnimation _translateXEasingDecidedTransition;
        private DoubleAnimation _translateYEasingDecidedTransition;
        /// <summary>
        /// The most recently decided view transform, starting at identity. Transform and Navigate
        /// compare against it to skip repeated work, manipulations start accumulating from it, and
        /// NotifyCurrentZoom reports it to the source.
        /// </summary>
        private ScaleTranslation _lastTransform;

        // Layers
        private IDXViewLayerProvider _viewLayerProvider;
        /// <summary>
        /// These tokens are fixed for the life of the control, so ActivateLayers and UnloadSource
        /// always address the same six panel slots whichever layer or placeholder currently fills
        /// them.
        /// </summary>
        private readonly Guid _backgroundLayerToken;
        private readonly Guid _iconLayerToken;
        private readonly Guid _contentDrawnLayerToken;
        private readonly Guid _backTextLayerToken;
        private readonly Guid _foreTextLayerToken;
        private readonly Guid _annotationDrawnLayerToken;

        // Accumulators
        private readonly ScaleTranslationAccumulator _desktopAccumulator;
        /// <summary>
        /// Expansion velocity of the latest non-inertial manipulation delta;
        /// OnManipulationCompleted reads it, and a negative value means the fingers were moving
        /// closer.
        /// </summary>
        private float _lastExpansion;

        // Manipulation
        private readonly PointerGestureRecognizer _pointerGestureRecognizer;

        // Drawing
        private readonly DXStrokeSmoother _strokeSmoother;

        // Reach-bound detection
        private bool _isHorizontalRailMode;
        /// <summary>
        /// Which horizontal edge the last non-inertial limited drag reached, from the sign of the
        /// accumulator's horizontal overshoot.
        /// </summary>
        private bool _isReachedLeftLimit;
        private bool _isReachedRightLimit;
        /// <summary>
        /// Whether the accumulated transform is past its limit on each axis; inertial deltas on a
        /// flagged axis pull the view back instead of following the fling. All these flags are
        /// cleared when a manipulation is first detected.
        /// </summary>
        private bool _reachLimitH;
        private bool _reachLimitV;

        // Commands
        private readonly ISyncCommand _undoStrokesCommand;
        private readonly ISyncCommand _redoStrokesCommand;
        private readonly IAsyncCommand _eraseStrokesCommand;

        // Loading
        private AsyncLoader _previewLoader;
        /// <summary>
        /// Separate dirty flags for the content and annotation ink layers; strokes, undo, redo and
        /// erase set them, and EndPreview, BeginPreview and ClearDrawnDirty clear them.
        /// </summary>
        private readonly DirtyState _contentDrawnDirtyState;
        private readonly DirtyState _annotationDrawnDirtyState;
        /// <summary>
        /// Set once the template has been applied; together with a non-null RenderPanel it forms
        /// IsControlAvailable, without which transform changes are ignored.
        /// </summary>
        private bool _isTemplateAvailable;
        /// <summary>
        /// Set on the first Loaded event; later Loaded events return early, and BeginPreview does
        /// nothing until it is set.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Gate that LoadSourceAsync awaits after preparing layers; SyncViewSourceState sets it
        /// when the source is Active and resets it for every other state, so a background load
        /// stops before ActivateLayers.
        /// </summary>
        private readonly AsyncManualResetEvent _activeEvent;
        /// <summary>
        /// Hands out tokens whose semaphore, taken through ConcurrentRestrictor, keeps a full load
        /// and a narration update from running at the same time.
        /// </summary>
        private readonly SemaphoreContext _loadingContext;

        public DXVSyncView()
        {
            // Makes the platform look up the default style keyed by this control's own type, which
            // supplies the template parts used in OnApplyTemplate.
            DefaultStyleKey = typeof(DXVSyncView);
            _lastTransform = ScaleTranslation.Identity;
            // Each layer slot of the panel is known by its token, made by the first swap into it.
            _backgroundLayerToken = Guid.NewGuid();
            _iconLayerToken = Guid.NewGuid();
            _backTextLayerToken = Guid.NewGuid();
            _contentDrawnLayerToken = Guid.NewGuid();
            _foreTextLayerToken = Guid.NewGuid();
            _annotationDrawnLayerToken = Guid.NewGuid();
            _desktopAccumulator = new ScaleTranslationAccumulator();
            _pointerGestureRecognizer = new PointerGestureRecognizer();
            _strokeSmoother = new DXStrokeSmoother();
            // The three stroke commands share one process state, so none runs while another does.
            var processState = new ProcessState();
            // The can-execute lambdas read the public Can* properties, which return false when
            // drawing is disabled or no ink layer is loaded.
            _undoStrokesCommand = UnsafeCommandFactory.FromSyncHandler(processState, UndoStrokes, () => CanUndoStrokes);
            _redoStrokesCommand = UnsafeCommandFactory.FromSyncHandler(processState, RedoStrokes, () => CanRedoStrokes);
            _eraseStrokesCommand = UnsafeCommandFactory.FromAsyncHandler(processState, EraseStrokesAsync, () => CanEraseStrokes);
            _contentDrawnDirtyState = new DirtyState();
            _annotationDrawnDirtyState = new DirtyState();
            _activeEvent = new AsyncManualResetEvent();
            _loadingContext = new SemaphoreContext();
            // Loaded creates the render panel and starts loading; SizeChanged keeps the clip, the
            // reported screen size and the requested zoom in step with the control's size.
            Loaded += DrawingView_Loaded;
            SizeChanged += DXVSyncView_SizeChanged;
        }

        /// <summary>
        /// Hidden and given a fade-out transition while the source fades out; only OnStartFadeOut
        /// and OnStopFadeOut change these two through their private setters.
        /// </summary>
        public static readonly DependencyProperty IsVisibleSubviewsProperty = DependencyProperty.Register("IsVisibleSubviews", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(true));
        public static readonly DependencyProperty UseSubviewFadeOutTransitionsProperty = DependencyProperty.Register("UseSubviewFadeOutTransitions", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));
        /// <summary>
        /// When true, OnPointerPressed routes every press to manipulation instead of a stroke, and
        /// OnManipulationDelta uses its trajectory branch.
        /// </summary>
        public static readonly DependencyProperty IsTrajectoryPointerEnabledProperty = DependencyProperty.Register("IsTrajectoryPointerEnabled", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));
        /// <summary>
        /// Bound one way onto RenderPanel.TransitionPoint when the panel is created in
        /// DrawingView_Loaded.
        /// </summary>
        public static readonly DependencyProperty TransitionPointProperty = DependencyProperty.Register("TransitionPoint", typeof(double), typeof(DXVSyncView), new PropertyMetadata(1.0));

        public bool IsVisibleSubviews
        {
            get { return (bool)GetValue(IsVisibleSubviewsProperty); }
            private set { SetValue(IsVisibleSubviewsProperty, value); }
        }

        public bool UseSubviewFadeOutTransitions
        {
            get { return (bool)GetValue(UseSubviewFadeOutTransitionsProperty); }
            private set { SetValue(UseSubviewFadeOutTransitionsProperty, value); }
        }

        public bool IsTrajectoryPointerEnabled
        {
            get { return (bool)GetValue(IsTrajectoryPointerEnabledProperty); }
            set { SetValue(IsTrajectoryPointerEnabledProperty, value); }
        }

        public double TransitionPoint
        {
            get { return (double)GetValue(TransitionPointProperty); }
            set { SetValue(TransitionPointProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(DXVSyncView), new PropertyMetadata(null, OnSourcePropertyChanged));
        /// <summary>
        /// In the designer, Source changes are ignored so no loading or event wiring happens at
        /// design time.
        /// </summary>
        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            (d as DXVSyncView)?.OnSourceChanged(e);
        }

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Tap commands tried in order by OnTapped: text hit, then content area, then anywhere;
        /// OnTapped tries none of them while drawing is enabled.
        /// </summary>
        public static readonly DependencyProperty TapCommandProperty = DependencyProperty.Register("TapCommand", typeof(ICommand), typeof(DXVSyncView), new PropertyMetadata(null));
        public static readonly DependencyProperty ContentTapCommandProperty = DependencyProperty.Register("ContentTapCommand", typeof(ICommand), typeof(DXVSyncView), new PropertyMetadata(null));
        public static readonly DependencyProperty IsTextTapCommandEnabledProperty = DependencyProperty.Register("IsTextTapCommandEnabled", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(true));
        public static readonly DependencyProperty TextTapCommandProperty = DependencyProperty.Register("TextTapCommand", typeof(ICommand), typeof(DXVSyncView), new PropertyMetadata(null));

        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public ICommand ContentTapCommand
        {
            get { return (ICommand)GetValue(ContentTapCommandProperty); }
            set { SetValue(ContentTapCommandProperty, value); }
        }

        public bool IsTextTapCommandEnabled
        {
            get { return (bool)GetValue(IsTextTapCommandEnabledProperty); }
            set { SetValue(IsTextTapCommandEnabledProperty, value); }
        }

        public ICommand TextTapCommand
        {
            get { return (ICommand)GetValue(TextTapCommandProperty); }
            set { SetValue(TextTapCommandProperty, value); }
        }

        /// <summary>
        /// All three stroke commands check IsDrawEnabled, so their can-execute state is raised
        /// again on each change.
        /// </summary>
        public static readonly DependencyProperty IsDrawEnabledProperty = DependencyProperty.Register("IsDrawEnabled", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false, OnIsDrawEnabledPropertyChanged));
        private static void OnIsDrawEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXVSyncView)?.UpdateCanExecuteState();
        }

        public bool IsDrawEnabled
        {
            get { return (bool)GetValue(IsDrawEnabledProperty); }
            set { SetValue(IsDrawEnabledProperty, value); }
        }

        /// <summary>
        /// Not read by this code; it is left to the control template.
        /// </summary>
        public static readonly DependencyProperty SubstituteContentProperty = DependencyProperty.Register("SubstituteContent", typeof(object), typeof(DXVSyncView), new PropertyMetadata(null));

        public object SubstituteContent
        {
            get { return GetValue(SubstituteContentProperty); }
            set { SetValue(SubstituteContentProperty, value); }
        }

        public static readonly DependencyProperty OverlayContentProperty = DependencyProperty.Register("OverlayContent", typeof(object), typeof(DXVSyncView), new PropertyMetadata(null));

        public object OverlayContent
        {
            get { return GetValue(OverlayContentProperty); }
            set { SetValue(OverlayContentProperty, value); }
        }

        /// <summary>
        /// Relative pivot of scaling, as a fraction of the panel size; (0.5, 0.5) is the panel
        /// centre. It has no setter, so it keeps its default unless set through the dependency
        /// property, and it is bound onto RenderPanel.TransformOrigin.
        /// </summary>
        public static readonly DependencyProperty ScreenOriginProperty = DependencyProperty.Register("ScreenOrigin", typeof(Point), typeof(DXVSyncView), new PropertyMetadata(new Point(0.5, 0.5)));

        public Point ScreenOrigin
        {
            get { return (Point)GetValue(ScreenOriginProperty); }
        }

        /// <summary>
        /// Set to the control's own bounds on every size change, so the template can clip rendering
        /// to them.
        /// </summary>
        public static readonly DependencyProperty ClipBoundsProperty = DependencyProperty.Register("ClipBounds", typeof(Rect), typeof(DXVSyncView), new PropertyMetadata(new Rect()));

        public Rect ClipBounds
        {
            get { return (Rect)GetValue(ClipBoundsProperty); }
            private set { SetValue(ClipBoundsProperty, value); }
        }

        /// <summary>
        /// Tool for new strokes; None disables drawing, and a pen's eraser tip or barrel button
        /// overrides any other tool with the eraser.
        /// </summary>
        public static readonly DependencyProperty ActiveDrawingToolProperty = DependencyProperty.Register("ActiveDrawingTool", typeof(DrawingTool), typeof(DXVSyncView), new PropertyMetadata(DrawingTool.None));

        public DrawingTool ActiveDrawingTool
        {
            get { return (DrawingTool)GetValue(ActiveDrawingToolProperty); }
            set { SetValue(ActiveDrawingToolProperty, value); }
        }

        public static readonly DependencyProperty ActiveDrawingColorProperty = DependencyProperty.Register("ActiveDrawingColor", typeof(Color), typeof(DXVSyncView), new PropertyMetadata(Colors.Black));

        public Color ActiveDrawingColor
        {
            get { return (Color)GetValue(ActiveDrawingColorProperty); }
            set { SetValue(ActiveDrawingColorProperty, value); }
        }

        /// <summary>
        /// Stroke width passed to the ink layer as a float; EraserWidth, default 0, is used for
        /// eraser strokes.
        /// </summary>
        public static readonly DependencyProperty ActiveDrawingWidthProperty = DependencyProperty.Register("ActiveDrawingWidth", typeof(double), typeof(DXVSyncView), new PropertyMetadata((double)2));

        public double ActiveDrawingWidth
        {
            get { return (double)GetValue(ActiveDrawingWidthProperty); }
            set { SetValue(ActiveDrawingWidthProperty, value); }
        }

        public static readonly DependencyProperty EraserWidthProperty = DependencyProperty.Register("EraserWidth", typeof(double), typeof(DXVSyncView), new PropertyMetadata((double)0));

        public double EraserWidth
        {
            get { return (double)GetValue(EraserWidthProperty); }
            set { SetValue(EraserWidthProperty, value); }
        }

        /// <summary>
        /// Selects the manipulation branch that tracks horizontal limits (rail mode) and reports
        /// with the last Report argument set to true.
        /// </summary>
        public static readonly DependencyProperty LimitManipulationProperty = DependencyProperty.Register("LimitManipulation", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool LimitManipulation
        {
            get { return (bool)GetValue(LimitManipulationProperty); }
            set { SetValue(LimitManipulationProperty, value); }
        }

        /// <summary>
        /// Padding that the accumulator keeps around the content when clipping; a change may
        /// re-clip or re-centre the current transform.
        /// </summary>
        public static readonly DependencyProperty ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Thickness), typeof(DXVSyncView), new PropertyMetadata(new Thickness(), OnContentPaddingPropertyChanged));
        private static void OnContentPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old and new values are compared so that setting an equal thickness does not
            // re-clip the view.
            if (e.NewValue == null) { return; }
            Thickness newValue = (Thickness)e.NewValue;
            if (e.OldValue != null)
            {
                Thickness oldValue = (Thickness)e.OldValue;
                if (newValue == oldValue) { return; }
            }
            (d as DXVSyncView)?.OnContentPaddingChanged();
        }

        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        public static readonly DependencyProperty IsTextInputingProperty = DependencyProperty.Register("IsTextInputing", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false, OnIsTextInputingPropertyChanged));

        /// <summary>
        /// Whether the text-input zoom has actually been applied; it can lag IsTextInputing when
        /// the panel bounds were empty at the time, and SizeChanged and OnSourceChanged then apply
        /// it later.
        /// </summary>
        private bool _isTextInputing;

        private static void OnIsTextInputingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) { return; }
            bool newValue = (bool)e.NewValue;
            bool? oldValue = (bool?)e.OldValue;
            // A null old value converts to a null bool?, which never equals the new value, so the
            // handler still runs then.
            if (newValue == oldValue) { return; }
            (d as DXVSyncView)?.OnIsTextInputingChanged();
        }

        public bool IsTextInputing
        {
            get { return (bool)GetValue(IsTextInputingProperty); }
            set { SetValue(IsTextInputingProperty, value); }
        }
        /// <summary>
        /// Bound to the text layers' IsVisible and ShowOnlyTextPlaceholder by BindTextLayer after
        /// they load.
        /// </summary>
        public static readonly DependencyProperty IsVisibleTextLayerProperty = DependencyProperty.Register("IsVisibleTextLayer", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(true));

        public bool IsVisibleTextLayer
        {
            get { return (bool)GetValue(IsVisibleTextLayerProperty); }
            set { SetValue(IsVisibleTextLayerProperty, value); }
        }

        public static readonly DependencyProperty IsTextPlaceholderModeProperty = DependencyProperty.Register("IsTextPlaceholderMode", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsTextPlaceholderMode
        {
            get { return (bool)GetValue(IsTextPlaceholderModeProperty); }
            set { SetValue(IsTextPlaceholderModeProperty, value); }
        }

        /// <summary>
        /// These playback properties are bound to the background DXPlayer by BindPlayer; the
        /// two-way ones are written back by the player.
        /// </summary>
        public static readonly DependencyProperty IsPlayEndedProperty = DependencyProperty.Register("IsPlayEnded", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsPlayEnded
        {
            get { return (bool)GetValue(IsPlayEndedProperty); }
            set { SetValue(IsPlayEndedProperty, value); }
        }

        public static readonly DependencyProperty LimitPlayRangeProperty = DependencyProperty.Register("LimitPlayRange", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(true));

        public bool LimitPlayRange
        {
            get { return (bool)GetValue(LimitPlayRangeProperty); }
            set { SetValue(LimitPlayRangeProperty, value); }
        }

        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        public static readonly DependencyProperty DurationSecondsProperty = DependencyProperty.Register("DurationSeconds", typeof(double), typeof(DXVSyncView), new PropertyMetadata((double)0));

        public double DurationSeconds
        {
            get { return (double)GetValue(DurationSecondsProperty); }
            set { SetValue(DurationSecondsProperty, value); }
        }



        public static readonly DependencyProperty CurrentSecondsProperty = DependencyProperty.Register("CurrentSeconds", typeof(double), typeof(DXVSyncView), new PropertyMetadata((double)0));

        public double CurrentSeconds
        {
            get { return (double)GetValue(CurrentSecondsProperty); }
            set { SetValue(CurrentSecondsProperty, value); }
        }



        public static readonly DependencyProperty IsSeekingProperty = DependencyProperty.Register("IsSeeking", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsSeeking
        {
            get { return (bool)GetValue(IsSeekingProperty); }
            set { SetValue(IsSeekingProperty, value); }
        }



        /// <summary>
        /// The private setter does not stop the two-way player binding from writing it, because
        /// bindings set the dependency property directly.
        /// </summary>
        public static readonly DependencyProperty HasAudioProperty = DependencyProperty.Register("HasAudio", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool HasAudio
        {
            get { return (bool)GetValue(HasAudioProperty); }
            private set { SetValue(HasAudioProperty, value); }
        }



        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(DXVSyncView), new PropertyMetadata((double)1));

        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }



        public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register("IsMuted", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsMuted
        {
            get { return (bool)GetValue(IsMutedProperty); }
            set { SetValue(IsMutedProperty, value); }
        }



        /// <summary>
        /// Written from the source's IsNarrationRecording in OnNarrationFileChanged and pushed
        /// two-way to the player.
        /// </summary>
        public static readonly DependencyProperty IsSystemMutedProperty = DependencyProperty.Register("IsSystemMuted", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsSystemMuted
        {
            get { return (bool)GetValue(IsSystemMutedProperty); }
            private set { SetValue(IsSystemMutedProperty, value); }
        }

        public static readonly DependencyProperty PlayEndedCommandProperty = DependencyProperty.Register("PlayEndedCommand", typeof(ICommand), typeof(DXVSyncView), new PropertyMetadata(null));

        public ICommand PlayEndedCommand
        {
            get { return (ICommand)GetValue(PlayEndedCommandProperty); }
            set { SetValue(PlayEndedCommandProperty, value); }
        }

        /// <summary>
        /// Bound, inverted, to each ink layer's IsDrawSuspending: hiding a drawn layer suspends its
        /// drawing.
        /// </summary>
        public static readonly DependencyProperty IsVisibleContentDrawnLayerProperty = DependencyProperty.Register("IsVisibleContentDrawnLayer", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(true));

        public bool IsVisibleContentDrawnLayer
        {
            get { return (bool)GetValue(IsVisibleContentDrawnLayerProperty); }
            set { SetValue(IsVisibleContentDrawnLayerProperty, value); }
        }

        public static readonly DependencyProperty IsVisibleAnnotationDrawnLayerProperty = DependencyProperty.Register("IsVisibleAnnotationDrawnLayer", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(true));

        public bool IsVisibleAnnotationDrawnLayer
        {
            get { return (bool)GetValue(IsVisibleAnnotationDrawnLayerProperty); }
            set { SetValue(IsVisibleAnnotationDrawnLayerProperty, value); }
        }

        /// <summary>
        /// Created lazily on first Loaded and kept afterwards; it holds the layer slots and applies
        /// the view transform.
        /// </summary>
        public static readonly DependencyProperty RenderPanelProperty = DependencyProperty.Register("RenderPanel", typeof(DXVSyncPanel), typeof(DXVSyncView), new PropertyMetadata(null));

        public DXVSyncPanel RenderPanel
        {
            get { return (DXVSyncPanel)GetValue(RenderPanelProperty); }
            private set { SetValue(RenderPanelProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Written by the progress callback in PrepareLayersAsync and cleared by SetLoadingStep
        /// whenever the step is anything other than Loading.
        /// </summary>
        public static readonly DependencyProperty IsDownloadingProperty = DependencyProperty.Register("IsDownloading", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsDownloading
        {
            get { return (bool)GetValue(IsDownloadingProperty); }
            private set { SetValue(IsDownloadingProperty, value); }
        }

        public static readonly DependencyProperty DownloadPercentageProperty = DependencyProperty.Register("DownloadPercentage", typeof(double), typeof(DXVSyncView), new PropertyMetadata(0.0));

        public double DownloadPercentage
        {
            get { return (double)GetValue(DownloadPercentageProperty); }
            private set { SetValue(DownloadPercentageProperty, value); }
        }

        public static readonly DependencyProperty DownloadingMessageProperty = DependencyProperty.Register("DownloadingMessage", typeof(string), typeof(DXVSyncView), new PropertyMetadata(null));

        public string DownloadingMessage
        {
            get { return (string)GetValue(DownloadingMessageProperty); }
            set { SetValue(DownloadingMessageProperty, value); }
        }

        public static readonly DependencyProperty PinchOutCommandProperty = DependencyProperty.Register("PinchOutCommand", typeof(ICommand), typeof(DXVSyncView), new PropertyMetadata(null));

        public ICommand PinchOutCommand
        {
            get { return (ICommand)GetValue(PinchOutCommandProperty); }
            set { SetValue(PinchOutCommandProperty, value); }
        }


        /// <summary>
        /// These four flags mirror LoadingStep and are only written together in SetLoadingStep, so
        /// exactly one of them is true at a time.
        /// </summary>
        public static readonly DependencyProperty LoadingStepProperty = DependencyProperty.Register("LoadingStep", typeof(LoadingStep), typeof(DXVSyncView), new PropertyMetadata(LoadingStep.Unloaded));

        public LoadingStep LoadingStep
        {
            get { return (LoadingStep)GetValue(LoadingStepProperty); }
            private set { SetValue(LoadingStepProperty, value); }
        }

        public static readonly DependencyProperty IsUnloadedProperty = DependencyProperty.Register("IsUnloaded", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsUnloaded
        {
            get { return (bool)GetValue(IsUnloadedProperty); }
            private set { SetValue(IsUnloadedProperty, value); }
        }

        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            private set { SetValue(IsLoadingProperty, value); }
        }

        public static readonly DependencyProperty IsLoadedProperty = DependencyProperty.Register("IsLoaded", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsLoaded
        {
            get { return (bool)GetValue(IsLoadedProperty); }
            private set { SetValue(IsLoadedProperty, value); }
        }

        public static readonly DependencyProperty IsFailedProperty = DependencyProperty.Register("IsFailed", typeof(bool), typeof(DXVSyncView), new PropertyMetadata(false));

        public bool IsFailed
        {
            get { return (bool)GetValue(IsFailedProperty); }
            private set { SetValue(IsFailedProperty, value); }
        }

        public static readonly DependencyProperty LoadErrorProperty = DependencyProperty.Register("LoadError", typeof(string), typeof(DXVSyncView), new PropertyMetadata(null));

        public string LoadError
        {
            get { return (string)GetValue(LoadErrorProperty); }
            set { SetValue(LoadErrorProperty, value); }
        }

        /// <summary>
        /// Leaving the Loading step also clears the download indicators, so a finished, failed or
        /// unloaded view never shows stale progress.
        /// </summary>
        private void SetLoadingStep(LoadingStep step, string loadError)
        {
            if (step != LoadingStep.Loading)
            {
                IsDownloading = false;
                DownloadPercentage = 0;
            }
            LoadError = loadError;
            LoadingStep = step;
            IsUnloaded = (step == LoadingStep.Unloaded);
            IsLoading = (step == LoadingStep.Loading);
            IsLoaded = (step == LoadingStep.Loaded);
            IsFailed = (step == LoadingStep.Failed);
        }

        public void NotifyUnloaded() { SetLoadingStep(LoadingStep.Unloaded, null); }
        public void NotifyLoading() { SetLoadingStep(LoadingStep.Loading, null); }
        public void NotifyLoaded() { SetLoadingStep(LoadingStep.Loaded, null); }
        /// <summary>
        /// Stores the exception's message as LoadError; ex must not be null.
        /// </summary>
        public void NotifyFailed(Exception ex) { SetLoadingStep(LoadingStep.Failed, ex.Message); }

        /// <summary>
        /// Chooses which ink layer strokes, undo, redo and erase act on; any value other than
        /// Annotation means the content layer.
        /// </summary>
        public static readonly DependencyProperty DrawTargetProperty = DependencyProperty.Register("DrawTarget", typeof(DXDrawTarget), typeof(DXVSyncView), new PropertyMetadata(DXDrawTarget.Content, OnDrawTargetPropertyChanged));
        private static void OnDrawTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXVSyncView)?.UpdateCanExecuteState();
        }

        public DXDrawTarget DrawTarget
        {
            get { return (DXDrawTarget)GetValue(DrawTargetProperty); }
            set { SetValue(DrawTargetProperty, value); }
        }

        /// <summary>
        /// Cleared at the start of each manipulation event and set by OnManipulationDelta when that
        /// delta belongs to a stroke, to trajectory handling, or to a limited drag away from a
        /// horizontal limit.
        /// </summary>
        public bool IsManipulationHandled { get; private set; }

        private FrameworkElement ScreenElement { get; set; }

        /// <summary>
        /// Does nothing while no layer provider is loaded, and for any target other than Content or
        /// Annotation.
        /// </summary>
        public async Task FlushAsync(DXDrawTarget target)
        {
            if (_viewLayerProvider != null)
            {
                switch (target)
                {
                    case DXDrawTarget.Content:
                        await _viewLayerProvider.ContentDrawnDataFlushAsync();
                        break;
                    case DXDrawTarget.Annotation:
                        await _viewLayerProvider.AnnotationDrawnDataFlushAsync();
                        break;
                }
            }
        }

        public ICommand UndoStrokesCommand
        {
            get { return _undoStrokesCommand; }
        }

        private bool CanExecuteUndoStrokesCommand()
        {
            return CanUndoStrokes;
        }

        public ICommand RedoStrokesCommand
        {
            get { return _redoStrokesCommand; }
        }
        private bool CanExecuteRedoStrokesCommand()
        {
            return CanRedoStrokes;
        }

        public ICommand EraseStrokesCommand
        {
            get { return _eraseStrokesCommand; }
        }

        private bool CanExecuteEraseStrokesCommand()
        {
            return CanEraseStrokes;
        }

        /// <summary>
        /// True once the template is applied and the panel exists; Transform, Navigate, ResetZoom
        /// and the padding and text-input handlers do nothing until then.
        /// </summary>
        private bool IsControlAvailable
        {
            get { return _isTemplateAvailable && RenderPanel != null; }
        }

        /// <summary>
        /// Area the content occupies on screen, from Math2D.CreateUniformRect over the content size
        /// and the control's render size. Rect.Empty comes back when there is no source or either
        /// size is NaN, infinite or zero, and callers treat that as nothing to lay out yet.
        /// </summary>
        private Rect PanelBounds
        {
            get
            {
                IDXViewSource viewSource;
                viewSource = Source as IDXViewSource;
                if (viewSource == null) { return Rect.Empty; }
                Size contentSize = viewSource.ContentSize;
                if (Math2D.IsNaNOrInfinityOrZero(contentSize.Width) ||
                    Math2D.IsNaNOrInfinityOrZero(contentSize.Height))
                {
                    return Rect.Empty;
                }
                Size screenSize = this.RenderSize;
                if (Math2D.IsNaNOrInfinityOrZero(screenSize.Width) ||
                    Math2D.IsNaNOrInfinityOrZero(screenSize.Height))
                {
                    return Rect.Empty;
                }
                return Math2D.CreateUniformRect(contentSize, screenSize);
            }
        }

        /// <summary>
        /// Null until a layer provider is loaded; with a provider, Annotation returns its
        /// annotation layer, which may itself be null, and every other target returns the content
        /// layer.
        /// </summary>
        private DXInkLayer ActiveDrawnLayer
        {
            get
            {
                if (_viewLayerProvider == null)
                {
                    return null;
                }
                DXDrawTarget drawTarget = this.DrawTarget;
                if (drawTarget == DXDrawTarget.Annotation)
                {
                    return _viewLayerProvider.AnnotationDrawnLayer;
                }
                return _viewLayerProvider.ContentDrawnLayer;
            }
        }

        private DirtyState ActiveDrawnDirtyState
        {
            get
            {
                DXDrawTarget drawTarget = this.DrawTarget;
                if (drawTarget == DXDrawTarget.Annotation)
                {
                    return _annotationDrawnDirtyState;
                }
                return _contentDrawnDirtyState;
            }
        }

        private DirtyState ContentDrawnDirtyState
        {
            get { return _contentDrawnDirtyState; }
        }

        /// <summary>
        /// Any target other than Annotation reads the content dirty flag.
        /// </summary>
        public bool IsDrawnDirty(DXDrawTarget target)
        {
            if (target == DXDrawTarget.Annotation)
            {
                return this.AnnotationDrawnDirtyState.IsDirty;
            }
            return this.ContentDrawnDirtyState.IsDirty;
        }

        public void ClearDrawnDirty(DXDrawTarget target)
        {
            if (target == DXDrawTarget.Annotation)
            {
                this.AnnotationDrawnDirtyState.ClearDirty();
            }
            else
            {
                this.ContentDrawnDirtyState.ClearDirty();
            }
        }

        public IInkObjectDataSet SaveDrawnData(DXDrawTarget target)
        {
            if (target == DXDrawTarget.Annotation)
            {
                return this.SaveAnnotationDrawnData();
            }
            return this.SaveContentDrawnData();
        }

        /// <summary>
        /// Throws InvalidOperationException unless the loading step is Loaded.
        /// </summary>
        private IInkObjectDataSet SaveContentDrawnData()
        {
            if (!this.IsLoaded)
            {
                throw new InvalidOperationException();
            }
            return _viewLayerProvider.ContentDrawnLayer.Save();
        }

        private DirtyState AnnotationDrawnDirtyState
        {
            get { return _annotationDrawnDirtyState; }
        }

        /// <summary>
        /// Also throws NotSupportedException when the loaded provider has no annotation layer.
        /// </summary>
        private IInkObjectDataSet SaveAnnotationDrawnData()
        {
            if (!this.IsLoaded)
            {
                throw new InvalidOperationException();
            }
            if (_viewLayerProvider.AnnotationDrawnLayer == null)
            {
                throw new NotSupportedException();
            }
            return _viewLayerProvider.AnnotationDrawnLayer.Save();
        }

        /// <summary>
        /// Animates back to identity, and only when the control is available and the view is not
        /// already at identity.
        /// </summary>
        private void ResetZoom()
        {
            if (!IsControlAvailable) { return; }
            if (_lastTransform == ScaleTranslation.Identity) { return; }
            Navigate(ScaleTranslation.Identity);
        }

        /// <summary>
        /// Storyboard children are taken by position: each state's storyboard must list ScaleX,
        /// ScaleY, TranslateX, TranslateY at indexes 0 to 3, and the first transition's storyboard
        /// must list them at indexes 1 to 4. All of them are then seeded from _lastTransform, so a
        /// re-applied template shows the current view instead of jumping.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.ScreenElement = GetTemplateChild("ScreenElement") as FrameworkElement;
            VisualStateGroup templateStateGroup = VisualStateManager.GetVisualStateGroups(GetTemplateChild("Root") as FrameworkElement)
                .ToDictionary(entry => entry.Name)["ViewTransformStates"];
            Dictionary<string, VisualState> templateStateDictionary = templateStateGroup.States.ToDictionary(
                entry => entry.Name);
            var easingUpdatingState = templateStateDictionary["ViewTransformEasingUpdating"];
            _scaleXEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[0];
            _scaleYEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[1];
            _translateXEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[2];
            _translateYEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[3];
            var decidedState = templateStateDictionary["ViewTransformDecided"];
            _scaleXDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[0];
            _scaleYDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[1];
            _translateXDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[2];
            _translateYDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[3];
            var transition0 = templateStateGroup.Transitions[0];
            _scaleXEasingDecidedTransition = (DoubleAnimation)transition0.Storyboard.Children[1];
            _scaleYEasingDecidedTransition = (DoubleAnimation)transition0.Storyboard.Children[2];
            _translateXEasingDecidedTransition = (DoubleAnimation)transition0.Storyboard.Children[3];
            _translateYEasingDecidedTransition = (DoubleAnimation)transition0.Storyboard.Children[4];
            _scaleXEasingUpdatingAnimation.KeyFrames[0].Value = _lastTransform.ScaleX;
            _scaleYEasingUpdatingAnimation.KeyFrames[0].Value = _lastTransform.ScaleY;
            _translateXEasingUpdatingAnimation.KeyFrames[0].Value = _lastTransform.TranslateX;
            _translateYEasingUpdatingAnimation.KeyFrames[0].Value = _lastTransform.TranslateY;
            _scaleXDecidedAnimation.KeyFrames[0].Value = _lastTransform.ScaleX;
            _scaleYDecidedAnimation.KeyFrames[0].Value = _lastTransform.ScaleY;
            _translateXDecidedAnimation.KeyFrames[0].Value = _lastTransform.TranslateX;
            _translateYDecidedAnimation.KeyFrames[0].Value = _lastTransform.TranslateY;
            _scaleXEasingDecidedTransition.From = _lastTransform.ScaleX;
            _scaleYEasingDecidedTransition.From = _lastTransform.ScaleX;
            _translateXEasingDecidedTransition.From = _lastTransform.TranslateX;
            _translateYEasingDecidedTransition.From = _lastTransform.TranslateY;
            _scaleXEasingDecidedTransition.To = _lastTransform.ScaleX;
            _scaleYEasingDecidedTransition.To = _lastTransform.ScaleX;
            _translateXEasingDecidedTransition.To = _lastTransform.TranslateX;
            _translateYEasingDecidedTransition.To = _lastTransform.TranslateY;
            // Entered without a transition, so the seeded transform shows immediately.
            VisualStateManager.GoToState(this, "ViewTransformDecided", false);
            _isTemplateAvailable = true;
            // Rewrites the current step and error so the four loading flags are pushed again now
            // that the template exists.
            SetLoadingStep(LoadingStep, LoadError);
            NotifyCurrentZoom();
        }

        private void DXVSyncView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The clip rectangle starts at the control's origin and uses the new size.
            this.ClipBounds = new Rect(new Point(0, 0), e.NewSize);
            NotifyCurrentScreenSize();
            NotifyCurrentZoom();

            // Text input was requested while the panel bounds were still empty; apply the
            // text-input zoom now that a size exists, or re-apply the source's requested zoom for
            // the new size.
            if (IsTextInputing && !_isTextInputing)
            {
                var panelBounds = this.PanelBounds;
                if (panelBounds.IsEmpty)
                    return;
                BeginTextInputing(panelBounds);
            }
            else
                HandleZoomRequest();
        }

        private void DrawingView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;
            // The panel starts collapsed and ActivateLayers makes it visible once real layers are
            // swapped in.
            if (RenderPanel == null)
            {
                RenderPanel = new DXVSyncPanel();
                RenderPanel.Visibility = Visibility.Collapsed;
                BindingOperations.SetBinding(RenderPanel, DXVSyncPanel.TransformOriginProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath("ScreenOrigin"),
                });
                BindingOperations.SetBinding(RenderPanel, DXVSyncPanel.TransitionPointProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath("TransitionPoint"),
                });
            }
            // Releases and capture losses are also taken from the whole window, so a stroke still
            // ends when its pointer leaves the control.
            Windows.UI.Core.CoreWindow.GetForCurrentThread().PointerReleased += CoreWindow_PointerReleased;
            Windows.UI.Core.CoreWindow.GetForCurrentThread().PointerCaptureLost += CoreWindow_PointerCaptureLost;
            // コンテキストメニューが突然閉じる対策用。コンテキストメニューを表示しているときに
            // ポインターの押下を検知したらアニメーション等を全部キャンセルする。
            Windows.UI.Core.CoreWindow.GetForCurrentThread().PointerPressed += CoreWindow_PointerPressed;
            // A Source set before the first Loaded could not start loading, because BeginPreview
            // returns until _isLoaded is set, so the load starts here.
            SyncViewSourceState();
            NotifyCurrentZoom();
        }

        /// <summary>
        /// Turns the source's requested zoom, a relative centre and a scale, into a transform that
        /// puts that centre at ScreenOrigin. Example: panel width 800, centre X 0.75, origin X 0.5
        /// gives w = 600 - 400 = 200, and at scale 2 tx = -400.
        /// </summary>
        private void HandleZoomRequest()
        {
            IDXViewSource viewSource;
            viewSource = Source as IDXViewSource;
            if (viewSource == null) { return; }
            var panelBounds = this.PanelBounds;
            if (panelBounds.IsEmpty) { return; }
            DXZoom zoom = viewSource.RequestedZoom;
            double w = (panelBounds.Width * zoom.Center.X) - (panelBounds.Width * this.ScreenOrigin.X);
            double h = (panelBounds.Height * zoom.Center.Y) - (panelBounds.Height * this.ScreenOrigin.Y);
            double tx = -w * zoom.Scale;
            double ty = -h * zoom.Scale;
            var dstTransform = new ScaleTranslation(zoom.Scale, zoom.Scale, new Point(tx, ty));
            // An unchanged transform returns before the recognizer is cleared, so an ongoing
            // gesture is not disturbed by a no-op request.
            if (_lastTransform == dstTransform) { return; }
            // Clearing the recognizer drops any gesture in progress so it does not keep
            // accumulating from the old transform.
            _pointerGestureRecognizer.Clear();
            Navigate(dstTransform);
        }

        /// <summary>
        /// Inverse of HandleZoomRequest: reports the relative point at ScreenOrigin and the scale
        /// of the current transform after clipping. Example: tx -400, scale 2, panel width 800
        /// gives X = 400 / 2 / 800 + 0.5 = 0.75.
        /// </summary>
        private void NotifyCurrentZoom()
        {
            IDXViewSource viewSource;
            viewSource = Source as IDXViewSource;
            if (viewSource == null) { return; }
            var panelBounds = this.PanelBounds;
            if (panelBounds.IsEmpty) { return; }
            // The control's centre in ScreenElement coordinates is the pivot that ClipTransform
            // uses.
            var centerOnScreen = this.TransformToVisual(this.ScreenElement)
                .TransformPoint(new Point(this.ActualWidth / 2, this.ActualHeight / 2));
            var clippedTransform = ScaleTranslationAccumulator.ClipTransform(_lastTransform, ScreenOrigin,
                ScreenElement.RenderSize, centerOnScreen, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
            double x = (-clippedTransform.TranslateX / clippedTransform.ScaleX / panelBounds.Width) + ScreenOrigin.X;
            double y = (-clippedTransform.TranslateY / clippedTransform.ScaleY / panelBounds.Height) + ScreenOrigin.Y;
            // Only ScaleY is reported as the zoom scale.
            viewSource.NotifyZoom(new DXZoom
            {
                Center = new Point(x, y),
                Scale = clippedTransform.ScaleY,
            });
        }

        /// <summary>
        /// Reports _drawingTarget, the target recorded by the latest TryBeginStroke, rather than
        /// the current DrawTarget.
        /// </summary>
        private void NotifyDrawnChanged()
        {
            var viewSource = Source as IDXViewSource;
            viewSource?.NotifyDrawnChanged(_drawingTarget);
        }

        /// <summary>
        /// Sizes that are NaN, infinite or zero are not reported.
        /// </summary>
        private void NotifyCurrentScreenSize()
        {
            IDXViewSource viewSource;
            viewSource = Source as IDXViewSource;
            if (viewSource == null) { return; }
            Size screenSize = this.RenderSize;
            if (Math2D.IsNaNOrInfinityOrZero(screenSize.Width) ||
                Math2D.IsNaNOrInfinityOrZero(screenSize.Height))
            {
                return;
            }
            viewSource.NotifyScreenSize(screenSize);
        }

        /// <summary>
        /// Writes the start values into the updating state's first keyframes and enters that state
        /// without a transition, holding the view at the start values.
        /// </summary>
        private void BeginUpdateTransform(double fromScaleX, double fromScaleY, double fromTranslateX, double fromTranslateY)
        {
            _scaleXEasingUpdatingAnimation.KeyFrames[0].Value = fromScaleX;
            _scaleYEasingUpdatingAnimation.KeyFrames[0].Value = fromScaleY;
            _translateXEasingUpdatingAnimation.KeyFrames[0].Value = fromTranslateX;
            _translateYEasingUpdatingAnimation.KeyFrames[0].Value = fromTranslateY;
            VisualStateManager.GoToState(this, "ViewTransformEasingUpdating", false);
        }

        /// <summary>
        /// Writes the target into the decided state and, when animating, the From and To of the
        /// transition. Because BeginUpdateTransform has just switched to the updating state, this
        /// GoToState is a real change of state and the transition runs. _lastTransform is updated
        /// before the zoom is reported.
        /// </summary>
        private void EndUpdateTransform(double fromScaleX, double fromScaleY, double fromTranslateX, double fromTranslateY, ScaleTranslation toTransform, bool useTransitions)
        {
            _scaleXDecidedAnimation.KeyFrames[0].Value = toTransform.ScaleX;
            _scaleYDecidedAnimation.KeyFrames[0].Value = toTransform.ScaleY;
            _translateXDecidedAnimation.KeyFrames[0].Value = toTransform.TranslateX;
            _translateYDecidedAnimation.KeyFrames[0].Value = toTransform.TranslateY;
            if (useTransitions)
            {
                _scaleXEasingDecidedTransition.From = fromScaleX;
                _scaleYEasingDecidedTransition.From = fromScaleY;
                _translateXEasingDecidedTransition.From = fromTranslateX;
                _translateYEasingDecidedTransition.From = fromTranslateY;
                _scaleXEasingDecidedTransition.To = toTransform.ScaleX;
                _scaleYEasingDecidedTransition.To = toTransform.ScaleY;
                _translateXEasingDecidedTransition.To = toTransform.TranslateX;
                _translateYEasingDecidedTransition.To = toTransform.TranslateY;
            }
            _lastTransform = toTransform;
            VisualStateManager.GoToState(this, "ViewTransformDecided", useTransitions);
            NotifyCurrentZoom();
        }

        // Transform without transitions.
        private void Transform(ScaleTranslation transform)
        {
            if (!IsControlAvailable) { return; }
            if (_lastTransform == transform) { return; }

            BeginUpdateTransform(_lastTransform.ScaleX, _lastTransform.ScaleY, _lastTransform.TranslateX, _lastTransform.TranslateY);
            // The panel is moved to the new transform at once; the from values passed after it are
            // ignored because no transition is used.
            RenderPanel.ResetTransform(new DXViewTransform
            {
                ScaleX = (float)transform.ScaleX,
                ScaleY = (float)transform.ScaleY,
                TranslateX = (float)transform.TranslateX,
                TranslateY = (float)transform.TranslateY,
            });
            EndUpdateTransform(_lastTransform.ScaleX, _lastTransform.ScaleY, _lastTransform.TranslateX, _lastTransform.TranslateY, transform, false);
        }

        // Transform with transitions.
        private void Navigate(ScaleTranslation transform)
        {
            if (!IsControlAvailable) { return; }
            if (_lastTransform == transform) { return; }

            // Transform current transition.
            var transitionFrom = RenderPanel.ResetTransition(new DXViewTransform
            {
                ScaleX = (float)transform.ScaleX,
                ScaleY = (float)transform.ScaleY,
                TranslateX = (float)transform.TranslateX,
                TranslateY = (float)transform.TranslateY,
            });
            BeginUpdateTransform(transitionFrom.ScaleX, transitionFrom.ScaleY, transitionFrom.TranslateX, transitionFrom.TranslateY);
            EndUpdateTransform(transitionFrom.ScaleX, transitionFrom.ScaleY, transitionFrom.TranslateX, transitionFrom.TranslateY, transform, true);
        }

        private void SeekToEnd()
        {
            Transform(_lastTransform);
        }

        /// <summary>
        /// Scope of the load now in progress, or null outside LoadSourceAsync; EnsureShowProgress
        /// and EnsureHideProgress attach or detach the source's progress state on it while the load
        /// waits.
        /// </summary>
        private Detachable<IDisposable> _showProgressScope;

        /// <summary>
        /// Load order: take the loading semaphore, check the content size, start progress when the
        /// source is active, prepare layers, wait for the active gate, activate layers and tell the
        /// source loading completed. Cancellation is checked between each awaited step.
        /// </summary>
        private async Task LoadSourceAsync(IDXViewSource source, CancellationToken cancellationToken)
        {
            // The same semaphore guards narration updates, so they cannot run against
            // half-prepared layers.
            using (var loadingToken = _loadingContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(loadingToken.Semaphore, cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // [Specification] コンテンツのサイズは想定外のサイズでは処理できないため処理を中断する。
                if (Math2D.IsNaNOrInfinityOrZero(source.ContentSize.Width) ||
                    Math2D.IsNaNOrInfinityOrZero(source.ContentSize.Height))
                {
                    throw new InvalidDataException();
                }

                // [Specification] ユーザーの作業中の恐れを考慮して表示中のコンテンツは処理に長い時間がかかる
                // ことをユーザーに通知しながら読み込みを行う。（ユーザーの作業を邪魔せず読み込みに無限に時間
                // がかからないように配慮するため。）
                using (var showProgressScope = new Detachable<IDisposable>())
                {
                    _showProgressScope = showProgressScope;
                    try
                    {
                        if (source.IsActive)
                        {
                            source.NotifyViewSourceLoadingStarted();
                            showProgressScope.Attach(source.ShowProgressState.BeginProcessing());
                        }

                        await PrepareLayersAsync(source, cancellationToken);

                        // [Specification] 非表示のコンテンツでは使用リソースが少ない way で読み込みを行う。上記ブロックで
                        // の読み込みが完了次第、表示状態のものを除く他のコンテンツは下記の場所で読み込みを一時停止する。
                        cancellationToken.ThrowIfCancellationRequested();
                        // Set by SyncViewSourceState once the source is Active; a standby load
                        // waits here holding the semaphore until then or until cancelled.
                        await _activeEvent.WaitAsync(cancellationToken);

                        cancellationToken.ThrowIfCancellationRequested();
                        ActivateLayers();
                        source.NotifyViewSourceLoadingCompleted();
                    }
                    finally
                    {
                        // Cleared whether the load succeeds, throws or is cancelled; disposing the
                        // scope afterwards ends any progress still attached.
                        _showProgressScope = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reads _previewLoader, so it must only run from a load started by that loader.
        /// </summary>
        private async Task PrepareLayersAsync(IDXViewSource source, CancellationToken cancellationToken)
        {
            var loadSessionId = _previewLoader.SessionId;
            // Progress<T> captures the synchronization context at construction, so this callback
            // is posted to the thread that built it and may set the download properties there.
            var progress = new TransferProgress(new Progress<AmountOfDataTransferred>(entry =>
            {
                // NOTE: ロードセッションと一致しなければ暗黙的にキャンセルされている。
                if (_previewLoader == null || _previewLoader.SessionId != loadSessionId)
                {
                    return;
                }
                // NOTE: ローディング中でなければダウンロードパーセンテージは反映されない。
                if (this.LoadingStep != LoadingStep.Loading)
                {
                    return;
                };
                IsDownloading = true;
                DownloadPercentage = entry.Percentage;
            }));
            try
            {
                // The provider is stored before setup, so if SetupAsync throws or is cancelled the
                // field still holds it for a later UnloadSource to dispose.
                _viewLayerProvider = await source.PrepareAsync(cancellationToken, progress);
                cancellationToken.ThrowIfCancellationRequested();
                // Setup takes the panel's rendering resources and this control's font family; the
                // panel is then told whether the layers use video.
                await _viewLayerProvider.SetupAsync(RenderPanel.TakeResources(), this.FontFamily, cancellationToken);
                RenderPanel.VideoSupporting = _viewLayerProvider.UseVideo;
            }
            finally
            {
                // Cleared even on failure so the download indicator does not stay on.
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Starts a load only after the first Loaded and when no load is running or finished, so
        /// SyncViewSourceState can call it on every state change without restarting a load.
        /// </summary>
        private void BeginPreview(IDXViewSource source)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (!_isLoaded)
            {
                return;
            }
            if (IsLoading || IsLoaded) { return; }
            // A new load starts with both ink layers clean.
            _contentDrawnDirtyState.ClearDirty();
            _annotationDrawnDirtyState.ClearDirty();
            // The loader gets the load function, UnloadSource as its unload step, an error
            // handler, and this control as its loading-state target.
            _previewLoader = new AsyncLoader(cancellationToken => LoadSourceAsync(source, cancellationToken), UnloadSource, ex =>
            {
                // [Ignored] ロードを開始するタイミング次第では、ロードをキャンセルした直後に
                // このコールバックが呼ばれる場合がある。かといってタイミング的に次のロードま
                // では待てないので無害な例外は無視するように仕様を変えた。
                Log.Warn(ex); return;
            }, this);
            _previewLoader.Load();
        }

        private void OnNarrationFileChanged(object sender, EventArgs e)
        {
            var viewSource = Source as IDXViewSource;
            if (viewSource == null)
            {
                return;
            }
            // Mirrors the narration recording state to IsSystemMuted even when nothing is loaded.
            IsSystemMuted = viewSource.IsNarrationRecording;
            if (IsUnloaded)
            {
                return;
            }
            // With layers loaded, only the narration is refreshed, under the loading semaphore, in
            // a new loader; otherwise the whole preview is restarted.
            if (IsLoaded && _viewLayerProvider != null)
            {
                _previewLoader = new AsyncLoader(async cancellationToken =>
                {
                    using (var loadingToken = _loadingContext.GetToken())
                    using (await ConcurrentRestrictor.WaitAsync(loadingToken.Semaphore, cancellationToken))
                    {
                        await _viewLayerProvider.UpdateNarrationAsync(cancellationToken);
                    }
                }, UnloadSource, ex =>
                {
                    Log.Warn(ex); return;
                }, this);
                _previewLoader.Load();
            }
            else
            {
                EndPreview();
                BeginPreview(viewSource);
            }
        }

        /// <summary>
        /// Unloads the current loader and clears both dirty flags, so unsaved ink changes are no
        /// longer reported as dirty.
        /// </summary>
        private void EndPreview()
        {
            if (_previewLoader != null)
            {
                _previewLoader.Unload();
                _previewLoader = null;
            }
            _contentDrawnDirtyState.ClearDirty();
            _annotationDrawnDirtyState.ClearDirty();
        }

        private void EnsureHideProgress()
        {
            if (_showProgressScope != null && _showProgressScope.IsAttached)
            {
                // Detaching hands back the processing scope, and disposing it ends the source's
                // progress state.
                using (_showProgressScope.Detach()) { }
            }
        }

        /// <summary>
        /// Attaches a new processing scope only while a load is in progress and its scope is
        /// detached.
        /// </summary>
        private void EnsureShowProgress(IDXViewSource viewSource)
        {
            if (_showProgressScope != null && !_showProgressScope.IsAttached)
            {
                _showProgressScope.Attach(viewSource.ShowProgressState.BeginProcessing());
            }
        }

        private void SyncViewSourceState()
        {
            IDXViewSource viewSource;
            viewSource = Source as IDXViewSource;
            // No source means no load.
            if (viewSource == null) { EndPreview(); return; }
            switch (viewSource.ViewSourceState)
            {
                case DXViewSourceState.Standby:
                    {
                        // A loaded view is torn down when the source goes back to standby; the
                        // gate is then closed so a load started by BeginPreview stops before
                        // activating layers.
                        if (this.IsLoaded)
                        {
                            EndPreview();
                        }
                        _activeEvent.Reset();
                        EnsureHideProgress();
                        BeginPreview(viewSource);
                        break;
                    }
                case DXViewSourceState.Active:
                    {
                        // A load already running in the background gets its progress display and
                        // started notice back now that the source is visible.
                        EnsureShowProgress(viewSource);
                        if (this.LoadingStep == LoadingStep.Loading)
                        {
                            viewSource.NotifyViewSourceLoadingStarted();
                        }
                        // Opening the gate lets a paused load activate its layers; BeginPreview
                        // starts one if none is running.
                        _activeEvent.Set();
                        BeginPreview(viewSource);
                        break;
                    }
                default:
                    {
                        // Any other state closes the gate and stops loading.
                        _activeEvent.Reset();
                        EndPreview();
                        break;
                    }
            }
        }

        private void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            IDXViewSource viewSource;
            viewSource = e.OldValue as IDXViewSource;
            if (viewSource != null)
            {
                // Setting the same source again changes nothing.
                if ((object)viewSource == e.NewValue) { return; }
                viewSource.StartFadeOut -= OnStartFadeOut;
                viewSource.StopFadeOut -= OnStopFadeOut;
                viewSource.NarrationFileChanged -= OnNarrationFileChanged;
                viewSource.ViewSourceStateChanged -= OnViewSourceStateChanged;
                viewSource.ZoomRequested -= OnZoomRequested;
                // The old source loses every handler and its presenter link before the new source
                // is wired.
                viewSource.ResetPresenter();
            }
            EndPreview();
            viewSource = e.NewValue as IDXViewSource;
            if (viewSource != null)
            {
                // Each handler is removed before it is added, so a source reassigned to this view
                // never gets a second subscription.
                viewSource.StartFadeOut -= OnStartFadeOut;
                viewSource.StartFadeOut += OnStartFadeOut;
                viewSource.StopFadeOut -= OnStopFadeOut;
                viewSource.StopFadeOut += OnStopFadeOut;
                viewSource.ViewSourceStateChanged -= OnViewSourceStateChanged;
                viewSource.ViewSourceStateChanged += OnViewSourceStateChanged;
                viewSource.NarrationFileChanged -= OnNarrationFileChanged;
                viewSource.NarrationFileChanged += OnNarrationFileChanged;
                viewSource.ZoomRequested -= OnZoomRequested;
                viewSource.ZoomRequested += OnZoomRequested;
                viewSource.SetPresenter(this);
                // The new source is told the screen size and zoom first, then its requested zoom
                // is applied and loading is started for its state.
                NotifyCurrentScreenSize();
                NotifyCurrentZoom();
                HandleZoomRequest();
                SyncViewSourceState();

                // Text-input zoom that could not be applied without a source is applied now if the
                // panel bounds allow it.
                if (this.IsTextInputing && !_isTextInputing)
                {
                    var panelBounds = this.PanelBounds;
                    if (panelBounds.IsEmpty)
                        return;
                    BeginTextInputing(panelBounds);
                }
            }

        }

        private void OnStopFadeOut(object sender, EventArgs e)
        {
            if (RenderPanel == null)
            {
                return;
            }
            // Re-syncing may restart a load that OnStartFadeOut ended.
            SyncViewSourceState();
            RenderPanel.StopFadeOut();
            UseSubviewFadeOutTransitions = false;
            IsVisibleSubviews = true;

        }

        private void OnStartFadeOut(object sender, EventArgs e)
        {
            if (RenderPanel == null)
            {
                return;
            }
            // A load that has not finished is stopped when the fade-out starts; OnStopFadeOut
            // resyncs with the source to restart it.
            if (IsLoading)
            {
                EndPreview();
            }
            RenderPanel.StartFadeOut();
            UseSubviewFadeOutTransitions = true;
            IsVisibleSubviews = false;
        }

        private void OnZoomRequested(object sender, EventArgs e)
        {
            HandleZoomRequest();
        }

        private void OnViewSourceStateChanged(object sender, EventArgs e)
        {
            SyncViewSourceState();
        }

        /// <summary>
        /// New padding can make the current scale too small or leave the content off-centre. An
        /// accumulation is begun and ended from the current transform with no deltas, so the result
        /// is EndAccumulation's clipped version of the current view, reached with an animated
        /// Navigate.
        /// </summary>
        private void OnContentPaddingChanged()
        {
            if (!IsControlAvailable) { return; }
            var panelBounds = this.PanelBounds;
            if (panelBounds.IsEmpty) { return; }
            var minScale = ScaleTranslationAccumulator.GetMinScale(this.ScreenElement.RenderSize, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
            var transform = _lastTransform;
            if (transform.ScaleX < minScale || transform.ScaleY < minScale)
            {
                // 最小スケールより小さかった場合は、強制的に重心を原点に最小スケールまでズームさせる。
                SeekToEnd();
                _desktopAccumulator.BeginAccumulation(transform);
                var screenPoint = this.TransformToVisual(this.ScreenElement)
                    .TransformPoint(new Point(this.ActualWidth / 2, this.ActualHeight / 2));
                var report = _desktopAccumulator.EndAccumulation(ScreenOrigin, this.ScreenElement.RenderSize, screenPoint, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
                Navigate(report);
            }
            else
            {
                // The translation is checked against the centring limits only when the scale is
                // already large enough.
                var limit = ScaleTranslationAccumulator.GetCenteringTranslationLimit(transform.ToMatrix(), ScreenOrigin,
                    this.ScreenElement.RenderSize, panelBounds, ContentPadding);
                if (transform.Translation.X > limit.Right ||
                    transform.Translation.X < limit.Left ||
                    transform.Translation.Y > limit.Bottom ||
                    transform.Translation.Y < limit.Top)
                {
                    // 重心位置を原点に寄せる。
                    SeekToEnd();
                    _desktopAccumulator.BeginAccumulation(transform);
                    var screenPoint = this.TransformToVisual(this.ScreenElement)
                    .TransformPoint(new Point(this.ActualWidth / 2, this.ActualHeight / 2));
                    var report = _desktopAccumulator.EndAccumulation(ScreenOrigin, this.ScreenElement.RenderSize,
                                                                       screenPoint, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
                    Navigate(report);
                }
            }
        }

        private void OnIsTextInputingChanged()
        {
            if (!IsControlAvailable) { return; }
            var panelBounds = this.PanelBounds;
            // With empty bounds nothing changes; SizeChanged or OnSourceChanged applies pending
            // text-input zoom once bounds exist.
            if (panelBounds.IsEmpty) { return; }

            if (IsTextInputing)
            {
                BeginTextInputing(panelBounds);
            }

            else
            {
                EndTextInputing(panelBounds);
            }
        }

        private void EndTextInputing(Rect panelBounds)
        {
            if (!_isTextInputing) { return; }
            _isTextInputing = false;
            // 編集終了時に最小スケールより小さかったら元に戻す
            var viewSource = Source as IDXViewSource;
            // Without an active source the view just returns to identity.
            if (viewSource == null || !viewSource.IsActive)
            {
                ResetZoom();
                return;
            }

            var minScale = ScaleTranslationAccumulator.GetMinScale(this.ScreenElement.RenderSize, panelBounds, ContentPadding,
                ScaleTranslationDesc.Default);
            var transform = _lastTransform;
            if (transform.ScaleX < minScale || transform.ScaleY < minScale)
            {
                // 最小スケールより小さかった場合は、強制的に重心を原点に最小スケールまでズームさせる。
                SeekToEnd();
                // The accumulation starts from identity here, not from the current transform, so
                // the view is clipped from scale 1 with no translation.
                _desktopAccumulator.BeginAccumulation(new ScaleTranslation(1, 1, new Point(0, 0)));
                var screenPoint = this.TransformToVisual(this.ScreenElement)
                    .TransformPoint(new Point(this.ActualWidth / 2, this.ActualHeight / 2));
                var report = _desktopAccumulator.EndAccumulation(ScreenOrigin, this.ScreenElement.RenderSize, screenPoint, panelBounds, ContentPadding,
                    ScaleTranslationDesc.Default);
                Navigate(report);
            }
        }

        private void BeginTextInputing(Rect panelBounds)
        {
            // Runs once per text-input session; _isTextInputing is set after the zoom so a retry
            // can happen if this path was never reached.
            if (_isTextInputing) { return; }
            Minimize(panelBounds);
            _isTextInputing = true;
        }

        /// <summary>
        /// Starts the accumulation at the padding's minimum scale with zero translation and
        /// animates to the clipped result.
        /// </summary>
        private void Minimize(Rect panelBounds)
        {
            SeekToEnd();
            //強制的に原点に最小スケールまでズームさせる
            var minScale = ScaleTranslationAccumulator.GetMinScale(ScreenElement.RenderSize, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
            _desktopAccumulator.BeginAccumulation(new ScaleTranslation(minScale, minScale, new Point(0, 0)));
            var screenPoint = this.TransformToVisual(ScreenElement).TransformPoint(new Point(this.ActualWidth / 2, this.ActualHeight / 2));
            var report = _desktopAccumulator.EndAccumulation(ScreenOrigin, this.ScreenElement.RenderSize, screenPoint, panelBounds, ContentPadding,
                ScaleTranslationDesc.Default);
            Navigate(report);
        }

        private void EndManipulation()
        {
            // Only an ongoing manipulation is ended; strokes are left alone.
            if (_pointerGestureRecognizer.CurrentGesture != Gesture.Manipulation)
            {
                return;
            }

            SeekToEnd();
            _pointerGestureRecognizer.Clear();
        }

        private IEnumerable<SimplePointerPoint> FilterPoints(PointerDeviceType deviceType, IList<PointerPoint> intermediatePoints)
        {
            // Pen input is filtered in pen mode; every other device type uses the non-pen path.
            bool isPenMode = deviceType == PointerDeviceType.Pen;
            return _strokeSmoother.Filter(intermediatePoints, isPenMode);
        }

        private float _strokeThresholdPixels;

        /// <summary>
        /// Returns how many ScreenElement units one root-pixel step covers vertically, used as the
        /// stroke point threshold. Example: with ScreenElement drawn at twice the root scale the
        /// result is 0.5; with no inverse transform it stays 1.
        /// </summary>
        private float GetStrokeThreshold()
        {
            double w = 1;
            var t = ScreenElement.TransformToVisual(null); // Uses global root element.
            if (t?.Inverse != null)
            {
                var p = t.Inverse.TransformPoint(new Point(0, 0));
                w = Math.Abs(t.Inverse.TransformPoint(new Point(0, w)).Y - p.Y);
            }
            return (float)w;
        }

        /// <summary>
        /// Layer, target and dirty flag of the stroke in progress, taken when it begins, so
        /// changing DrawTarget mid-stroke neither redirects points nor marks the other layer dirty.
        /// </summary>
        private DXInkLayer _drawingLayer;
        private DXDrawTarget _drawingTarget;
        private DirtyState _drawingDirtyState;

        /// <summary>
        /// Returns false, without touching the stroke fields, when there is no active ink layer,
        /// when the tool is None, or for a tool not listed; otherwise begins the stroke on the
        /// layer and records the stroke state.
        /// </summary>
        private bool TryBeginStroke(PointerRoutedEventArgs e)
        {
            var target = this.ActiveDrawnLayer;
            if (target == null) { return false; }
            if (ActiveDrawingTool == DrawingTool.None) { return false; }

            _strokeThresholdPixels = GetStrokeThreshold();
            // A pen's eraser end or barrel button begins an eraser stroke whatever drawing tool is
            // selected.
            if (e.Pointer.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Pen)
            {
                var pointerPoint = e.GetCurrentPoint(null); // Uses global root element.
                if (pointerPoint.Properties.IsEraser || pointerPoint.Properties.IsBarrelButtonPressed)
                {
                    target.BeginEraserStroke((float)EraserWidth);
                    _drawingLayer = target;
                    _drawingTarget = this.DrawTarget;
                    _drawingDirtyState = this.ActiveDrawnDirtyState;
                    return true;
                }
            }

            switch (ActiveDrawingTool)
            {
                case DrawingTool.Eraser:
                    {
                        target.BeginEraserStroke((float)EraserWidth);
                        _drawingLayer = target;
                        _drawingTarget = this.DrawTarget;
                        _drawingDirtyState = this.ActiveDrawnDirtyState;
                        break;
                    }
                case DrawingTool.Pencil:
                    {
                        target.BeginPencilStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                        _drawingLayer = target;
                        _drawingTarget = this.DrawTarget;
                        _drawingDirtyState = this.ActiveDrawnDirtyState;
                        break;
                    }
                case DrawingTool.Highlighter:
                    {
                        target.BeginHighliterStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                        _drawingLayer = target;
                        _drawingTarget = this.DrawTarget;
                        _drawingDirtyState = this.ActiveDrawnDirtyState;
                        break;
                    }
                case DrawingTool.Pen:
                    {
                        target.BeginPenStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                        _drawingLayer = target;
                        _drawingTarget = this.DrawTarget;
                        _drawingDirtyState = this.ActiveDrawnDirtyState;
                        break;
                    }
                case DrawingTool.Brush:
                    {
                        target.BeginBrushStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                        _drawingLayer = target;
                        _drawingTarget = this.DrawTarget;
                        _drawingDirtyState = this.ActiveDrawnDirtyState;
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }
            return true;
        }

        /// <summary>
        /// A pointer's stroke is pending when it is the only pointer of a gesture not yet
        /// classified, or part of a stroke gesture not yet detected; its points are still buffered
        /// in the recognizer.
        /// </summary>
        private bool IsStrokePending(uint pointerId)
        {
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.None &&
                _pointerGestureRecognizer.PointerCount == 1 &&
                _pointerGestureRecognizer.Pointers.Any(entry => entry.PointerId == pointerId))
            {
                return true;
            }
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.Stroke &&
                !_pointerGestureRecognizer.IsDetected &&
                _pointerGestureRecognizer.Pointers.Any(entry => entry.PointerId == pointerId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A stroke is begun once the recognizer has detected it and the pointer belongs to it;
        /// points then go straight to the ink layer.
        /// </summary>
        private bool IsStrokeBegun(uint pointerId)
        {
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.Stroke &&
                _pointerGestureRecognizer.IsDetected &&
                _pointerGestureRecognizer.Pointers.Any(entry => entry.PointerId == pointerId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A pending stroke released before any detected move is still drawn: it is begun, given
        /// the buffered points and the smoother's remainder, and ended at once, so a quick tap
        /// leaves a mark. A begun stroke just gets its remaining points and ends.
        /// </summary>
        private void HandlePointerUp(PointerRoutedEventArgs e)
        {
            if (IsStrokePending(e.Pointer.PointerId))
            {
                Pointer pointer = _pointerGestureRecognizer.Pointers.FirstOrDefault(entry => entry.PointerId == e.Pointer.PointerId);
                if (pointer != null)
                {
                    if (TryBeginStroke(e))
                    {
                        List<PointerPoint> pendingPoints = _pointerGestureRecognizer.PopPendingPoints(e.Pointer.PointerId);
                        _strokeSmoother.Reset();
                        _drawingLayer.AddStrokePoints(FilterPoints(pointer.PointerDeviceType, pendingPoints), _strokeThresholdPixels);
                        _drawingLayer.AddStrokePoints(_strokeSmoother.Converge(), _strokeThresholdPixels);
                        _drawingLayer.EndStroke();
                        _drawingDirtyState.SetDirty();
                        NotifyDrawnChanged();
                    }
                    ReleasePointerCapture(pointer);
                }
            }
            else if (IsStrokeBegun(e.Pointer.PointerId))
            {
                Pointer pointer = _pointerGestureRecognizer.Pointers.FirstOrDefault(entry => entry.PointerId == e.Pointer.PointerId);
                if (pointer != null)
                {
                    if (_drawingLayer != null)
                    {
                        _drawingLayer.AddStrokePoints(_strokeSmoother.Converge(), _strokeThresholdPixels);
                        _drawingLayer.EndStroke();
                        if (_drawingDirtyState != null)
                        {
                            _drawingDirtyState.SetDirty();
                            NotifyDrawnChanged();
                        }
                    }
                    ReleasePointerCapture(pointer);
                }
            }
            // The stroke fields are cleared and the recognizer releases the pointer in every case,
            // even when no stroke was involved.
            _drawingLayer = null;
            _drawingDirtyState = null;
            _pointerGestureRecognizer.HandlePointerReleased(e.Pointer.PointerId);
        }

        /// <summary>
        /// Window-level variant that only finishes begun strokes; if the element handler has
        /// already ended the stroke, _drawingLayer is null and only the recognizer release runs.
        /// </summary>
        private void HandlePointerUp(uint pointerId)
        {
            if (IsStrokeBegun(pointerId))
            {
                Pointer pointer = _pointerGestureRecognizer.Pointers.FirstOrDefault(entry => entry.PointerId == pointerId);
                if (pointer != null)
                {
                    if (_drawingLayer != null)
                    {
                        _drawingLayer.AddStrokePoints(_strokeSmoother.Converge(), _strokeThresholdPixels);
                        _drawingLayer.EndStroke();
                        _drawingDirtyState.SetDirty();
                        NotifyDrawnChanged();
                    }
                    ReleasePointerCapture(pointer);
                }
            }
            _drawingLayer = null;
            _drawingDirtyState = null;
            _pointerGestureRecognizer.HandlePointerReleased(pointerId);
        }

        private void CoreWindow_PointerPressed(Windows.UI.Core.CoreWindow sender, Windows.UI.Core.PointerEventArgs args)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (!IsLoaded)
            {
                return;
            }
            // Any press in the window during inertia ends the running manipulation.
            if (_pointerGestureRecognizer.IsInertia)
            {
                EndManipulation();
            }
        }

        protected override void OnPointerPressed(PointerRoutedEventArgs e)
        {
            base.OnPointerPressed(e);
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (e.Handled) { return; }
            if (IsReadOnly) { return; }
            // Manipulationが衝突を起こす場合は、後から始まったManipulationを無視する。
            // [Specification] 前回の操作時にInertia（慣性）の間は操作を無視する（１操作毎にタッチを上げた場合を想定している）。
            SeekToEnd();
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.Manipulation)
            {
                if (_pointerGestureRecognizer.IsInertia)
                {
                    _pointerGestureRecognizer.Clear();
                    // 下の処理で進む
                }
                else
                {
                    // A further pointer pressed during a live manipulation joins it.
                    _pointerGestureRecognizer.HandlePointerPressedAsManipulation(ScreenElement, e);
                    e.Handled = true;
                    return;
                }
            }
            else if (_pointerGestureRecognizer.CurrentGesture == Gesture.Stroke)
            {
                // Presses during a stroke are swallowed so a second contact cannot start anything.
                e.Handled = true;
                return;
            }
            // Manipulationの開始かStrokeの始点となりうるかを判別する。Stroke以外の原因では
            // タッチイベントが送られて来ないこともあるので、この始点の判定状態はPointerMoveもしくは
            // StrokeによりReleaseまで維持しなければならない。
            if (!IsLoaded ||
                ActiveDrawnLayer == null ||
                ActiveDrawingTool == DrawingTool.None ||
                !IsDrawEnabled ||
                IsTrajectoryPointerEnabled)
            {
                _pointerGestureRecognizer.HandlePointerPressedAsManipulation(ScreenElement, e);
            }
            else
            {
                _pointerGestureRecognizer.HandlePointerPressed(ScreenElement, e);
            }
            e.Handled = true;
        }

        protected override void OnPointerMoved(PointerRoutedEventArgs e)
        {
            base.OnPointerMoved(e);
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (e.Handled) { return; }
            // The recognizer sees every move first, which may classify the gesture as a stroke.
            _pointerGestureRecognizer.HandlePointerMoved(e);
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.Stroke &&
                _pointerGestureRecognizer.Pointers.Any(entry => entry.PointerId == e.Pointer.PointerId))
            {
                if (!_pointerGestureRecognizer.IsDetected)
                {
                    // On the first move after classification the stroke is begun, marked detected,
                    // the pointer captured, and the points buffered since the press are flushed.
                    if (TryBeginStroke(e))
                    {
                        _pointerGestureRecognizer.Trigger();
                        _strokeSmoother.Reset();
                        CapturePointer(e.Pointer);
                        var pendingPoints = _pointerGestureRecognizer.PopPendingPoints(e.Pointer.PointerId);
                        // AddStrokePoints returns how many points were taken; the source is only
                        // told about a change when that count is above zero.
                        if (_drawingLayer.AddStrokePoints(FilterPoints(e.Pointer.PointerDeviceType, pendingPoints), _strokeThresholdPixels) > 0u)
                        {
                            NotifyDrawnChanged();
                        }
                    }
                }
                else
                {
                    // Later moves send the intermediate points collected since the last event, in
                    // ScreenElement coordinates.
                    if (_drawingLayer?.AddStrokePoints(
                        FilterPoints(e.Pointer.PointerDeviceType, e.GetIntermediatePoints(ScreenElement)), _strokeThresholdPixels) != 0u)
                    {
                        NotifyDrawnChanged();
                    }
                }
                e.Handled = true;
                return;
            }
        }

        protected override void OnPointerReleased(PointerRoutedEventArgs e)
        {
            base.OnPointerReleased(e);
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            // Release, cancel and capture loss all end the pointer in the same way.
            HandlePointerUp(e);
        }

        protected override void OnPointerCanceled(PointerRoutedEventArgs e)
        {
            base.OnPointerCanceled(e);
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            HandlePointerUp(e);
        }

        private void CoreWindow_PointerReleased(Windows.UI.Core.CoreWindow sender, Windows.UI.Core.PointerEventArgs e)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            try
            {
                // Exceptions from window-level events are logged rather than thrown back into the
                // window's dispatch.
                HandlePointerUp(e.CurrentPoint.PointerId);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        private void CoreWindow_PointerCaptureLost(Windows.UI.Core.CoreWindow sender, Windows.UI.Core.PointerEventArgs e)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            try
            {
                HandlePointerUp(e.CurrentPoint.PointerId);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        protected override void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            base.OnPointerCaptureLost(e);
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            HandlePointerUp(e);
        }

        protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
        {
            base.OnPointerWheelChanged(e);
            if (e.Handled) { return; }
            if (IsReadOnly) { return; }
            var panelBounds = this.PanelBounds;
            if (panelBounds.IsEmpty) { return; }
            // A wheel turn cancels a stroke that has not been drawn yet and ends a running
            // manipulation before zooming.
            switch (_pointerGestureRecognizer.CurrentGesture)
            {
                case Gesture.Stroke:
                    {
                        _pointerGestureRecognizer.Clear();
                        break;
                    }
                case Gesture.Manipulation:
                    {
                        EndManipulation();
                        break;
                    }
            }
            _desktopAccumulator.BeginAccumulation(_lastTransform);
            var screenPoint = e.GetCurrentPoint(ScreenElement);
            // One wheel notch is 120 delta units, and each notch adds 30 percent; turning
            // backwards uses the reciprocal. Example: delta 240 gives 1.6, delta -120 gives 1 /
            // 1.3, about 0.77, and delta 60 gives 0 notches and a factor of 1.
            int wheelScrollCount = screenPoint.Properties.MouseWheelDelta / 120;
            var magnification = 1d + 0.3d * Math.Abs(wheelScrollCount);
            if (wheelScrollCount < 0)
            {
                magnification = (1d / magnification);
            }
            // The zoom pivots on the pointer's position in ScreenElement, and the clipped result
            // is reached with an animated Navigate.
            _desktopAccumulator.Accumulate(ScreenOrigin, this.ScreenElement.RenderSize, screenPoint.Position, magnification, new Point(0, 0),
                ScaleTranslationDesc.Default);
            var report = _desktopAccumulator.EndAccumulation(ScreenOrigin, this.ScreenElement.RenderSize, screenPoint.Position, panelBounds, ContentPadding,
                ScaleTranslationDesc.Default);
            Navigate(report);
            e.Handled = true;
        }

        protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs e)
        {
            this.IsManipulationHandled = false;
            base.OnManipulationStarting(e);
        }

        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingRoutedEventArgs e)
        {
            this.IsManipulationHandled = false;
            base.OnManipulationInertiaStarting(e);
        }

        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            this.IsManipulationHandled = false;
            base.OnManipulationDelta(e);
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (e.Handled) { return; }
            if (IsReadOnly) { return; }
            // NOTE: 視点を動かす条件が２種類に分かれているので分かり難いかもしれない。
            // （１）コンテンツ外で IsTrajectoryPointerEnabled = true か、
            // （２）通常設定（マウスでドラッグしない時）
            // （１）
            var panelBounds = this.PanelBounds;
            if (panelBounds.IsEmpty) { return; }
            if (e.Container == null) { return; }
            // Deltas that arrive before the recognizer has classified the gesture are swallowed.
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.None)
            {
                e.Handled = true;
                return;
            }
            // During a stroke the transform is left alone and the delta is only marked as handled.
            if (_pointerGestureRecognizer.CurrentGesture != Gesture.Manipulation)
            {
                this.IsManipulationHandled = true;
                return;
            }
            // Gestures that have ever had more than two pointers do not move the view.
            if (_pointerGestureRecognizer.MaxPointerCount > 2)
            {
                return;
            }
            // Trajectory branch: zero or one pointer, except a single mouse pointer without the
            // left button pressed. Before detection, non-inertial deltas do not move the view and
            // inertial ones only feed the accumulator.
            if (IsTrajectoryPointerEnabled && _pointerGestureRecognizer.PointerCount < 2 &&
                (_pointerGestureRecognizer.PointerCount != 1 || _pointerGestureRecognizer.FirstPointerDeviceType != Windows.Devices.Input.PointerDeviceType.Mouse ||
                _pointerGestureRecognizer.IsFirstPointerLeftButtonPressed))
            {
                if (!_pointerGestureRecognizer.IsDetected)
                {
                    this.IsManipulationHandled = true;
                    if (e.IsInertial)
                    {
                        // On an axis already past its limit the fling is replaced by a pull back
                        // of a tenth of the overshoot. Example: 50 past the edge adds -5 on that
                        // axis.
                        var addingTranslation =
                            new Point(
                                _reachLimitH ? _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1 : e.Delta.Translation.X,
                                _reachLimitV ? _desktopAccumulator.GetOverY(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1 : e.Delta.Translation.Y);
                        var dst = e.Container.TransformToVisual(this.ScreenElement).TransformPoint(e.Position);
                        _desktopAccumulator.Accumulate(ScreenOrigin, this.ScreenElement.RenderSize, dst, e.Delta.Scale, addingTranslation, ScaleTranslationDesc.Default);

                        // Check overflow
                        _reachLimitH = _desktopAccumulator.IsReachedHorizontalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                        _reachLimitV = _desktopAccumulator.IsReachedVerticalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                        // Once both axes are past their limits the inertia is completed.
                        if (_reachLimitH && _reachLimitV)
                        {
                            e.Complete();
                        }
                    }
                    return;
                }
            }
            ManipulationDelta deltaCase;
            // On the first delta of a manipulation the rail flags are cleared, the gesture is
            // marked detected, and accumulation starts from the current view; the cumulative delta
            // is used so motion before detection is not lost.
            if (!_pointerGestureRecognizer.IsDetected)
            {
                _lastExpansion = 0;
                _isHorizontalRailMode = _isReachedLeftLimit = _isReachedRightLimit = _reachLimitH = _reachLimitV = false;
                _pointerGestureRecognizer.Trigger();
                SeekToEnd();
                _desktopAccumulator.BeginAccumulation(_lastTransform);
                deltaCase = e.Cumulative;
            }
            else
            {
                deltaCase = e.Delta;
            }

            // （２）
            if (LimitManipulation)
            {
                if (e.IsInertial)
                {
                    // In rail mode a fling heading further past the reached edge is dropped:
                    // moving right at the left limit or left at the right limit, with a linear
                    // velocity beyond 1 in that direction.
                    if (_isHorizontalRailMode)
                    {
                        if (_isReachedLeftLimit)
                        {
                            var vel = e.Velocities;
                            if (vel.Linear.X > 1)
                            {
                                return;
                            }
                        }
                        if (_isReachedRightLimit)
                        {
                            var vel = e.Velocities;
                            if (vel.Linear.X < -1)
                            {
                                return;
                            }
                        }
                    }
                    var addingTranslation =
                        new Point(
                            _reachLimitH ? _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1 : e.Delta.Translation.X,
                            _reachLimitV ? _desktopAccumulator.GetOverY(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1 : e.Delta.Translation.Y);
                    var dst = e.Container.TransformToVisual(this.ScreenElement).TransformPoint(e.Position);
                    _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, dst, e.Delta.Scale, addingTranslation, ScaleTranslationDesc.Default);

                    // Check overflow
                    _reachLimitH = _desktopAccumulator.IsReachedHorizontalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                    _reachLimitV = _desktopAccumulator.IsReachedVerticalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                    if (_reachLimitH && _reachLimitV)
                    {
                        e.Complete();
                        e.Handled = true;
                        return;
                    }

                    // The interim transform from Report is applied without animation, as is every
                    // move during the gesture.
                    var report = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, true);
                    Transform(report);
                    e.Handled = true;
                }
                else
                {
                    _lastExpansion = e.Velocities.Expansion;
                    var translation = deltaCase.Translation;
                    {
                        var dst = e.Container.TransformToVisual(this.ScreenElement).TransformPoint(e.Position);
                        _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, dst, deltaCase.Scale, translation,
                            ScaleTranslationDesc.Default);

                        var overX = _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                        // The tiny tolerance keeps rounding noise from counting as reaching a
                        // horizontal limit.
                        _isReachedLeftLimit = overX > 0.0000000001;
                        _isReachedRightLimit = overX < -0.0000000001;
                        if (_isReachedLeftLimit || _isReachedRightLimit)
                        {
                            _isHorizontalRailMode = true;
                            var report = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, true);
                            Transform(report);
                        }
                        else
                        {
                            var report = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, true);
                            Transform(report);
                            // The flag is set only while away from both horizontal limits.
                            this.IsManipulationHandled = true;
                        }
                    }
                }
                return;
            }

            // Unlimited mode handles inertia the same way as the limited one, but reports with the
            // last Report argument false and does not stop at rail edges.
            if (e.IsInertial)
            {
                var addingTranslation =
                    new Point(
                        _reachLimitH ? _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1 : e.Delta.Translation.X,
                        _reachLimitV ? _desktopAccumulator.GetOverY(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1 : e.Delta.Translation.Y);
                var dst = e.Container.TransformToVisual(this.ScreenElement).TransformPoint(e.Position);
                _desktopAccumulator.Accumulate(ScreenOrigin, this.ScreenElement.RenderSize, dst, e.Delta.Scale, addingTranslation, ScaleTranslationDesc.Default);

                // Check overflow
                _reachLimitH = _desktopAccumulator.IsReachedHorizontalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                _reachLimitV = _desktopAccumulator.IsReachedVerticalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                if (_reachLimitH && _reachLimitV)
                {
                    e.Complete();
                    return;
                }

                var report = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, false);
                Transform(report);
                e.Handled = true;
            }
            else
            {
                _lastExpansion = e.Velocities.Expansion;
                {
                    var dst = e.Container.TransformToVisual(this.ScreenElement).TransformPoint(e.Position);
                    _desktopAccumulator.Accumulate(ScreenOrigin, this.ScreenElement.RenderSize, dst, deltaCase.Scale, deltaCase.Translation, ScaleTranslationDesc.Default);
                    {
                        var report = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, false);
                        Transform(report);
                        e.Handled = true;
                    }
                }
            }

        }

        /// <summary>
        /// Ends the accumulation at the release position; unless the gesture is handed to
        /// PinchOutCommand, the view animates to the final clipped transform.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            this.IsManipulationHandled = false;
            base.OnManipulationCompleted(e);
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (e.Handled) { return; }
            if (e.Container == null) { return; }

            var panelBounds = this.PanelBounds;
            if (panelBounds.IsEmpty) { return; }
            if (_pointerGestureRecognizer.CurrentGesture != Gesture.Manipulation)
            {
                return;
            }
            if (_desktopAccumulator.IsActive)
            {
                var dst = e.Container.TransformToVisual(this.ScreenElement).TransformPoint(e.Position);
                var final = _desktopAccumulator.EndAccumulation(ScreenOrigin, this.ScreenElement.RenderSize, dst, panelBounds, ContentPadding,
                    ScaleTranslationDesc.Default);

                // ピンチアウトで外部へ移行
                if (!IsDrawEnabled && !IsTextInputing)
                {
                    // ズームレベルが低いかフリックによる減速中にスケールを上回ろうとした場合
                    var c0 = this._lastTransform.ScaleY <= 0.6 && _lastExpansion < 0;
                    var c1 = this._lastTransform.ScaleY < 1.0 && _lastExpansion < -0.5f;
                    if (c0 || c1)
                    {
                        var viewSource = this.Source as IDXViewSource;
                        if (viewSource != null)
                        {
                            // Finds the scale that maps the visible rect back onto the content
                            // rect, and the fixed point of that mapping as a fraction of the
                            // visible rect. Example: content 0 to 800, view at X 200 with width
                            // 400 gives scale 2, offset (0 - 200) / (1 - 2) = 200, ratio 0.5.
                            var contentBounds = Math2D.CreateUniformRect(viewSource.ContentSize, this.ScreenElement.RenderSize);
                            var viewBounds = Math2D.TransformRect(this._lastTransform.GetViewMatrix(this.ScreenOrigin, this.ScreenElement.RenderSize), contentBounds);
                            double pScaleX = contentBounds.Width / viewBounds.Width;
                            double pScaleY = contentBounds.Height / viewBounds.Height;
                            double pTransitX = (contentBounds.X - viewBounds.X) / (1 - pScaleX);
                            double pTransitY = (contentBounds.Y - viewBounds.Y) / (1 - pScaleY);
                            double pTransitRatioX = pTransitX / viewBounds.Width;
                            double pTransitRatioY = pTransitY / viewBounds.Height;
                            if (this.TryRunPinchOutCommand(pScaleX, pScaleY, new Point(pTransitRatioX, pTransitRatioY)))
                            {
                                return;
                            }
                        }
                    }
                }


                Navigate(final);
            }
        }

        /// <summary>
        /// True only when the command exists, accepts the arguments, runs, and leaves them not
        /// cancelled; otherwise the caller animates to the final transform.
        /// </summary>
        private bool TryRunPinchOutCommand(double scaleX, double scaleY, Point pivot)
        {
            if (this.PinchOutCommand == null) { return false; }
            var args = new DXPinchOutCommandArgs(scaleX, scaleY, pivot);
            if (!this.PinchOutCommand.CanExecute(args)) { return false; }
            this.PinchOutCommand.Execute(args);
            return !args.IsCanceled;
        }

        /// <summary>
        /// Tap handling only runs while drawing is disabled. A hit on a back or fore text layer
        /// runs TextTapCommand; a tap inside the content runs ContentTapCommand, or is marked
        /// handled and falls through when it cannot run; then TapCommand is tried.
        /// </summary>
        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            if (e.Handled) { return; }
            if (!IsDrawEnabled)
            {
                var point = e.GetPosition(ScreenElement);

                if (IsTextTapCommandEnabled && this.TextTapCommand != null)
                {
                    // Text layers are hit-tested in ScreenElement coordinates, back layer first.
                    if ((this._viewLayerProvider?.BackTextLayer != null && this._viewLayerProvider.BackTextLayer.HitTest(point)) ||
                       (this._viewLayerProvider?.ForeTextLayer != null && this._viewLayerProvider.ForeTextLayer.HitTest(point)))
                    {
                        if (this.TextTapCommand.CanExecute(null))
                        {
                            this.TextTapCommand.Execute(null);
                            e.Handled = true;
                            return;
                        }
                    }
                }
                var panelBounds = this.PanelBounds;
                if (!panelBounds.IsEmpty && panelBounds.Contains(point))
                {
                    if (this.ContentTapCommand != null && this.ContentTapCommand.CanExecute(null))
                    {
                        this.ContentTapCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }

                if (this.TapCommand != null && this.TapCommand.CanExecute(null))
                {
                    this.TapCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }
        }

        protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e)
        {
            base.OnDoubleTapped(e);
            if (e.Handled) { return; }
            // With drawing enabled, double taps are marked handled so they do not bubble past the
            // drawing surface.
            if (!IsDrawEnabled)
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Layer state changes can change undo, redo or erase availability, so the commands are
        /// re-queried.
        /// </summary>
        private void AnnotationDrawnLayerStateChanged(object sender, object args)
        {
            UpdateCanExecuteState();
        }

        private void ContentDrawnLayerStateChanged(object sender, object args)
        {
            UpdateCanExecuteState();
        }

        public bool CanUndoStrokes
        {
            get
            {
                if (!IsDrawEnabled)
                {
                    return false;
                }
                var target = this.ActiveDrawnLayer;
                if (target == null)
                {
                    return false;
                }
                return target.CanUndo;
            }
        }

        /// <summary>
        /// Undo acts on the layer chosen by the current DrawTarget and marks that layer's dirty
        /// flag.
        /// </summary>
        public void UndoStrokes()
        {
            if (!IsDrawEnabled)
            {
                return;
            }
            var target = this.ActiveDrawnLayer;
            if (target == null)
            {
                return;
            }
            target.Undo();
            this.ActiveDrawnDirtyState.SetDirty();
            NotifyDrawnChanged();
        }

        public bool CanRedoStrokes
        {
            get
            {
                if (!IsDrawEnabled)
                {
                    return false;
                }
                var target = this.ActiveDrawnLayer;
                if (target == null)
                {
                    return false;
                }
                return target.CanRedo;
            }
        }

        public void RedoStrokes()
        {
            if (!IsDrawEnabled)
            {
                return;
            }
            var target = this.ActiveDrawnLayer;
            if (target == null)
            {
                return;
            }
            target.Redo();
            this.ActiveDrawnDirtyState.SetDirty();
            NotifyDrawnChanged();
        }

        public bool CanEraseStrokes
        {
            get
            {
                if (!IsDrawEnabled)
                {
                    return false;
                }
                var target = this.ActiveDrawnLayer;
                if (target == null)
                {
                    return false;
                }
                return target.CanErase;
            }
        }

        /// <summary>
        /// The target layer is taken before the confirmation is awaited, so the layer active when
        /// the command started is the one erased.
        /// </summary>
        public async Task EraseStrokesAsync()
        {
            if (!IsDrawEnabled)
            {
                return;
            }
            var target = this.ActiveDrawnLayer;
            if (target == null)
            {
                return;
            }
            var viewSource = this.Source as IDXViewSource;
            if (viewSource == null)
            {
                return;
            }
            var confirmed = await viewSource.ConfirmEraseAllStrokesAsync();
            if (!confirmed)
            {
                return;
            }
            target.Erase();
            this.ActiveDrawnDirtyState.SetDirty();
            NotifyDrawnChanged();
        }

        /// <summary>
        /// Clears every binding BindPlayer set and then forces playback off as a local value.
        /// </summary>
        private void UnbindPlayer(DXPlayer player)
        {
            player.SafeClearValue(DXPlayer.HasAudioProperty);
            player.SafeClearValue(DXPlayer.IsSeekingProperty);
            player.SafeClearValue(DXPlayer.PlayEndedCommandProperty);
            player.SafeClearValue(DXPlayer.IsPlayEndedProperty);
            player.SafeClearValue(DXPlayer.IsPlayingProperty);
            player.SafeClearValue(DXPlayer.DurationSecondsProperty);
            player.SafeClearValue(DXPlayer.CurrentSecondsProperty);
            player.SafeClearValue(DXPlayer.VolumeProperty);
            player.SafeClearValue(DXPlayer.IsMutedProperty);
            player.SafeClearValue(DXPlayer.IsSystemMutedProperty);
            player.SafeClearValue(DXPlayer.LimitPlayRangeProperty);
            player.IsPlaying = false;
        }

        /// <summary>
        /// The player writes back the two-way properties, such as duration, position, volume and
        /// audio presence; PlayEndedCommand, IsPlaying, IsSeeking and LimitPlayRange flow only from
        /// this control to the player.
        /// </summary>
        private void BindPlayer(DXPlayer player)
        {
            BindingOperations.SetBinding(player, DXPlayer.PlayEndedCommandProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("PlayEndedCommand"),
            });
            BindingOperations.SetBinding(player, DXPlayer.IsPlayEndedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsPlayEnded"),
                Mode = BindingMode.TwoWay,
            });
            BindingOperations.SetBinding(player, DXPlayer.IsPlayingProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsPlaying"),
            });
            BindingOperations.SetBinding(player, DXPlayer.DurationSecondsProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("DurationSeconds"),
                Mode = BindingMode.TwoWay,
            });
            BindingOperations.SetBinding(player, DXPlayer.CurrentSecondsProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurrentSeconds"),
                Mode = BindingMode.TwoWay,
            });
            BindingOperations.SetBinding(player, DXPlayer.VolumeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("Volume"),
                Mode = BindingMode.TwoWay,
            });
            BindingOperations.SetBinding(player, DXPlayer.IsMutedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsMuted"),
                Mode = BindingMode.TwoWay,
            });
            BindingOperations.SetBinding(player, DXPlayer.IsSystemMutedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsSystemMuted"),
                Mode = BindingMode.TwoWay,
            });
            BindingOperations.SetBinding(player, DXPlayer.IsSeekingProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsSeeking"),
            });
            BindingOperations.SetBinding(player, DXPlayer.HasAudioProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("HasAudio"),
                Mode = BindingMode.TwoWay,
            });
            BindingOperations.SetBinding(player, DXPlayer.LimitPlayRangeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("LimitPlayRange"),
            });
        }

        private void UnbindTextLayer(DXTextLayer textLayer)
        {
            textLayer.SafeClearValue(DXTextLayer.IsVisibleProperty);
            textLayer.SafeClearValue(DXTextLayer.ShowOnlyTextPlaceholderProperty);
        }

        /// <summary>
        /// Both text-layer settings flow one way from this control's properties.
        /// </summary>
        private void BindTextLayer(DXTextLayer textLayer)
        {
            BindingOperations.SetBinding(textLayer, DXTextLayer.ShowOnlyTextPlaceholderProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsTextPlaceholderMode"),
            });
            BindingOperations.SetBinding(textLayer, DXTextLayer.IsVisibleProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("IsVisibleTextLayer"),
            });
        }

        /// <summary>
        /// Teardown order: placeholders go into all six slots and the panel collapses, then the
        /// provider's handlers, ink bindings, player and text bindings are released and the
        /// provider is disposed, and finally the view returns to identity or to the minimized
        /// text-input zoom.
        /// </summary>
        private void UnloadSource()
        {
            if (RenderPanel != null)
            {
                RenderPanel.SwapLayer(
                    _annotationDrawnLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(
                    _contentDrawnLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(
                    _backgroundLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(
                    _iconLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(
                    _backTextLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(
                    _foreTextLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.Visibility = Visibility.Collapsed;
            }
            if (_viewLayerProvider != null)
            {
                _viewLayerProvider.AnnotationDrawnLayerStateChanged -= AnnotationDrawnLayerStateChanged;
                _viewLayerProvider.ContentDrawnLayerStateChanged -= ContentDrawnLayerStateChanged;
                _viewLayerProvider.AnnotationDrawnLayer?.SafeClearValue(DXInkLayer.IsDrawSuspendingProperty);
                _viewLayerProvider.ContentDrawnLayer?.SafeClearValue(DXInkLayer.IsDrawSuspendingProperty);
                if (_viewLayerProvider.BackgroundLayer != null)
                {
                    UnbindPlayer(_viewLayerProvider.BackgroundLayer);
                }
                if (_viewLayerProvider.BackTextLayer != null)
                {
                    UnbindTextLayer(_viewLayerProvider.BackTextLayer);
                }
                if (_viewLayerProvider.ForeTextLayer != null)
                {
                    UnbindTextLayer(_viewLayerProvider.ForeTextLayer);
                }
                _viewLayerProvider.Dispose();
                _viewLayerProvider = null;
            }
            if (this.IsTextInputing)
            {
                var panelBounds = this.PanelBounds;
                // With empty bounds the minimize step is skipped and the transform stays as it is.
                if (panelBounds.IsEmpty) { return; }
                Minimize(panelBounds);
            }
            else
            {
                ResetZoom();
            }
        }

        /// <summary>
        /// Fills every panel slot with the provider's layer or an inactive placeholder, binding
        /// each ink layer's IsDrawSuspending to the inverse of its visibility property. Example:
        /// IsVisibleAnnotationDrawnLayer false makes the annotation layer's IsDrawSuspending true.
        /// </summary>
        private void ActivateLayers()
        {
            if (_viewLayerProvider == null)
            {
                return;
            }
            if (_viewLayerProvider.AnnotationDrawnLayer != null)
            {
                BindingOperations.SetBinding(_viewLayerProvider.AnnotationDrawnLayer, DXInkLayer.IsDrawSuspendingProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath("IsVisibleAnnotationDrawnLayer"),
                    Converter = new BooleanInverter(),
                });
                _viewLayerProvider.AnnotationDrawnLayer.StateChanged += AnnotationDrawnLayerStateChanged;
                RenderPanel.SwapLayer(
                    _annotationDrawnLayerToken, _viewLayerProvider.AnnotationDrawnLayer);
            }
            else
            {
                RenderPanel.SwapLayer(
                    _annotationDrawnLayerToken, new DXPlaceholderLayer(false));
            }
            if (_viewLayerProvider.BackTextLayer != null)
            {
                BindTextLayer(_viewLayerProvider.BackTextLayer);
                RenderPanel.SwapLayer(
                    _backTextLayerToken, _viewLayerProvider.BackTextLayer);
            }

            else
            {
                RenderPanel.SwapLayer(_backTextLayerToken, new DXPlaceholderLayer(false));
            }
            if (_viewLayerProvider.ForeTextLayer != null)
            {
                BindTextLayer(_viewLayerProvider.ForeTextLayer);
                RenderPanel.SwapLayer(
                    _foreTextLayerToken, _viewLayerProvider.ForeTextLayer);
            }
            else
            {
                RenderPanel.SwapLayer(
                    _foreTextLayerToken, new DXPlaceholderLayer(false));
            }
            if (_viewLayerProvider.ContentDrawnLayer != null)
            {
                BindingOperations.SetBinding(_viewLayerProvider.ContentDrawnLayer, DXInkLayer.IsDrawSuspendingProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath("IsVisibleContentDrawnLayer"),
                    Converter = new BooleanInverter(),
                });
                _viewLayerProvider.ContentDrawnLayer.StateChanged += ContentDrawnLayerStateChanged;
                RenderPanel.SwapLayer(
                    _contentDrawnLayerToken, _viewLayerProvider.ContentDrawnLayer);
            }
            else
            {
                RenderPanel.SwapLayer(
                    _contentDrawnLayerToken, new DXPlaceholderLayer(false));
            }
            if (_viewLayerProvider.IconLayer != null)
            {
                RenderPanel.SwapLayer(
                    _iconLayerToken, _viewLayerProvider.IconLayer);
            }
            else
            {
                RenderPanel.SwapLayer(
                    _iconLayerToken, new DXPlaceholderLayer(false));
            }
            if (_viewLayerProvider.BackgroundLayer != null)
            {
                BindPlayer(_viewLayerProvider.BackgroundLayer);
                RenderPanel.SwapLayer(
                    _backgroundLayerToken, _viewLayerProvider.BackgroundLayer);
            }
            else
            {
                RenderPanel.SwapLayer(
                    _backgroundLayerToken, new DXPlaceholderLayer(false));
            }
            // Real ink layers now exist, so the stroke commands are re-queried before the panel is
            // shown.
            UpdateCanExecuteState();
            RenderPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Raised whenever IsDrawEnabled, DrawTarget or an ink layer's state changes, and after
        /// layers are activated.
        /// </summary>
        private void UpdateCanExecuteState()
        {
            _undoStrokesCommand.RaiseCanExecuteChanged();
            _redoStrokesCommand.RaiseCanExecuteChanged();
            _eraseStrokesCommand.RaiseCanExecuteChanged();
        }
    }
}
