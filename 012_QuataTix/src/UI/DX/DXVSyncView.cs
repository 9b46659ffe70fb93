/*
 * Hosts a render panel and a view source: it loads the source's layers into the panel in the
 * background and turns pointer, wheel and manipulation input into either ink strokes on the active
 * drawn layer or zoom and pan transforms. Setting Source hooks the source's events and registers
 * this control as its presenter. Once the control has loaded, it starts an AsyncLoader whose load
 * prepares the layers, waits on an event that only opens while the source is Active, and then
 * swaps the layers into fixed panel slots. The committed transform lives in _lastTransform and is
 * played through visual-state animations taken from the template, so OnApplyTemplate and the
 * Loaded handler must both have run before Transform or Navigate do anything. A gesture recognizer
 * decides for each pointer whether its input becomes a stroke or a manipulation, and window-level
 * pointer handlers finish strokes still in progress.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.ApplicationModel;
using Windows.Devices.Input;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Thickness = Windows.UI.Xaml.Thickness;
using DravoNiaDX;

namespace QuataTix.UI.DX
{
    /// <summary>
    /// The template needs an element named ScreenElement and a Root element. Root's visual state
    /// groups must include ViewTransformStates, which holds the states ViewTransformEasingUpdating
    /// and ViewTransformDecided and at least one transition. Each storyboard must animate scale X,
    /// scale Y, translate X and translate Y as its first four children, in that order.
    /// OnApplyTemplate looks these up by name and position and casts them, so a template that
    /// differs fails there. Content written inside the control in markup goes to OverlayContent.
    /// </summary>
    [TemplatePart(Name = "ScreenElement", Type = typeof(FrameworkElement))]
    [ContentProperty(Name = "OverlayContent")]
    public sealed class DXVSyncView : Control, IDXPresenter, IManipulationOverride, ILoadingState
    {
        #region 公開プロパティ

        /// <summary>
        /// OnStartFadeOut clears this and OnStopFadeOut sets it again, so it reads false from a
        /// StartFadeOut event until the next StopFadeOut. UseSubviewFadeOutTransitions flips the
        /// opposite way at the same two moments.
        /// </summary>
        public bool IsVisibleSubviews
        {
            get
            {
                return (bool)GetValue(IsVisibleSubviewsProperty);
            }

            private set
            {
                SetValue(IsVisibleSubviewsProperty, value);
            }
        }

        public static readonly DependencyProperty IsVisibleSubviewsProperty =
            DependencyProperty.Register("IsVisibleSubviews", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(true));

        public bool UseSubviewFadeOutTransitions
        {
            get
            {
                return (bool)GetValue(UseSubviewFadeOutTransitionsProperty);
            }

            private set
            {
                SetValue(UseSubviewFadeOutTransitionsProperty, value);
            }
        }

        public static readonly DependencyProperty UseSubviewFadeOutTransitionsProperty =
            DependencyProperty.Register("UseSubviewFadeOutTransitions", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// When true, OnPointerPressed routes every press to manipulation instead of stroke
        /// detection. OnManipulationDelta also treats single-pointer input specially: that is any
        /// single pointer except a mouse whose left button is up, or no pointers at all. Before the
        /// recognizer has detected a gesture, such a delta is only accumulated when inertial and is
        /// never applied as a transform.
        /// </summary>
        public bool IsTrajectoryPointerEnabled
        {
            get
            {
                return (bool)GetValue(IsTrajectoryPointerEnabledProperty);
            }

            set
            {
                SetValue(IsTrajectoryPointerEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsTrajectoryPointerEnabledProperty =
            DependencyProperty.Register("IsTrajectoryPointerEnabled", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// Bound one way to the render panel's TransitionPointProperty when DrawingView_Loaded
        /// creates the panel. The default is 1.0.
        /// </summary>
        public double TransitionPoint
        {
            get
            {
                return (double)GetValue(TransitionPointProperty);
            }

            set
            {
                SetValue(TransitionPointProperty, value);
            }
        }

        public static readonly DependencyProperty TransitionPointProperty =
            DependencyProperty.Register("TransitionPoint", typeof(double), typeof(DXVSyncView),
                new PropertyMetadata(1.0));

        /// <summary>
        /// At design time nothing reacts to Source, so the designer never hooks events or starts a
        /// load.
        /// </summary>
        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            (d as DXVSyncView)?.OnSourceChanged(e);
        }

        /// <summary>
        /// Expected to hold an IDXViewSource. Every member that reads it uses an as-cast, so any
        /// other object is handled exactly like null.
        /// </summary>
        public object Source
        {
            get
            {
                return GetValue(SourceProperty);
            }

            set
            {
                SetValue(SourceProperty, value);
            }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(DXVSyncView),
                new PropertyMetadata(null, OnSourcePropertyChanged));

        /// <summary>
        /// The last fallback in OnTapped, run with a null parameter when drawing is off and neither
        /// a text hit nor a content command has already ended the tap.
        /// </summary>
        public ICommand TapCommand
        {
            get
            {
                return (ICommand)GetValue(TapCommandProperty);
            }

            set
            {
                SetValue(TapCommandProperty, value);
            }
        }

        public static readonly DependencyProperty TapCommandProperty =
            DependencyProperty.Register("TapCommand", typeof(ICommand), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// Runs when a tap lands inside PanelBounds while drawing is off. If the command is absent
        /// or refuses, the tap is still marked handled but TapCommand can run after it.
        /// </summary>
        public ICommand ContentTapCommand
        {
            get
            {
                return (ICommand)GetValue(ContentTapCommandProperty);
            }

            set
            {
                SetValue(ContentTapCommandProperty, value);
            }
        }

        public static readonly DependencyProperty ContentTapCommandProperty =
            DependencyProperty.Register("ContentTapCommand", typeof(ICommand), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// Lets TextTapCommand be switched off without unbinding it. When false, taps on text fall
        /// through to the content and general tap checks.
        /// </summary>
        public bool IsTextTapCommandEnabled
        {
            get
            {
                return (bool)GetValue(IsTextTapCommandEnabledProperty);
            }

            set
            {
                SetValue(IsTextTapCommandEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsTextTapCommandEnabledProperty =
            DependencyProperty.Register("IsTextTapCommandEnabled", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(true));

        public ICommand TextTapCommand
        {
            get
            {
                return (ICommand)GetValue(TextTapCommandProperty);
            }

            set
            {
                SetValue(TextTapCommandProperty, value);
            }
        }

        public static readonly DependencyProperty TextTapCommandProperty =
            DependencyProperty.Register("TextTapCommand", typeof(ICommand), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// CanUndoStrokes, CanRedoStrokes and CanEraseStrokes all depend on IsDrawEnabled, so the
        /// three commands must re-query them when it changes.
        /// </summary>
        private static void OnIsDrawEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXVSyncView)?.UpdateCanExecuteState();
        }

        /// <summary>
        /// Gates stroke input as well as undo, redo and erase. While true, OnTapped runs no tap
        /// command and OnDoubleTapped marks every double tap handled. Pinch-out is checked only
        /// while this is false.
        /// </summary>
        public bool IsDrawEnabled
        {
            get
            {
                return (bool)GetValue(IsDrawEnabledProperty);
            }

            set
            {
                SetValue(IsDrawEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsDrawEnabledProperty =
            DependencyProperty.Register("IsDrawEnabled", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false, OnIsDrawEnabledPropertyChanged));

        public object SubstituteContent
        {
            get
            {
                return GetValue(SubstituteContentProperty);
            }

            set
            {
                SetValue(SubstituteContentProperty, value);
            }
        }

        public static readonly DependencyProperty SubstituteContentProperty =
            DependencyProperty.Register("SubstituteContent", typeof(object), typeof(DXVSyncView),
                new PropertyMetadata(null));

        public object OverlayContent
        {
            get
            {
                return GetValue(OverlayContentProperty);
            }

            set
            {
                SetValue(OverlayContentProperty, value);
            }
        }

        public static readonly DependencyProperty OverlayContentProperty =
            DependencyProperty.Register("OverlayContent", typeof(object), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// The CLR wrapper has no setter. The value is a fraction of the screen element's size, so
        /// the default (0.5, 0.5) is its middle. It is passed as the origin to all transform and
        /// clip math and is bound to the render panel's TransformOrigin.
        /// </summary>
        public Point ScreenOrigin
        {
            get
            {
                return (Point)GetValue(ScreenOriginProperty);
            }
        }

        public static readonly DependencyProperty ScreenOriginProperty =
            DependencyProperty.Register("ScreenOrigin", typeof(Point), typeof(DXVSyncView),
                new PropertyMetadata(new Point(0.5, 0.5)));

        /// <summary>
        /// Rewritten on every size change as a rectangle at (0, 0) with the control's new size.
        /// </summary>
        public Rect ClipBounds
        {
            get
            {
                return (Rect)GetValue(ClipBoundsProperty);
            }

            private set
            {
                SetValue(ClipBoundsProperty, value);
            }
        }

        public static readonly DependencyProperty ClipBoundsProperty =
            DependencyProperty.Register("ClipBounds", typeof(Rect), typeof(DXVSyncView),
                new PropertyMetadata(default(Rect)));

        /// <summary>
        /// None stops TryBeginStroke from starting a stroke and sends presses to manipulation. The
        /// other values choose which Begin*Stroke method the active layer receives.
        /// </summary>
        public DrawingTool ActiveDrawingTool
        {
            get
            {
                return (DrawingTool)GetValue(ActiveDrawingToolProperty);
            }

            set
            {
                SetValue(ActiveDrawingToolProperty, value);
            }
        }

        public static readonly DependencyProperty ActiveDrawingToolProperty =
            DependencyProperty.Register("ActiveDrawingTool", typeof(DrawingTool), typeof(DXVSyncView),
                new PropertyMetadata(DrawingTool.None));

        public Color ActiveDrawingColor
        {
            get
            {
                return (Color)GetValue(ActiveDrawingColorProperty);
            }

            set
            {
                SetValue(ActiveDrawingColorProperty, value);
            }
        }

        public static readonly DependencyProperty ActiveDrawingColorProperty =
            DependencyProperty.Register("ActiveDrawingColor", typeof(Color), typeof(DXVSyncView),
                new PropertyMetadata(Colors.Black));

        /// <summary>
        /// Given as-is to pencil, highlighter, pen and brush strokes. EraserWidth, by contrast, is
        /// divided by the current zoom.
        /// </summary>
        public double ActiveDrawingWidth
        {
            get
            {
                return (double)GetValue(ActiveDrawingWidthProperty);
            }

            set
            {
                SetValue(ActiveDrawingWidthProperty, value);
            }
        }

        public static readonly DependencyProperty ActiveDrawingWidthProperty =
            DependencyProperty.Register("ActiveDrawingWidth", typeof(double), typeof(DXVSyncView),
                new PropertyMetadata((double)2));

        /// <summary>
        /// Divided by _lastTransform.ScaleX when an eraser stroke begins. For example, with ScaleX
        /// 2 and EraserWidth 20, the layer receives 10.
        /// </summary>
        public double EraserWidth
        {
            get
            {
                return (double)GetValue(EraserWidthProperty);
            }

            set
            {
                SetValue(EraserWidthProperty, value);
            }
        }

        public static readonly DependencyProperty EraserWidthProperty =
            DependencyProperty.Register("EraserWidth", typeof(double), typeof(DXVSyncView),
                new PropertyMetadata((double)0));

        /// <summary>
        /// Switches OnManipulationDelta to the branch that tracks horizontal rail mode. It also
        /// passes true as the last argument of Report instead of false.
        /// </summary>
        public bool LimitManipulation
        {
            get
            {
                return (bool)GetValue(LimitManipulationProperty);
            }

            set
            {
                SetValue(LimitManipulationProperty, value);
            }
        }

        public static readonly DependencyProperty LimitManipulationProperty =
            DependencyProperty.Register("LimitManipulation", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// Returns when there is no new value or when the new padding equals the old one. Setting
        /// the same padding again therefore does not re-clip the view.
        /// </summary>
        private static void OnContentPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            if (e.OldValue != null && (Thickness)e.NewValue == (Thickness)e.OldValue)
            {
                return;
            }

            (d as DXVSyncView)?.OnContentPaddingChanged();
        }

        /// <summary>
        /// Supplied to every min-scale, limit and clip calculation alongside PanelBounds, so it
        /// decides how far the content may be zoomed out or panned.
        /// </summary>
        public Thickness ContentPadding
        {
            get
            {
                return (Thickness)GetValue(ContentPaddingProperty);
            }

            set
            {
                SetValue(ContentPaddingProperty, value);
            }
        }

        public static readonly DependencyProperty ContentPaddingProperty =
            DependencyProperty.Register("ContentPadding", typeof(Thickness), typeof(DXVSyncView),
                new PropertyMetadata(default(Thickness), OnContentPaddingPropertyChanged));

        /// <summary>
        /// The cast to bool? lifts the comparison, so a missing old value counts as a change. The
        /// handler runs only when the flag really flips.
        /// </summary>
        private static void OnIsTextInputingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            if ((bool)e.NewValue == (bool?)e.OldValue)
            {
                return;
            }

            (d as DXVSyncView)?.OnIsTextInputingChanged();
        }

        /// <summary>
        /// While true, BeginTextInputing shrinks the view to its minimum scale, and UnloadSource
        /// minimizes instead of resetting the zoom. OnManipulationCompleted skips the pinch-out
        /// check while this is true. If bounds were empty when it turned true, the next size change
        /// or source change applies it.
        /// </summary>
        public bool IsTextInputing
        {
            get
            {
                return (bool)GetValue(IsTextInputingProperty);
            }

            set
            {
                SetValue(IsTextInputingProperty, value);
            }
        }

        public static readonly DependencyProperty IsTextInputingProperty =
            DependencyProperty.Register("IsTextInputing", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false, OnIsTextInputingPropertyChanged));

        /// <summary>
        /// Bound one way onto the IsVisibleProperty of both the back and the fore text layer by
        /// BindTextLayer. IsTextPlaceholderMode is bound the same way, onto
        /// ShowOnlyTextPlaceholder.
        /// </summary>
        public bool IsVisibleTextLayer
        {
            get
            {
                return (bool)GetValue(IsVisibleTextLayerProperty);
            }

            set
            {
                SetValue(IsVisibleTextLayerProperty, value);
            }
        }

        public static readonly DependencyProperty IsVisibleTextLayerProperty =
            DependencyProperty.Register("IsVisibleTextLayer", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(true));

        public bool IsTextPlaceholderMode
        {
            get
            {
                return (bool)GetValue(IsTextPlaceholderModeProperty);
            }

            set
            {
                SetValue(IsTextPlaceholderModeProperty, value);
            }
        }

        public static readonly DependencyProperty IsTextPlaceholderModeProperty =
            DependencyProperty.Register("IsTextPlaceholderMode", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// Bound two-way with the background player, so the player can write the end-of-play state
        /// back here.
        /// </summary>
        public bool IsPlayEnded
        {
            get
            {
                return (bool)GetValue(IsPlayEndedProperty);
            }

            set
            {
                SetValue(IsPlayEndedProperty, value);
            }
        }

        public static readonly DependencyProperty IsPlayEndedProperty =
            DependencyProperty.Register("IsPlayEnded", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public bool LimitPlayRange
        {
            get
            {
                return (bool)GetValue(LimitPlayRangeProperty);
            }

            set
            {
                SetValue(LimitPlayRangeProperty, value);
            }
        }

        public static readonly DependencyProperty LimitPlayRangeProperty =
            DependencyProperty.Register("LimitPlayRange", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(true));

        /// <summary>
        /// Flows one way into the player. UnbindPlayer forces the player's IsPlaying to false after
        /// clearing this binding.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return (bool)GetValue(IsPlayingProperty);
            }

            set
            {
                SetValue(IsPlayingProperty, value);
            }
        }

        public static readonly DependencyProperty IsPlayingProperty =
            DependencyProperty.Register("IsPlaying", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public double DurationSeconds
        {
            get
            {
                return (double)GetValue(DurationSecondsProperty);
            }

            set
            {
                SetValue(DurationSecondsProperty, value);
            }
        }

        public static readonly DependencyProperty DurationSecondsProperty =
            DependencyProperty.Register("DurationSeconds", typeof(double), typeof(DXVSyncView),
                new PropertyMetadata((double)0));

        public double CurrentSeconds
        {
            get
            {
                return (double)GetValue(CurrentSecondsProperty);
            }

            set
            {
                SetValue(CurrentSecondsProperty, value);
            }
        }

        public static readonly DependencyProperty CurrentSecondsProperty =
            DependencyProperty.Register("CurrentSeconds", typeof(double), typeof(DXVSyncView),
                new PropertyMetadata((double)0));

        public bool IsSeeking
        {
            get
            {
                return (bool)GetValue(IsSeekingProperty);
            }

            set
            {
                SetValue(IsSeekingProperty, value);
            }
        }

        public static readonly DependencyProperty IsSeekingProperty =
            DependencyProperty.Register("IsSeeking", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// The setter is private, but the two-way player binding still writes the player's value
        /// back into this property.
        /// </summary>
        public bool HasAudio
        {
            get
            {
                return (bool)GetValue(HasAudioProperty);
            }

            private set
            {
                SetValue(HasAudioProperty, value);
            }
        }

        public static readonly DependencyProperty HasAudioProperty =
            DependencyProperty.Register("HasAudio", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public double Volume
        {
            get
            {
                return (double)GetValue(VolumeProperty);
            }

            set
            {
                SetValue(VolumeProperty, value);
            }
        }

        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume", typeof(double), typeof(DXVSyncView),
                new PropertyMetadata((double)1));

        public bool IsMuted
        {
            get
            {
                return (bool)GetValue(IsMutedProperty);
            }

            set
            {
                SetValue(IsMutedProperty, value);
            }
        }

        public static readonly DependencyProperty IsMutedProperty =
            DependencyProperty.Register("IsMuted", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// Like HasAudio, this has a private setter and is filled from the player through a two-way
        /// binding.
        /// </summary>
        public bool IsSystemMuted
        {
            get
            {
                return (bool)GetValue(IsSystemMutedProperty);
            }

            private set
            {
                SetValue(IsSystemMutedProperty, value);
            }
        }

        public static readonly DependencyProperty IsSystemMutedProperty =
            DependencyProperty.Register("IsSystemMuted", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public float NarrationVolume
        {
            get
            {
                return (float)GetValue(NarrationVolumeProperty);
            }

            set
            {
                SetValue(NarrationVolumeProperty, value);
            }
        }

        public static readonly DependencyProperty NarrationVolumeProperty =
            DependencyProperty.Register("NarrationVolume", typeof(float), typeof(DXVSyncView),
                new PropertyMetadata((float)1));

        public bool IsNarrationMuted
        {
            get
            {
                return (bool)GetValue(IsNarrationMutedProperty);
            }

            set
            {
                SetValue(IsNarrationMutedProperty, value);
            }
        }

        public static readonly DependencyProperty IsNarrationMutedProperty =
            DependencyProperty.Register("IsNarrationMuted", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// Handed to the background player by a one-way binding. This control never executes it
        /// itself.
        /// </summary>
        public ICommand PlayEndedCommand
        {
            get
            {
                return (ICommand)GetValue(PlayEndedCommandProperty);
            }

            set
            {
                SetValue(PlayEndedCommandProperty, value);
            }
        }

        public static readonly DependencyProperty PlayEndedCommandProperty =
            DependencyProperty.Register("PlayEndedCommand", typeof(ICommand), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// Bound through a BooleanInverter onto the content ink layer's IsDrawSuspending, so false
        /// here suspends drawing on that layer. IsVisibleAnnotationDrawnLayer does the same for the
        /// annotation layer.
        /// </summary>
        public bool IsVisibleContentDrawnLayer
        {
            get
            {
                return (bool)GetValue(IsVisibleContentDrawnLayerProperty);
            }

            set
            {
                SetValue(IsVisibleContentDrawnLayerProperty, value);
            }
        }

        public static readonly DependencyProperty IsVisibleContentDrawnLayerProperty =
            DependencyProperty.Register("IsVisibleContentDrawnLayer", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(true));

        public bool IsVisibleAnnotationDrawnLayer
        {
            get
            {
                return (bool)GetValue(IsVisibleAnnotationDrawnLayerProperty);
            }

            set
            {
                SetValue(IsVisibleAnnotationDrawnLayerProperty, value);
            }
        }

        public static readonly DependencyProperty IsVisibleAnnotationDrawnLayerProperty =
            DependencyProperty.Register("IsVisibleAnnotationDrawnLayer", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(true));

        /// <summary>
        /// Created once in DrawingView_Loaded if nothing set it before. It stays collapsed until
        /// ActivateLayers shows it and is collapsed again by UnloadSource.
        /// </summary>
        public DXVSyncPanel RenderPanel
        {
            get
            {
                return (DXVSyncPanel)GetValue(RenderPanelProperty);
            }

            private set
            {
                SetValue(RenderPanelProperty, value);
            }
        }

        public static readonly DependencyProperty RenderPanelProperty =
            DependencyProperty.Register("RenderPanel", typeof(DXVSyncPanel), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// Blocks pointer presses, wheel zoom and manipulation deltas, but not taps or double taps.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }

            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// Set only by progress reports that belong to the current load session while the step is
        /// Loading. PrepareLayersAsync's finally block clears it, and so does any move to a step
        /// other than Loading. DownloadPercentage follows the same rules.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                return (bool)GetValue(IsDownloadingProperty);
            }

            private set
            {
                SetValue(IsDownloadingProperty, value);
            }
        }

        public static readonly DependencyProperty IsDownloadingProperty =
            DependencyProperty.Register("IsDownloading", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public double DownloadPercentage
        {
            get
            {
                return (double)GetValue(DownloadPercentageProperty);
            }

            private set
            {
                SetValue(DownloadPercentageProperty, value);
            }
        }

        public static readonly DependencyProperty DownloadPercentageProperty =
            DependencyProperty.Register("DownloadPercentage", typeof(double), typeof(DXVSyncView),
                new PropertyMetadata((double)0));

        public string DownloadingMessage
        {
            get
            {
                return (string)GetValue(DownloadingMessageProperty);
            }

            set
            {
                SetValue(DownloadingMessageProperty, value);
            }
        }

        public static readonly DependencyProperty DownloadingMessageProperty =
            DependencyProperty.Register("DownloadingMessage", typeof(string), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// Executed from OnManipulationCompleted with a DXPinchOutCommandArgs. If it runs and the
        /// args are not canceled, the final clipped Navigate is skipped.
        /// </summary>
        public ICommand PinchOutCommand
        {
            get
            {
                return (ICommand)GetValue(PinchOutCommandProperty);
            }

            set
            {
                SetValue(PinchOutCommandProperty, value);
            }
        }

        public static readonly DependencyProperty PinchOutCommandProperty =
            DependencyProperty.Register("PinchOutCommand", typeof(ICommand), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// Always changed together with the four flags below by SetLoadingStep, so exactly one of
        /// IsUnloaded, IsLoading, IsLoaded and IsFailed matches it.
        /// </summary>
        public LoadingStep LoadingStep
        {
            get
            {
                return (LoadingStep)GetValue(LoadingStepProperty);
            }

            private set
            {
                SetValue(LoadingStepProperty, value);
            }
        }

        public static readonly DependencyProperty LoadingStepProperty =
            DependencyProperty.Register("LoadingStep", typeof(LoadingStep), typeof(DXVSyncView),
                new PropertyMetadata(LoadingStep.Unloaded));

        public bool IsUnloaded
        {
            get
            {
                return (bool)GetValue(IsUnloadedProperty);
            }

            private set
            {
                SetValue(IsUnloadedProperty, value);
            }
        }

        public static readonly DependencyProperty IsUnloadedProperty =
            DependencyProperty.Register("IsUnloaded", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public bool IsLoading
        {
            get
            {
                return (bool)GetValue(IsLoadingProperty);
            }

            private set
            {
                SetValue(IsLoadingProperty, value);
            }
        }

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public bool IsLoaded
        {
            get
            {
                return (bool)GetValue(IsLoadedProperty);
            }

            private set
            {
                SetValue(IsLoadedProperty, value);
            }
        }

        public static readonly DependencyProperty IsLoadedProperty =
            DependencyProperty.Register("IsLoaded", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        public bool IsFailed
        {
            get
            {
                return (bool)GetValue(IsFailedProperty);
            }

            private set
            {
                SetValue(IsFailedProperty, value);
            }
        }

        public static readonly DependencyProperty IsFailedProperty =
            DependencyProperty.Register("IsFailed", typeof(bool), typeof(DXVSyncView),
                new PropertyMetadata(false));

        /// <summary>
        /// Holds the failure message after NotifyFailed. Every other step sets it back to null
        /// through SetLoadingStep.
        /// </summary>
        public string LoadError
        {
            get
            {
                return (string)GetValue(LoadErrorProperty);
            }

            set
            {
                SetValue(LoadErrorProperty, value);
            }
        }

        public static readonly DependencyProperty LoadErrorProperty =
            DependencyProperty.Register("LoadError", typeof(string), typeof(DXVSyncView),
                new PropertyMetadata(null));

        /// <summary>
        /// Any step except Loading also drops download progress. For example, Failed with a message
        /// sets IsDownloading false, DownloadPercentage 0, LoadError to the message and IsFailed
        /// true, leaving the other three flags false.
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
            IsUnloaded  = step == LoadingStep.Unloaded;
            IsLoading   = step == LoadingStep.Loading;
            IsLoaded    = step == LoadingStep.Loaded;
            IsFailed    = step == LoadingStep.Failed;
        }

        public void NotifyUnloaded()
        {
            SetLoadingStep(LoadingStep.Unloaded, null);
        }

        public void NotifyLoading()
        {
            SetLoadingStep(LoadingStep.Loading, null);
        }

        public void NotifyLoaded()
        {
            SetLoadingStep(LoadingStep.Loaded, null);
        }

        /// <summary>
        /// Reads ex.Message, so ex must not be null.
        /// </summary>
        public void NotifyFailed(Exception ex)
        {
            SetLoadingStep(LoadingStep.Failed, ex.Message);
        }

        /// <summary>
        /// The undo, redo and erase state is read from whichever layer DrawTarget selects, so
        /// switching targets must re-raise CanExecuteChanged.
        /// </summary>
        private static void OnDrawTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXVSyncView)?.UpdateCanExecuteState();
        }

        /// <summary>
        /// Chooses the ink layer and dirty state used by new strokes, undo, redo and erase. Any
        /// value other than Annotation falls back to the content layer.
        /// </summary>
        public DXDrawTarget DrawTarget
        {
            get
            {
                return (DXDrawTarget)GetValue(DrawTargetProperty);
            }

            set
            {
                SetValue(DrawTargetProperty, value);
            }
        }

        public static readonly DependencyProperty DrawTargetProperty =
            DependencyProperty.Register("DrawTarget", typeof(DXDrawTarget), typeof(DXVSyncView),
                new PropertyMetadata(DXDrawTarget.Content, OnDrawTargetPropertyChanged));

        /// <summary>
        /// Every manipulation event resets this to false. OnManipulationDelta sets it true in three
        /// cases: the delta belongs to a non-manipulation gesture, it is an undetected
        /// trajectory-pointer move, or it is a rail-mode move that is not at a horizontal edge.
        /// </summary>
        public bool IsManipulationHandled
        {
            get;
            private set;
        }

        /// <summary>
        /// Does nothing when no layer provider is loaded or when the target is neither Content nor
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

                    default:
                        break;
                }
            }
        }
        #endregion

        #region 遷移アニメーション

        /// <summary>
        /// The four key-frame animations of the ViewTransformEasingUpdating state, one per scale
        /// and translate axis. BeginUpdateTransform rewrites their first frame with the transform
        /// an update starts from.
        /// </summary>
        private DoubleAnimationUsingKeyFrames _scaleXEasingUpdatingAnimation;
        private DoubleAnimationUsingKeyFrames _scaleYEasingUpdatingAnimation;
        private DoubleAnimationUsingKeyFrames _translateXEasingUpdatingAnimation;
        private DoubleAnimationUsingKeyFrames _translateYEasingUpdatingAnimation;
        /// <summary>
        /// The ViewTransformDecided animations. Their first frame holds the committed target
        /// transform, so the view rests there once the state is entered.
        /// </summary>
        private DoubleAnimationUsingKeyFrames _scaleXDecidedAnimation;
        private DoubleAnimationUsingKeyFrames _scaleYDecidedAnimation;
        private DoubleAnimationUsingKeyFrames _translateXDecidedAnimation;
        private DoubleAnimationUsingKeyFrames _translateYDecidedAnimation;
        /// <summary>
        /// The animations of the group's first transition. EndUpdateTransform sets their From and
        /// To only when it animates, and otherwise leaves their previous values in place.
        /// </summary>
        private DoubleAnimation _scaleXEasingDecidedTransition;
        private DoubleAnimation _scaleYEasingDecidedTransition;
        private DoubleAnimation _translateXEasingDecidedTransition;
        private DoubleAnimation _translateYEasingDecidedTransition;

        #endregion

        #region 状態管理

        /// <summary>
        /// The transform last committed by EndUpdateTransform. It serves as the baseline for
        /// equality checks, clipping, accumulation starts and zoom reports.
        /// </summary>
        private ScaleTranslation                   _lastTransform;
        /// <summary>
        /// ScaleY captured when a manipulation starts. OnManipulationCompleted compares it with the
        /// final scale to decide whether a pinch-out happened.
        /// </summary>
        private double                             _preManipulationScaleY;
        /// <summary>
        /// Set by PrepareLayersAsync. UnloadSource unbinds, disposes and nulls it, and most drawing
        /// members return early or yield null while it is null.
        /// </summary>
        private IDXViewLayerProvider               _viewLayerProvider;
        /// <summary>
        /// These six tokens name fixed slots in the render panel. ActivateLayers fills each slot
        /// with a provider layer or a placeholder, and UnloadSource puts placeholders back.
        /// </summary>
        private readonly Guid                      _backgroundLayerToken;
        private readonly Guid                      _iconLayerToken;
        private readonly Guid                      _contentDrawnLayerToken;
        private readonly Guid                      _backTextLayerToken;
        private readonly Guid                      _foreTextLayerToken;
        private readonly Guid                      _annotationDrawnLayerToken;
        /// <summary>
        /// Collects scale and translation between BeginAccumulation and EndAccumulation. It is
        /// shared by wheel zoom, manipulation, padding changes and text input, so only one of these
        /// can be accumulating at a time.
        /// </summary>
        private readonly ScaleTranslationAccumulator _desktopAccumulator;
        /// <summary>
        /// The expansion velocity of the most recent non-inertial delta, which is negative while
        /// the fingers move together. It helps trigger pinch-out when the scale ends below 1.
        /// </summary>
        private          float                       _lastExpansion;

        #endregion

        #region ストロークの伝播判定

        /// <summary>
        /// Keeps per-pointer state and the current gesture (None, Pending or Manipulation). A
        /// Pending pointer becomes a stroke once Trigger is called for it.
        /// </summary>
        private readonly PointerGestureRecognizer _pointerGestureRecognizer;
        /// <summary>
        /// Reset at the start of each stroke. Converge supplies the final points when the stroke
        /// ends.
        /// </summary>
        private readonly DXStrokeSmoother         _strokeSmoother;

        #endregion

        #region 横軸への移動判定

        /// <summary>
        /// Set by non-inertial deltas under LimitManipulation once the accumulated transform
        /// overshoots horizontally. Later inertia that pushes further against that edge is then
        /// dropped.
        /// </summary>
        private bool                _isHorizontalRailMode;
        private bool                _isReachedLeftLimit;
        private bool                _isReachedRightLimit;

        #endregion

        #region 移動端判定

        /// <summary>
        /// Record whether inertial motion has hit the horizontal or vertical limit. Once an axis is
        /// at its limit, its delta is replaced by -0.1 times the overshoot. For example, an
        /// overshoot of 30 gives a delta of -3, easing the view back. When both axes are at their
        /// limits, the manipulation is completed.
        /// </summary>
        private bool _reachLimitH;
        private bool _reachLimitV;

        #endregion

        #region ストローク消去

        /// <summary>
        /// Exposed below as ICommands and re-queried together by UpdateCanExecuteState whenever
        /// draw state, target or layer state changes.
        /// </summary>
        private readonly ISyncCommand  _undoStrokesCommand;
        private readonly ISyncCommand  _redoStrokesCommand;
        private readonly IAsyncCommand _eraseStrokesCommand;

        public ICommand UndoStrokesCommand
        {
            get
            {
                return _undoStrokesCommand;
            }
        }

        public ICommand RedoStrokesCommand
        {
            get
            {
                return _redoStrokesCommand;
            }
        }

        public ICommand EraseStrokesCommand
        {
            get
            {
                return _eraseStrokesCommand;
            }
        }

        #endregion

        #region 状態管理

        /// <summary>
        /// The loader currently in charge. Its SessionId ties download progress reports to the load
        /// that made them, and EndPreview unloads it and nulls it.
        /// </summary>
        private AsyncLoader _previewLoader;
        /// <summary>
        /// Marked dirty by finished strokes, undo, redo and erase. Cleared by BeginPreview,
        /// EndPreview and ClearDrawnDirty.
        /// </summary>
        private readonly DirtyState _contentDrawnDirtyState;
        private readonly DirtyState _annotationDrawnDirtyState;

        #endregion

        #region ストロークの描画状態

        /// <summary>
        /// Recomputed by GetStrokeThreshold at every stroke start and passed with every batch of
        /// stroke points.
        /// </summary>
        private float _strokeThresholdPixels;
        /// <summary>
        /// Captured when a stroke begins, so the stroke ends on the layer and dirty state it
        /// started with even if DrawTarget changes mid-stroke. _drawingTarget is also the target
        /// that NotifyDrawnChanged reports.
        /// </summary>
        private DXInkLayer _drawingLayer;
        private DXDrawTarget _drawingTarget;
        private DirtyState _drawingDirtyState;

        #endregion

        #region テンプレート取得

        /// <summary>
        /// Set at the end of OnApplyTemplate, after every animation has been looked up and seeded.
        /// </summary>
        private bool _isTemplateAvailable;

        /// <summary>
        /// Transform, Navigate and the text-input and padding handlers need both the template
        /// animations and the render panel. The panel comes from DrawingView_Loaded, so both
        /// OnApplyTemplate and Loaded must have run.
        /// </summary>
        private bool IsControlAvailable
        {
            get
            {
                return _isTemplateAvailable && RenderPanel != null;
            }
        }

        /// <summary>
        /// Rect.Empty means there is nothing to lay out. That happens when there is no view source,
        /// or when the content size or the control's render size has a NaN, infinite or zero side.
        /// Callers test IsEmpty and bail out.
        /// </summary>
        private Rect PanelBounds
        {
            get
            {
                var viewSource = Source as IDXViewSource;
                if (viewSource == null)
                {
                    return Rect.Empty;
                }

                var contentSize = viewSource.ContentSize;
                if (contentSize.Width.IsNaNOrInfinityOrZero() || contentSize.Height.IsNaNOrInfinityOrZero())
                {
                    return Rect.Empty;
                }

                var elementSize = RenderSize;
                if (elementSize.Width.IsNaNOrInfinityOrZero() || elementSize.Height.IsNaNOrInfinityOrZero())
                {
                    return Rect.Empty;
                }

                return Math2D.CreateUniformRect(contentSize, elementSize);
            }
        }

        /// <summary>
        /// Assigned from the template. Transform, zoom and stroke code dereferences it without
        /// checking, so those paths need a template that supplies it.
        /// </summary>
        private FrameworkElement ScreenElement
        {
            get;
            set;
        }

        /// <summary>
        /// Null when nothing is loaded. It can also be null when the provider has no layer for the
        /// chosen target, which the stroke and undo paths treat as nothing to draw on.
        /// </summary>
        private DXInkLayer ActiveDrawnLayer
        {
            get
            {
                if (_viewLayerProvider == null)
                {
                    return null;
                }

                var target = DrawTarget;
                switch (target)
                {
                    case DXDrawTarget.Content: return _viewLayerProvider.ContentDrawnLayer;
                    case DXDrawTarget.Annotation: return _viewLayerProvider.AnnotationDrawnLayer;
                    default: return _viewLayerProvider.ContentDrawnLayer;
                }
            }
        }

        private DirtyState ActiveDrawnDirtyState
        {
            get
            {
                var target = DrawTarget;
                switch (target)
                {
                    case DXDrawTarget.Content: return _contentDrawnDirtyState;
                    case DXDrawTarget.Annotation: return _annotationDrawnDirtyState;
                    default: return _contentDrawnDirtyState;
                }
            }
        }

        /// <summary>
        /// Seeds every animation and the transition with _lastTransform and enters
        /// ViewTransformDecided without transitions, so applying a template keeps the view where it
        /// was instead of snapping to the template's values.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // This is null if the template has no FrameworkElement named ScreenElement.
            ScreenElement = GetTemplateChild("ScreenElement") as FrameworkElement;

            // The groups are keyed by name. ToDictionary throws if two groups, or later two
            // states, share a name.
            var viewTransformStateGroups = VisualStateManager.GetVisualStateGroups(
                    GetTemplateChild("Root") as FrameworkElement)
                .ToDictionary(entry => entry.Name);
            var viewTransformStateGroup = viewTransformStateGroups["ViewTransformStates"];
            var viewTransformStates = viewTransformStateGroup.States
                .ToDictionary(entry => entry.Name);
            var easingUpdatingState = viewTransformStates["ViewTransformEasingUpdating"];
            // The children are taken by position, so each storyboard's order must be scale X,
            // scale Y, translate X, translate Y.
            _scaleXEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[0];
            _scaleYEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[1];
            _translateXEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[2];
            _translateYEasingUpdatingAnimation = (DoubleAnimationUsingKeyFrames)easingUpdatingState.Storyboard.Children[3];
            var decidedState = viewTransformStates["ViewTransformDecided"];
            _scaleXDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[0];
            _scaleYDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[1];
            _translateXDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[2];
            _translateYDecidedAnimation = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[3];
            // Only the first transition of the group is driven. It is the one EndUpdateTransform
            // retargets for animated moves.
            var predecidingTransition = viewTransformStateGroup.Transitions[0];
            _scaleXEasingDecidedTransition = (DoubleAnimation)predecidingTransition.Storyboard.Children[0];
            _scaleYEasingDecidedTransition = (DoubleAnimation)predecidingTransition.Storyboard.Children[1];
            _translateXEasingDecidedTransition = (DoubleAnimation)predecidingTransition.Storyboard.Children[2];
            _translateYEasingDecidedTransition = (DoubleAnimation)predecidingTransition.Storyboard.Children[3];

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

            // Jumping without transitions applies the seeded Decided frames at once.
            VisualStateManager.GoToState(this, "ViewTransformDecided", false);

            _isTemplateAvailable = true;

            // Re-applies the current step and error. This rewrites LoadingStep and its flags with
            // the same values and clears download progress unless the step is Loading.
            SetLoadingStep(LoadingStep, LoadError);
            NotifyCurrentZoom();
        }

        // Note: サイズ変更はXamlのSizeChangedイベントを用いて検知する。
        // OnRenderSizeChanged()のオーバーライドで検知すると、OnApplyTemplate()前の初期化時に通る可能性があり、
        // その時点ではテンプレートのビジュアル要素がnullのためエラーになる。
        private void DXVSyncView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs on size changes rather than in OnRenderSizeChanged. As the existing note says,
            // this avoids running before the template exists.
            ClipBounds = new Rect(new Point(0, 0), e.NewSize);

            // Note: サイズ通知
            NotifyCurrentScreenSize();

            // Note: 変化したサイズに合わせて、ズームを最新化する。
            NotifyCurrentZoom();

            // Text input was requested but could not be applied earlier, for example because
            // PanelBounds was empty. It is applied now. Otherwise the source's requested zoom is
            // recomputed for the new size.
            if (IsTextInputing && !_isTextInputing)
            {
                var panelBounds = PanelBounds;
                if (panelBounds.IsEmpty)
                {
                    return;
                }

                BeginTextInputing(panelBounds);
            }
            else
            {
                HandleZoomRequest();
            }
        }

        /// <summary>
        /// Makes the Loaded work run once even if Loaded fires again. BeginPreview also refuses to
        /// start a load until this is true.
        /// </summary>
        private bool _isLoaded;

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

            // The panel starts collapsed and follows ScreenOrigin and TransitionPoint through
            // bindings. A panel set before loading is kept as it is.
            if (RenderPanel == null)
            {
                RenderPanel = new DXVSyncPanel { Visibility = Visibility.Collapsed };
                RenderPanel.SetBinding(
                    DXVSyncPanel.TransformOriginProperty,
                    new Binding { Source = this, Path = new PropertyPath("ScreenOrigin") });
                RenderPanel.SetBinding(
                    DXVSyncPanel.TransitionPointProperty,
                    new Binding { Source = this, Path = new PropertyPath("TransitionPoint") });
            }

            // CoreWindow events fire for pointer activity anywhere in the window, so a stroke
            // whose release happens outside this control is still finished.
            global::Windows.UI.Xaml.Window.Current.CoreWindow.PointerReleased += CoreWindow_PointerReleased;
            global::Windows.UI.Xaml.Window.Current.CoreWindow.PointerCaptureLost += CoreWindow_PointerCaptureLost;
            global::Windows.UI.Xaml.Window.Current.CoreWindow.PointerPressed += CoreWindow_PointerPressed;

            // BeginPreview refused to load before _isLoaded was set, so the source state is synced
            // again now to start any pending load.
            SyncViewSourceState();

            // コントロールロード後は現在のズームを通知する。
            NotifyCurrentZoom();
        }

        /// <summary>
        /// Converts the source's RequestedZoom, a normalized center and a scale, into a transform
        /// that moves that center to ScreenOrigin. For example, with an 800x600 panel, center
        /// (0.75, 0.5) and scale 2: viewCenter is (200, 0) and the translation is (-400, 0).
        /// </summary>
        private void HandleZoomRequest()
        {
            var viewSource = Source as IDXViewSource;
            if (viewSource == null)
            {
                return;
            }

            Rect panelBounds = PanelBounds;
            if (panelBounds.IsEmpty)
            {
                return;
            }

            var requestedZoom = viewSource.RequestedZoom;
            var viewCenter = new Point(
                panelBounds.Width * requestedZoom.Center.X - panelBounds.Width * ScreenOrigin.X,
                panelBounds.Height * requestedZoom.Center.Y - panelBounds.Height * ScreenOrigin.Y);
            var transform = new ScaleTranslation(
                requestedZoom.Scale,
                requestedZoom.Scale,
                new Point(
                    -viewCenter.X * requestedZoom.Scale, -viewCenter.Y * requestedZoom.Scale));

            // When the request matches the current transform, returning here leaves any gesture in
            // progress untouched.
            if (_lastTransform == transform)
            {
                return;
            }

            // The recognizer is cleared so an ongoing stroke or manipulation does not keep working
            // against the animated jump.
            _pointerGestureRecognizer.Clear();

            Navigate(transform);
        }

        /// <summary>
        /// Clips the current transform the same way the interaction paths do, then inverts
        /// HandleZoomRequest's mapping before reporting. Continuing the example, a translation of
        /// -400 at scale 2 on an 800-wide panel gives a center X of 400 / 2 / 800 + 0.5 = 0.75. The
        /// reported scale is ScaleY.
        /// </summary>
        private void NotifyCurrentZoom()
        {
            var viewSource = Source as IDXViewSource;
            if (viewSource == null)
            {
                return;
            }

            Rect panelBounds = PanelBounds;
            if (panelBounds.IsEmpty)
            {
                return;
            }

            // The control's own center is mapped into ScreenElement coordinates to serve as the
            // view center for clipping.
            var viewCenter = TransformToVisual(this.ScreenElement).TransformPoint(new Point(
                ActualWidth / 2,
                ActualHeight / 2));
            var clippedTransform = ScaleTranslationAccumulator.ClipTransform(
                _lastTransform,
                ScreenOrigin,
                ScreenElement.RenderSize,
                viewCenter,
                panelBounds,
                ContentPadding,
                ScaleTranslationDesc.Default);

            var clippedZoomScale = clippedTransform.ScaleY;
            // The normalized center is recovered by undoing the scale and translation. This is why
            // the source receives the same kind of value it asks for in RequestedZoom.
            var clippedZoomCenter = new Point(
                -clippedTransform.TranslateX / clippedTransform.ScaleX / panelBounds.Width + ScreenOrigin.X,
                -clippedTransform.TranslateY / clippedTransform.ScaleY / panelBounds.Height + ScreenOrigin.Y);

            viewSource.NotifyZoom(new DXZoom { Center = clippedZoomCenter, Scale = clippedZoomScale });
        }

        /// <summary>
        /// Reports _drawingTarget, the target of the last stroke begun, rather than the current
        /// DrawTarget.
        /// </summary>
        private void NotifyDrawnChanged()
        {
            (Source as IDXViewSource)?.NotifyDrawnChanged(_drawingTarget);
        }

        /// <summary>
        /// Only real sizes reach the source. NaN, infinite or zero widths and heights are dropped.
        /// </summary>
        private void NotifyCurrentScreenSize()
        {
            var viewSource = Source as IDXViewSource;
            if (viewSource == null)
            {
                return;
            }

            if (RenderSize.Width.IsNaNOrInfinityOrZero() ||
                RenderSize.Height.IsNaNOrInfinityOrZero())
            {
                return;
            }

            viewSource.NotifyScreenSize(RenderSize);
        }

        #endregion

        #region 遷移アニメーション

        /// <summary>
        /// Puts the starting transform into the updating frames and enters that state without
        /// transitions, so the view is pinned at the start before the decided state is entered.
        /// </summary>
        private void BeginUpdateTransform(
            double fromScaleX, double fromScaleY, double fromTranslateX, double fromTranslateY)
        {
            _scaleXEasingUpdatingAnimation.KeyFrames[0].Value = fromScaleX;
            _scaleYEasingUpdatingAnimation.KeyFrames[0].Value = fromScaleY;
            _translateXEasingUpdatingAnimation.KeyFrames[0].Value = fromTranslateX;
            _translateYEasingUpdatingAnimation.KeyFrames[0].Value = fromTranslateY;

            VisualStateManager.GoToState(this, "ViewTransformEasingUpdating", false);
        }

        /// <summary>
        /// Writes the target into the decided frames and commits it to _lastTransform before
        /// changing state. When animating, it also points the transition from the start to the
        /// target. The zoom is reported afterwards, so the source sees the committed transform.
        /// </summary>
        private void EndUpdateTransform(
            double fromScaleX, double fromScaleY, double fromTranslateX, double fromTranslateY,
            ScaleTranslation toTransform, bool useTransitions)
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

            // Committed before GoToState, so anything reacting to the state change already reads
            // the new transform.
            _lastTransform = toTransform;

            VisualStateManager.GoToState(this, "ViewTransformDecided", useTransitions);
            NotifyCurrentZoom();
        }

        /// <summary>
        /// Applies a transform instantly. The render panel is reset straight to the target, and the
        /// visual state is entered without transitions. Both begin and end receive the old
        /// _lastTransform as the start, because EndUpdateTransform replaces it only after reading
        /// those values.
        /// </summary>
        private void Transform(ScaleTranslation transform)
        {
            if (!IsControlAvailable)
            {
                return;
            }

            if (_lastTransform == transform)
            {
                return;
            }

            BeginUpdateTransform(_lastTransform.ScaleX, _lastTransform.ScaleY, _lastTransform.TranslateX, _lastTransform.TranslateY);
            RenderPanel.ResetTransform(new DXViewTransform
                {
                    ScaleX = (float)transform.ScaleX,
                    ScaleY = (float)transform.ScaleY,
                    TranslateX = (float)transform.TranslateX,
                    TranslateY = (float)transform.TranslateY,
                });
            EndUpdateTransform(_lastTransform.ScaleX, _lastTransform.ScaleY, _lastTransform.TranslateX, _lastTransform.TranslateY, transform, false);
        }

        /// <summary>
        /// The animated counterpart of Transform. The DXViewTransform that ResetTransition returns
        /// becomes the starting value of both the updating frames and the transition, instead of
        /// _lastTransform.
        /// </summary>
        private void Navigate(ScaleTranslation transform)
        {
            if (!IsControlAvailable)
            {
                return;
            }

            if (_lastTransform == transform)
            {
                return;
            }

            var layerTransform = RenderPanel.ResetTransition(new DXViewTransform
                {
                    ScaleX = (float)transform.ScaleX,
                    ScaleY = (float)transform.ScaleY,
                    TranslateX = (float)transform.TranslateX,
                    TranslateY = (float)transform.TranslateY,
                });
            BeginUpdateTransform(layerTransform.ScaleX, layerTransform.ScaleY, layerTransform.TranslateX, layerTransform.TranslateY);
            EndUpdateTransform(layerTransform.ScaleX, layerTransform.ScaleY, layerTransform.TranslateX, layerTransform.TranslateY, transform, true);
        }

        #endregion

        #region 移動

        private void SeekToEnd()
        {
            Transform(_lastTransform);
        }

        #endregion

        #region 状態管理

        /// <summary>
        /// Open only while the source is Active. Standby and all other states reset it.
        /// LoadSourceAsync waits on it after preparing layers, so layers prepared for a Standby
        /// source are shown only once the source becomes Active.
        /// </summary>
        private readonly AsyncManualResetEvent _activeEvent = new AsyncManualResetEvent();

        /// <summary>
        /// Each load and narration update takes a token from this context and waits on its
        /// semaphore. The limit comes from ComponentConstants.ViewSourceSemaphoreLimit.
        /// </summary>
        private readonly SemaphoreContext _loadingContext = new SemaphoreContext(ComponentConstants.ViewSourceSemaphoreLimit);

        /// <summary>
        /// Set only while LoadSourceAsync runs, and null otherwise. This lets source state changes
        /// mid-load attach or drop the progress indication.
        /// </summary>
        private Detachable<IDisposable> _showProgressScope;

        /// <summary>
        /// Detaches the progress scope and disposes it. It does nothing when no load is running or
        /// nothing is attached.
        /// </summary>
        private void EnsureHideProgress()
        {
            if (_showProgressScope != null && _showProgressScope.IsAttached)
            {
                _showProgressScope.Detach()?.Dispose();
            }
        }

        /// <summary>
        /// Starts a new BeginProcessing scope only during a load whose scope is currently detached,
        /// so repeated Active notifications do not stack scopes.
        /// </summary>
        private void EnsureShowProgress(IDXViewSource viewSource)
        {
            if (_showProgressScope != null && !_showProgressScope.IsAttached)
            {
                _showProgressScope.Attach(viewSource.ShowProgressState.BeginProcessing());
            }
        }

        /// <summary>
        /// Chooses between loading, pausing and unloading from the source's state. Standby unloads
        /// finished content and restarts a load that will wait on _activeEvent. Active opens the
        /// event and starts a load if none exists. Any other state closes the event and unloads.
        /// </summary>
        private void SyncViewSourceState()
        {
            var viewSource = Source as IDXViewSource;
            if (viewSource == null)
            {
                EndPreview();
                return;
            }

            switch (viewSource.ViewSourceState)
            {
                case DXViewSourceState.Standby:
                    {
                        // Content already shown for a source that went back to Standby is
                        // unloaded, so the reload must wait for Active again.
                        if (IsLoaded)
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
                        // A load that began while the source was in Standby gets its progress
                        // indication here, once the source turns Active.
                        EnsureShowProgress(viewSource);

                        // Matches the start notification that LoadSourceAsync sends only to
                        // sources that are already Active.
                        if (LoadingStep == LoadingStep.Loading)
                        {
                            viewSource.NotifyViewSourceLoadingStarted();
                        }

                        // Opening the event releases a load waiting in LoadSourceAsync.
                        // BeginPreview below does nothing if a load is running or finished.
                        _activeEvent.Set();
                        BeginPreview(viewSource);
                        break;
                    }

                // Any state other than Standby and Active cancels loading and unloads the layers.
                default:
                    _activeEvent.Reset();
                    EndPreview();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// ソースの変更とその設定を行う
        /// </summary>
        /// <param name="e">変更内容</param>
        private void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Note: ソースは外部から更新されるときがあるので、その場合は解除処理をする。
            var oldViewSource = e.OldValue as IDXViewSource;
            // The old source is unhooked before anything else, so its events stop reaching this
            // control and it drops this presenter.
            if (oldViewSource != null)
            {
                // The same instance on both sides needs no rewiring and no reload.
                if (oldViewSource == e.NewValue)
                {
                    return;
                }

                oldViewSource.StartFadeOut -= OnStartFadeOut;
                oldViewSource.StopFadeOut -= OnStopFadeOut;
                oldViewSource.NarrationFileChanged -= OnNarrationFileChanged;
                oldViewSource.ViewSourceStateChanged -= OnViewSourceStateChanged;
                oldViewSource.ZoomRequested -= OnZoomRequested;
                oldViewSource.ResetPresenter();
            }

            // Ends any running or finished load before the new source is wired, so layers from the
            // old source never remain with the new one.
            EndPreview();

            var newViewSource = e.NewValue as IDXViewSource;
            if (newViewSource != null)
            {
                // Each handler is removed before being added, so a source that was already hooked
                // to this control is not subscribed twice.
                newViewSource.StartFadeOut -= OnStartFadeOut;
                newViewSource.StartFadeOut += OnStartFadeOut;
                newViewSource.StopFadeOut -= OnStopFadeOut;
                newViewSource.StopFadeOut += OnStopFadeOut;
                newViewSource.ViewSourceStateChanged -= OnViewSourceStateChanged;
                newViewSource.ViewSourceStateChanged += OnViewSourceStateChanged;
                newViewSource.NarrationFileChanged -= OnNarrationFileChanged;
                newViewSource.NarrationFileChanged += OnNarrationFileChanged;
                newViewSource.ZoomRequested -= OnZoomRequested;
                newViewSource.ZoomRequested += OnZoomRequested;
                newViewSource.SetPresenter(this);

                // The order matters. The source first learns the screen size and current zoom,
                // then its requested zoom is applied, and only then is its state synced, which may
                // start loading.
                NotifyCurrentScreenSize();
                NotifyCurrentZoom();

                HandleZoomRequest();

                SyncViewSourceState();

                // Applies a pending text-input zoom now that there is a source whose bounds may be
                // known.
                if (IsTextInputing && !_isTextInputing)
                {
                    var panelBounds = PanelBounds;
                    if (panelBounds.IsEmpty)
                    {
                        return;
                    }

                    BeginTextInputing(panelBounds);
                }
            }
        }

        /// <summary>
        /// Re-syncs the state first, so a load that fade-out cancelled can restart, and only then
        /// stops the panel's fade and shows the subviews.
        /// </summary>
        private void OnStopFadeOut(object sender, EventArgs e)
        {
            if (RenderPanel == null)
            {
                return;
            }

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

            // Note: 読込中は強制的に停止する。
            if (IsLoading)
            {
                // Only an unfinished load is ended. Loaded content stays and fades out with the
                // panel.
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
        /// When new padding leaves the view too small or off-center, the view is re-clipped and
        /// animated back into range. A transform that is still valid is left alone.
        /// </summary>
        private void OnContentPaddingChanged()
        {
            if (!IsControlAvailable)
            {
                return;
            }

            var panelBounds = PanelBounds;
            if (panelBounds.IsEmpty)
            {
                return;
            }

            // This is the smallest scale the padded bounds allow. Any axis below it means the
            // current view no longer fits.
            var allowedMinScale = ScaleTranslationAccumulator.GetMinScale(ScreenElement.RenderSize, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
            var transform = _lastTransform;

            // Note: 最小限でないなら、移動範囲から外れているので、画面内に収まるように変形し直す。
            if (transform.ScaleX < allowedMinScale || transform.ScaleY < allowedMinScale)
            {
                SeekToEnd();
                // Starting an accumulation from the current transform and ending it at once, with
                // no deltas, returns that transform clipped to the new limits.
                _desktopAccumulator.BeginAccumulation(transform);
                var viewTransformPoint = TransformToVisual(ScreenElement).TransformPoint(new Point(
                        ActualWidth / 2,
                        ActualHeight / 2));
                var clipped = _desktopAccumulator.EndAccumulation(
                    ScreenOrigin,
                    ScreenElement.RenderSize,
                    viewTransformPoint,
                    panelBounds,
                    ContentPadding,
                    ScaleTranslationDesc.Default);
                Navigate(clipped);
            }
            else
            {
                // Scale is fine here, but the translation may lie outside the centering limits for
                // the new padding. Any side out of range triggers the same re-clip.
                var limit = ScaleTranslationAccumulator.GetCenteringTranslationLimit(transform.ToMatrix(), ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                if (transform.Translation.X > limit.Right ||
                    transform.Translation.X < limit.Left ||
                    transform.Translation.Y > limit.Bottom ||
                    transform.Translation.Y < limit.Top)
                {
                    SeekToEnd();
                    _desktopAccumulator.BeginAccumulation(transform);
                    var viewTransformPoint = TransformToVisual(ScreenElement).TransformPoint(new Point(
                        ActualWidth / 2,
                        ActualHeight / 2));
                    var clipped = _desktopAccumulator.EndAccumulation(
                        ScreenOrigin,
                        ScreenElement.RenderSize,
                        viewTransformPoint,
                        panelBounds,
                        ContentPadding,
                        ScaleTranslationDesc.Default);
                    Navigate(clipped);
                }
            }
        }

        private bool _isTextInputing;

        /// <summary>
        /// Both the template and non-empty bounds are needed. Without them the flag stays unapplied
        /// until a later size or source change.
        /// </summary>
        private void OnIsTextInputingChanged()
        {
            if (!IsControlAvailable)
            {
                return;
            }

            var panelBounds = PanelBounds;
            if (panelBounds.IsEmpty)
            {
                return;
            }

            if (IsTextInputing)
            {
                BeginTextInputing(panelBounds);
            }
            else
            {
                EndTextInputing(panelBounds);
            }
        }

        /// <summary>
        /// Does nothing unless text input was actually applied. When there is no source or it is
        /// not active, the view returns to identity.
        /// </summary>
        private void EndTextInputing(Rect panelBounds)
        {
            if (!_isTextInputing)
            {
                return;
            }

            _isTextInputing = false;

            var viewSource = Source as IDXViewSource;
            if (viewSource == null || !viewSource.IsActive)
            {
                ResetZoom();
                return;
            }

            var allowedMinScale = ScaleTranslationAccumulator.GetMinScale(ScreenElement.RenderSize, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
            var transform = _lastTransform;

            // Note: 最小限でないなら、移動範囲から外れているので、画面内に収まるように変形し直す。
            if (transform.ScaleX < allowedMinScale || transform.ScaleY < allowedMinScale)
            {
                SeekToEnd();
                // Accumulation starts from identity rather than the current transform, so leaving
                // text input restores the unzoomed view, clipped to the current bounds.
                _desktopAccumulator.BeginAccumulation(new ScaleTranslation(1, 1, new Point(0, 0)));
                var viewTransformPoint = TransformToVisual(ScreenElement).TransformPoint(new Point(
                        ActualWidth / 2,
                        ActualHeight / 2));
                var clipped = _desktopAccumulator.EndAccumulation(
                    ScreenOrigin,
                    ScreenElement.RenderSize,
                    viewTransformPoint,
                    panelBounds,
                    ContentPadding,
                    ScaleTranslationDesc.Default);
                Navigate(clipped);
            }
        }

        /// <summary>
        /// Idempotent. A second call while text input is applied does not minimize again.
        /// </summary>
        private void BeginTextInputing(Rect panelBounds)
        {
            if (_isTextInputing)
            {
                return;
            }

            Minimize(panelBounds);

            _isTextInputing = true;
        }

        /// <summary>
        /// Accumulates from the minimum scale with zero translation and clips that around the
        /// control's center. The result is animated, so the whole content fits the padded area.
        /// </summary>
        private void Minimize(Rect panelBounds)
        {
            SeekToEnd();

            var minScale = ScaleTranslationAccumulator.GetMinScale(ScreenElement.RenderSize, panelBounds, ContentPadding, ScaleTranslationDesc.Default);
            _desktopAccumulator.BeginAccumulation(new ScaleTranslation(minScale, minScale, new Point(0, 0)));
            var viewTransformPoint = TransformToVisual(ScreenElement).TransformPoint(new Point(
                    ActualWidth / 2,
                    ActualHeight / 2));
            var clipped = _desktopAccumulator.EndAccumulation(
                    ScreenOrigin,
                    ScreenElement.RenderSize,
                    viewTransformPoint,
                    panelBounds,
                    ContentPadding,
                    ScaleTranslationDesc.Default);

            Navigate(clipped);
        }

        private void OnNarrationFileChanged(object sender, EventArgs e)
        {
            var source = Source as IDXViewSource;
            if (source == null)
            {
                return;
            }

            // While the source is unloaded there is nothing to update. The next full load reads
            // the current narration anyway.
            if (IsUnloaded)
            {
                return;
            }

            if (IsLoaded && _viewLayerProvider != null)
            {
                // For loaded content, only the narration is reloaded, under the same concurrency
                // limit as full loads. The loader is given UnloadSource as its unload action, just
                // like a full load.
                _previewLoader = new AsyncLoader(
                    async cancellationToken =>
                    {
                        using (var concurrencyToken = _loadingContext.GetToken())
                        using (await ConcurrentRestrictor.WaitAsync(concurrencyToken.Semaphore, cancellationToken))
                        {
                            await _viewLayerProvider.UpdateNarrationAsync(cancellationToken);
                        }
                    },
                    UnloadSource,
                    ex =>
                    {
                        Log.Warn(ex);
                    },
                    this);
                _previewLoader.Load();
            }
            else
            {
                // While still loading or after a failure, the load is restarted from scratch so
                // the new narration is picked up.
                EndPreview();
                BeginPreview(source);
            }
        }

        /// <summary>
        /// Runs inside the AsyncLoader. The order is: throttle, validate, prepare layers, wait
        /// until the source is Active, show the layers, then report completion. Cancellation is
        /// checked before each visible step.
        /// </summary>
        private async Task LoadSourceAsync(IDXViewSource source, CancellationToken cancellationToken)
        {
            using (var concurrencyToken = _loadingContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(concurrencyToken.Semaphore, cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A NaN, infinite or zero content size makes the load fail with
                // InvalidDataException before any layer is prepared.
                if (source.ContentSize.Width.IsNaNOrInfinityOrZero() || source.ContentSize.Height.IsNaNOrInfinityOrZero())
                {
                    throw new InvalidDataException();
                }

                // The Detachable is published in _showProgressScope for the duration of the load,
                // so SyncViewSourceState can attach or drop progress as the source changes state.
                using (var showProgressScope = new Detachable<IDisposable>())
                {
                    _showProgressScope = showProgressScope;
                    try
                    {
                        // Note: 読込開始を通知
                        if (source.IsActive)
                        {
                            // Only a source that is already Active is told here that loading
                            // started. A Standby source is told later, by SyncViewSourceState's
                            // Active branch.
                            source.NotifyViewSourceLoadingStarted();
                            showProgressScope.Attach(source.ShowProgressState.BeginProcessing());
                        }

                        await PrepareLayersAsync(source, cancellationToken);

                        // Note: ロード直後はアクティブでないことがある。
                        cancellationToken.ThrowIfCancellationRequested();
                        // Blocks until SyncViewSourceState opens the event. Cancelling the token
                        // also ends the wait.
                        await _activeEvent.WaitAsync(cancellationToken);

                        // Note: 表示の切り替え前にキャンセルを確認する。
                        cancellationToken.ThrowIfCancellationRequested();

                        // Layers reach the panel only after the cancellation check, so a cancelled
                        // load never swaps its layers in.
                        ActivateLayers();

                        source.NotifyViewSourceLoadingCompleted();
                    }
                    finally
                    {
                        // Cleared in finally, so progress handling stops even when the load fails
                        // or is cancelled.
                        _showProgressScope = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reads _previewLoader.SessionId at the start, so it must run while _previewLoader is the
        /// loader that started it.
        /// </summary>
        private async Task PrepareLayersAsync(IDXViewSource source, CancellationToken cancellationToken)
        {
            var loadSessionId = _previewLoader.SessionId;
            var transferProgress = new TransferProgress(new Progress<AmountOfDataTransferred>(entry =>
                {
                    // Reports from a load that has since been replaced or ended carry an old
                    // session id and are ignored.
                    if (_previewLoader == null || _previewLoader.SessionId != loadSessionId)
                    {
                        return;
                    }

                    // Progress that arrives after the step has left Loading is dropped, so it
                    // cannot revive the download indicator.
                    if (LoadingStep != LoadingStep.Loading)
                    {
                        return;
                    }

                    IsDownloading = true;
                    DownloadPercentage = entry.Percentage;
                }));

            try
            {
                // The provider is stored before SetupAsync, so it stays in the field for
                // UnloadSource even if setup fails.
                _viewLayerProvider = await source.PrepareAsync(cancellationToken, transferProgress);

                cancellationToken.ThrowIfCancellationRequested();
                // Setup receives resources taken from the render panel and this control's
                // FontFamily.
                await _viewLayerProvider.SetupAsync(RenderPanel.TakeResources(), FontFamily, cancellationToken);

                RenderPanel.VideoSupporting = _viewLayerProvider.UseVideo;
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the download flag never
                // outlives this step.
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Starts a full load only after the control has loaded, outside the designer, and when no
        /// load is running or finished. Stale dirty flags are dropped first.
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

            // Note: 読込中・読込済みなら何もしない。
            if (IsLoading || IsLoaded)
            {
                return;
            }

            // Note: 前のLoadActionが未実行の状態の場合に再読込する可能性があるので、先にクリアしておく。
            _contentDrawnDirtyState.ClearDirty();
            _annotationDrawnDirtyState.ClearDirty();

            // UnloadSource is the unload action, and failures are only logged. The control is
            // passed as the loading-state target, which receives the Notify* calls.
            _previewLoader = new AsyncLoader(
                cancellationToken => LoadSourceAsync(source, cancellationToken),
                UnloadSource,
                ex =>
                {
                    Log.Warn(ex);
                },
                this);
            _previewLoader.Load();
        }

        /// <summary>
        /// Unloads and forgets the loader, then clears both dirty flags, so no unsaved-change state
        /// survives a source change or reset.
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

        private void UnbindPlayer(DXPlayer player)
        {
            // Note: クリアすることで、Sourceから参照されるCommandが参照されなくなり、
            // プレビュー画面が不要になったSourceをすぐに解放できる。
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
            player.SafeClearValue(DXPlayer.NarrationVolumeProperty);
            player.SafeClearValue(DXPlayer.IsNarrationMutedProperty);
            player.SafeClearValue(DXPlayer.LimitPlayRangeProperty);

            // Set after the bindings are cleared so the player stops. A binding still in place
            // would overwrite it again.
            player.IsPlaying = false;
        }

        /// <summary>
        /// PlayEndedCommand, IsPlaying, IsSeeking and LimitPlayRange flow one way into the player.
        /// The rest are two-way, so the player writes duration, position, volume, mute and audio
        /// state back here.
        /// </summary>
        private void BindPlayer(DXPlayer player)
        {
            BindingOperations.SetBinding(
                player,
                DXPlayer.PlayEndedCommandProperty,
                new Binding { Source = this, Path = new PropertyPath("PlayEndedCommand") });
            BindingOperations.SetBinding(
                player,
                DXPlayer.IsPlayEndedProperty,
                new Binding { Source = this, Path = new PropertyPath("IsPlayEnded"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.IsPlayingProperty,
                new Binding { Source = this, Path = new PropertyPath("IsPlaying") });
            BindingOperations.SetBinding(
                player,
                DXPlayer.DurationSecondsProperty,
                new Binding { Source = this, Path = new PropertyPath("DurationSeconds"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.CurrentSecondsProperty,
                new Binding { Source = this, Path = new PropertyPath("CurrentSeconds"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.VolumeProperty,
                new Binding { Source = this, Path = new PropertyPath("Volume"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.IsMutedProperty,
                new Binding { Source = this, Path = new PropertyPath("IsMuted"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.IsSystemMutedProperty,
                new Binding { Source = this, Path = new PropertyPath("IsSystemMuted"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.NarrationVolumeProperty,
                new Binding { Source = this, Path = new PropertyPath("NarrationVolume"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.IsNarrationMutedProperty,
                new Binding { Source = this, Path = new PropertyPath("IsNarrationMuted"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.IsSeekingProperty,
                new Binding { Source = this, Path = new PropertyPath("IsSeeking") });
            BindingOperations.SetBinding(
                player,
                DXPlayer.HasAudioProperty,
                new Binding { Source = this, Path = new PropertyPath("HasAudio"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(
                player,
                DXPlayer.LimitPlayRangeProperty,
                new Binding { Source = this, Path = new PropertyPath("LimitPlayRange") });
        }

        /// <summary>
        /// Removes the two bindings that BindTextLayer sets.
        /// </summary>
        private void UnbindTextLayer(DXTextLayer textLayer)
        {
            textLayer.SafeClearValue(DXTextLayer.IsVisibleProperty);
            textLayer.SafeClearValue(DXTextLayer.ShowOnlyTextPlaceholderProperty);
        }

        private void BindTextLayer(DXTextLayer textLayer)
        {
            BindingOperations.SetBinding(
                textLayer,
                DXTextLayer.ShowOnlyTextPlaceholderProperty,
                new Binding { Source = this, Path = new PropertyPath("IsTextPlaceholderMode") });
            BindingOperations.SetBinding(
                textLayer,
                DXTextLayer.IsVisibleProperty,
                new Binding { Source = this, Path = new PropertyPath("IsVisibleTextLayer") });
        }

        /// <summary>
        /// Restores an empty state. Every slot gets a placeholder built with true, while
        /// ActivateLayers uses false for missing layers. The panel is hidden and the provider is
        /// unbound and disposed. Then the view is either minimized for text input or reset to
        /// identity.
        /// </summary>
        private void UnloadSource()
        {
            if (RenderPanel != null)
            {
                RenderPanel.SwapLayer(_annotationDrawnLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(_contentDrawnLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(_backgroundLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(_iconLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(_backTextLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.SwapLayer(_foreTextLayerToken, new DXPlaceholderLayer(true));
                RenderPanel.Visibility = Visibility.Collapsed;
            }

            // Bindings set by ActivateLayers and BindPlayer are cleared before Dispose, so the
            // provider's layers keep no bindings to this control.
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

            // With empty bounds, neither minimizing nor resetting happens. The previous transform
            // stays until a later size or source change.
            if (IsTextInputing)
            {
                var panelBounds = PanelBounds;
                if (panelBounds.IsEmpty)
                {
                    return;
                }

                Minimize(panelBounds);
            }
            else
            {
                ResetZoom();
            }
        }

        /// <summary>
        /// Fills all six slots, with the provider's layer where it has one and a placeholder
        /// otherwise, so no slot keeps a layer from an earlier source. The command state is
        /// refreshed before the panel becomes visible.
        /// </summary>
        private void ActivateLayers()
        {
            if (_viewLayerProvider == null)
            {
                return;
            }

            if (_viewLayerProvider.AnnotationDrawnLayer != null)
            {
                // Hiding the annotation layer through IsVisibleAnnotationDrawnLayer sets
                // IsDrawSuspending on it through the inverter.
                BindingOperations.SetBinding(
                    _viewLayerProvider.AnnotationDrawnLayer,
                    DXInkLayer.IsDrawSuspendingProperty,
                    new Binding { Source = this, Path = new PropertyPath("IsVisibleAnnotationDrawnLayer"), Converter = new BooleanInverter() });
                _viewLayerProvider.AnnotationDrawnLayer.StateChanged += AnnotationDrawnLayerStateChanged;
                RenderPanel.SwapLayer(_annotationDrawnLayerToken, _viewLayerProvider.AnnotationDrawnLayer);
            }
            else
            {
                RenderPanel.SwapLayer(_annotationDrawnLayerToken, new DXPlaceholderLayer(false));
            }

            if (_viewLayerProvider.BackTextLayer != null)
            {
                BindTextLayer(_viewLayerProvider.BackTextLayer);
                RenderPanel.SwapLayer(_backTextLayerToken, _viewLayerProvider.BackTextLayer);
            }
            else
            {
                RenderPanel.SwapLayer(_backTextLayerToken, new DXPlaceholderLayer(false));
            }

            if (_viewLayerProvider.ForeTextLayer != null)
            {
                BindTextLayer(_viewLayerProvider.ForeTextLayer);
                RenderPanel.SwapLayer(_foreTextLayerToken, _viewLayerProvider.ForeTextLayer);
            }
            else
            {
                RenderPanel.SwapLayer(_foreTextLayerToken, new DXPlaceholderLayer(false));
            }

            if (_viewLayerProvider.ContentDrawnLayer != null)
            {
                BindingOperations.SetBinding(
                    _viewLayerProvider.ContentDrawnLayer,
                    DXInkLayer.IsDrawSuspendingProperty,
                    new Binding { Source = this, Path = new PropertyPath("IsVisibleContentDrawnLayer"), Converter = new BooleanInverter() });
                _viewLayerProvider.ContentDrawnLayer.StateChanged += ContentDrawnLayerStateChanged;
                RenderPanel.SwapLayer(_contentDrawnLayerToken, _viewLayerProvider.ContentDrawnLayer);
            }
            else
            {
                RenderPanel.SwapLayer(_contentDrawnLayerToken, new DXPlaceholderLayer(false));
            }

            if (_viewLayerProvider.IconLayer != null)
            {
                RenderPanel.SwapLayer(_iconLayerToken, _viewLayerProvider.IconLayer);
            }
            else
            {
                RenderPanel.SwapLayer(_iconLayerToken, new DXPlaceholderLayer(false));
            }

            if (_viewLayerProvider.BackgroundLayer != null)
            {
                BindPlayer(_viewLayerProvider.BackgroundLayer);
                RenderPanel.SwapLayer(_backgroundLayerToken, _viewLayerProvider.BackgroundLayer);
            }
            else
            {
                RenderPanel.SwapLayer(_backgroundLayerToken, new DXPlaceholderLayer(false));
            }

            // Undo, redo and erase availability depends on the freshly loaded layers, so the
            // commands re-query it here.
            UpdateCanExecuteState();

            RenderPanel.Visibility = Visibility.Visible;
        }

        private void AnnotationDrawnLayerStateChanged(object sender, object args)
        {
            UpdateCanExecuteState();
        }

        private void ContentDrawnLayerStateChanged(object sender, object args)
        {
            UpdateCanExecuteState();
        }

        /// <summary>
        /// Raised together, because all three commands depend on the same draw state, target and
        /// layer state.
        /// </summary>
        private void UpdateCanExecuteState()                                                                        { _undoStrokesCommand.RaiseCanExecuteChanged(); _redoStrokesCommand.RaiseCanExecuteChanged(); _eraseStrokesCommand.RaiseCanExecuteChanged(); }

        /// <summary>
        /// Comparing with true turns a missing layer into false. CanRedoStrokes and CanEraseStrokes
        /// use the same pattern.
        /// </summary>
        public bool CanUndoStrokes
        {
            get
            {
                return IsDrawEnabled && ActiveDrawnLayer?.CanUndo == true;
            }
        }

        /// <summary>
        /// Undoes on the layer that DrawTarget currently selects, marks that target dirty and
        /// notifies the source.
        /// </summary>
        public void UndoStrokes()
        {
            if (!IsDrawEnabled)
            {
                return;
            }

            var layer = ActiveDrawnLayer;
            if (layer == null)
            {
                return;
            }

            layer.Undo();
            ActiveDrawnDirtyState.SetDirty();
            NotifyDrawnChanged();
        }

        public bool CanRedoStrokes
        {
            get
            {
                return IsDrawEnabled && ActiveDrawnLayer?.CanRedo == true;
            }
        }

        public void RedoStrokes()
        {
            if (!IsDrawEnabled)
            {
                return;
            }

            var layer = ActiveDrawnLayer;
            if (layer == null)
            {
                return;
            }

            layer.Redo();
            ActiveDrawnDirtyState.SetDirty();
            NotifyDrawnChanged();
        }

        public bool CanEraseStrokes
        {
            get
            {
                return IsDrawEnabled && ActiveDrawnLayer?.CanErase == true;
            }
        }

        /// <summary>
        /// The layer is taken before awaiting the source's confirmation. Only a confirmed result
        /// erases it and marks it dirty.
        /// </summary>
        public async Task EraseStrokesAsync()
        {
            if (!IsDrawEnabled)
            {
                return;
            }

            var layer = ActiveDrawnLayer;
            if (layer == null)
            {
                return;
            }

            var viewSource = Source as IDXViewSource;
            if (viewSource == null)
            {
                return;
            }

            if ((await viewSource.ConfirmEraseAllStrokesAsync()))
            {
                layer.Erase();
                ActiveDrawnDirtyState.SetDirty();
                NotifyDrawnChanged();
            }
        }

        /// <summary>
        /// Any target other than Annotation reads the content dirty state, matching the fallback in
        /// ActiveDrawnDirtyState.
        /// </summary>
        public bool IsDrawnDirty(DXDrawTarget target)
        {
            return target == DXDrawTarget.Annotation
                ? AnnotationDrawnDirtyState.IsDirty
                : ContentDrawnDirtyState.IsDirty;
        }

        public void ClearDrawnDirty(DXDrawTarget target)
        {
            if (target == DXDrawTarget.Annotation)
            {
                AnnotationDrawnDirtyState.ClearDirty();
            }
            else
            {
                ContentDrawnDirtyState.ClearDirty();
            }
        }

        /// <summary>
        /// Like IsDrawnDirty, anything but Annotation saves the content layer.
        /// </summary>
        public IInkObjectDataSet SaveDrawnData(DXDrawTarget target)
        {
            return target == DXDrawTarget.Annotation ? SaveAnnotationDrawnData() : SaveContentDrawnData();
        }

        private DirtyState ContentDrawnDirtyState
        {
            get
            {
                return _contentDrawnDirtyState;
            }
        }

        /// <summary>
        /// Saving before the step is Loaded throws InvalidOperationException.
        /// </summary>
        private IInkObjectDataSet SaveContentDrawnData()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException();
            }

            return _viewLayerProvider.ContentDrawnLayer.Save();
        }

        private DirtyState AnnotationDrawnDirtyState
        {
            get
            {
                return _annotationDrawnDirtyState;
            }
        }

        private IInkObjectDataSet SaveAnnotationDrawnData()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException();
            }

            // A loaded source without an annotation layer cannot save annotations, so
            // NotSupportedException is thrown.
            if (_viewLayerProvider.AnnotationDrawnLayer == null)
            {
                throw new NotSupportedException();
            }

            return _viewLayerProvider.AnnotationDrawnLayer.Save();
        }

        /// <summary>
        /// Animates back to identity. It does nothing when the control is not ready or the view is
        /// already at identity.
        /// </summary>
        private void ResetZoom()
        {
            if (!IsControlAvailable)
            {
                return;
            }

            if (_lastTransform == ScaleTranslation.Identity)
            {
                return;
            }

            Navigate(ScaleTranslation.Identity);
        }

        #region 移動検出処理

        /// <summary>
        /// Acts only during a manipulation, including its inertia. Clearing the recognizer stops
        /// further deltas from being applied.
        /// </summary>
        private void EndManipulation()
        {
            if (_pointerGestureRecognizer.CurrentGesture != Gesture.Manipulation)
            {
                return;
            }

            SeekToEnd();
            _pointerGestureRecognizer.Clear();
        }

        #endregion

        #region ストロークのスムージング処理

        /// <summary>
        /// Tells the smoother whether the points come from a pen.
        /// </summary>
        private IEnumerable<SimplePointerPoint> FilterPoints(PointerDeviceType deviceType, IList<PointerPoint> intermediatePoints)
        {
            return _strokeSmoother.Filter(intermediatePoints, deviceType == PointerDeviceType.Pen);
        }

        #endregion

        #region ストロークの描画処理

        /// <summary>
        /// Measures how far one vertical window pixel reaches in ScreenElement coordinates. For
        /// example, when the element is rendered at twice its size, one pixel spans 0.5 local
        /// units, so the threshold is 0.5. Without an inverse transform the threshold stays 1.
        /// </summary>
        private float GetStrokeThreshold()
        {
            var pushPixels = 1.0;
            var inverted = ScreenElement.TransformToVisual(null)?.Inverse;
            if (inverted != null)
            {
                var currentPoint = inverted.TransformPoint(new Point(0, 0));
                pushPixels = Math.Abs(inverted.TransformPoint(new Point(0, pushPixels)).Y - currentPoint.Y);
            }

            return (float)pushPixels;
        }

        /// <summary>
        /// Starts a stroke on the active layer and records the layer, target and dirty state the
        /// stroke will finish on. It returns false when there is no layer, the tool is None or the
        /// tool is not recognized.
        /// </summary>
        private bool TryBeginStroke(PointerRoutedEventArgs e)
        {
            var layer = ActiveDrawnLayer;
            if (layer == null)
            {
                return false;
            }

            if (ActiveDrawingTool == DrawingTool.None)
            {
                return false;
            }

            _strokeThresholdPixels = GetStrokeThreshold();

            // A pen's eraser tip or barrel button overrides the chosen tool and always starts an
            // eraser stroke.
            if (e.Pointer.PointerDeviceType == PointerDeviceType.Pen)
            {
                var point = e.GetCurrentPoint(null);
                if (point.Properties.IsEraser || point.Properties.IsBarrelButtonPressed)
                {
                    // The eraser width is divided by the current zoom. For example, EraserWidth 20
                    // at ScaleX 2 becomes 10.
                    layer.BeginEraserStroke((float)(EraserWidth / _lastTransform.ScaleX));
                    _drawingLayer = layer;
                    _drawingTarget = DrawTarget;
                    _drawingDirtyState = ActiveDrawnDirtyState;

                    return true;
                }
            }

            switch (ActiveDrawingTool)
            {
                case DrawingTool.Eraser:
                    layer.BeginEraserStroke((float)(EraserWidth / _lastTransform.ScaleX));
                    _drawingLayer = layer;
                    _drawingTarget = DrawTarget;
                    _drawingDirtyState = ActiveDrawnDirtyState;
                    break;

                case DrawingTool.Pencil:
                    layer.BeginPencilStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                    _drawingLayer = layer;
                    _drawingTarget = DrawTarget;
                    _drawingDirtyState = ActiveDrawnDirtyState;
                    break;

                case DrawingTool.Highlighter:
                    layer.BeginHighliterStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                    _drawingLayer = layer;
                    _drawingTarget = DrawTarget;
                    _drawingDirtyState = ActiveDrawnDirtyState;
                    break;

                case DrawingTool.Pen:
                    layer.BeginPenStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                    _drawingLayer = layer;
                    _drawingTarget = DrawTarget;
                    _drawingDirtyState = ActiveDrawnDirtyState;
                    break;

                case DrawingTool.Brush:
                    layer.BeginBrushStroke(ActiveDrawingColor, (float)ActiveDrawingWidth);
                    _drawingLayer = layer;
                    _drawingTarget = DrawTarget;
                    _drawingDirtyState = ActiveDrawnDirtyState;
                    break;
                    
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A pointer still needs its stroke decision in two cases. It is the only pointer while no
        /// gesture has started, or a Pending gesture has not been detected yet and this pointer is
        /// part of it.
        /// </summary>
        private bool IsStrokePending(uint pointerId)
        {
            // Note: 伝播未判定のポインターならストロークの伝播判定が必要。
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.None &&
                _pointerGestureRecognizer.PointerCount == 1 &&
                _pointerGestureRecognizer.Pointers.Any(entry => entry.PointerId == pointerId))
            {
                return true;
            }

            // Note: 伝播未判定のポインターが残っているならストロークの伝播判定が必要。
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.Pending &&
                !_pointerGestureRecognizer.IsDetected &&
                _pointerGestureRecognizer.Pointers.Any(entry => entry.PointerId == pointerId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for a pointer in a Pending gesture that has been detected, meaning its stroke
        /// has begun.
        /// </summary>
        private bool IsStrokeBegun(uint pointerId)
        {
            // Note: ストローク描画中のポインターならストローク描画中の処理が必要。
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.Pending &&
                _pointerGestureRecognizer.IsDetected &&
                _pointerGestureRecognizer.Pointers.Any(entry => entry.PointerId == pointerId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Releasing a pointer whose stroke was never started still draws it. Its buffered points
        /// become a complete stroke, which turns a tap into a dot. A stroke already in progress
        /// gets its converged tail. In both cases the drawing state is cleared and the recognizer
        /// drops the pointer.
        /// </summary>
        private void HandlePointerUp(PointerRoutedEventArgs e)
        {
            if (IsStrokePending(e.Pointer.PointerId))
            {
                var pointer = _pointerGestureRecognizer.Pointers.FirstOrDefault(entry => entry.PointerId == e.Pointer.PointerId);
                if (pointer != null)
                {
                    if (TryBeginStroke(e))
                    {
                        // The buffered points are filtered first, and then the smoother's
                        // remaining points are added, so the short stroke is drawn in full before
                        // it ends.
                        var points = _pointerGestureRecognizer.PopPendingPoints(e.Pointer.PointerId);
                        _strokeSmoother.Reset();
                        _drawingLayer.AddStrokePoints(FilterPoints(pointer.PointerDeviceType, points), _strokeThresholdPixels);
                        _drawingLayer.AddStrokePoints(_strokeSmoother.Converge(), _strokeThresholdPixels);
                        _drawingLayer.EndStroke();
                        _drawingDirtyState.SetDirty();
                        NotifyDrawnChanged();
                    }

                    // The pointer capture is released whether or not a stroke could begin.
                    ReleasePointerCapture(pointer);
                }
            }
            else if (IsStrokeBegun(e.Pointer.PointerId))
            {
                var pointer = _pointerGestureRecognizer.Pointers.FirstOrDefault(entry => entry.PointerId == e.Pointer.PointerId);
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

            // Cleared for every release, including pointers that never drew, so a stale layer is
            // never reused by the next stroke.
            _drawingLayer = null;
            _drawingDirtyState = null;
            _pointerGestureRecognizer.HandlePointerReleased(e.Pointer.PointerId);
        }

        /// <summary>
        /// The window-level variant. It has no event args, so it only finishes strokes already
        /// begun and ignores pending pointers.
        /// </summary>
        private void HandlePointerUp(uint pointerId)
        {
            // Note: 描画中でないポインターは無視する
            if (IsStrokeBegun(pointerId))
            {
                var pointer = _pointerGestureRecognizer.Pointers.FirstOrDefault(entry => entry.PointerId == pointerId);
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

        #endregion

        #region 操作ハンドラー

        /// <summary>
        /// Decides how a press is handled: it joins an ongoing manipulation, is swallowed during a
        /// pending stroke, or starts either stroke detection or a manipulation. Handled, read-only
        /// and designer presses are left alone.
        /// </summary>
        protected override void OnPointerPressed(PointerRoutedEventArgs e)
        {
            base.OnPointerPressed(e);

            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (e.Handled)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            SeekToEnd();

            // A press during inertia drops the inertial manipulation and is then treated as a
            // fresh press. A press during a live manipulation joins it as another pointer.
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.Manipulation)
            {
                // Note: Inertiaなら既存のManipulationの採用をクリア
                if (_pointerGestureRecognizer.IsInertia)
                {
                    _pointerGestureRecognizer.Clear();
                }
                else
                {
                    _pointerGestureRecognizer.HandlePointerPressedAsManipulation(ScreenElement, e);
                    e.Handled = true;
                    return;
                }
            }
            else if (_pointerGestureRecognizer.CurrentGesture == Gesture.Pending)
            {
                // While a stroke decision is pending, further presses are consumed so they cannot
                // start anything else.
                e.Handled = true;
                return;
            }

            // When there is nothing to draw on, no tool, drawing disabled or trajectory mode, the
            // press can only pan or zoom.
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

        /// <summary>
        /// Updates the recognizer first, then handles only pointers of a Pending gesture. The first
        /// move of a pending pointer begins the stroke, captures the pointer and flushes its
        /// buffered points. Later moves add intermediate points.
        /// </summary>
        protected override void OnPointerMoved(PointerRoutedEventArgs e)
        {
            base.OnPointerMoved(e);

            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (e.Handled)
            {
                return;
            }

            // Every move reaches the recognizer, even for pointers this method then ignores, so
            // its pointer state stays current.
            _pointerGestureRecognizer.HandlePointerMoved(e);

            // Note: 描画判定中のポインタ以外は無視する。
            if (_pointerGestureRecognizer.CurrentGesture != Gesture.Pending || _pointerGestureRecognizer.Pointers.All(entry => entry.PointerId != e.Pointer.PointerId))
            {
                return;
            }

            // Trigger is called only when a stroke could begin. If TryBeginStroke fails, the
            // pointer stays pending and is retried on its next move.
            if (!_pointerGestureRecognizer.IsDetected)
            {
                if (TryBeginStroke(e))
                {
                    _pointerGestureRecognizer.Trigger();
                    _strokeSmoother.Reset();
                    CapturePointer(e.Pointer);
                    var points = _pointerGestureRecognizer.PopPendingPoints(e.Pointer.PointerId);
                    if (_drawingLayer.AddStrokePoints(FilterPoints(e.Pointer.PointerDeviceType, points), _strokeThresholdPixels) > 0)
                    {
                        NotifyDrawnChanged();
                    }
                }
            }
            else
            {
                // NotifyDrawnChanged is called only when points were actually added. A null
                // _drawingLayer yields null, which compares as not greater than 0.
                if (_drawingLayer?.AddStrokePoints(FilterPoints(e.Pointer.PointerDeviceType, e.GetIntermediatePoints(ScreenElement)), _strokeThresholdPixels) > 0)
                {
                    NotifyDrawnChanged();
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Release, cancel and capture loss all finish the pointer the same way through
        /// HandlePointerUp.
        /// </summary>
        protected override void OnPointerReleased(PointerRoutedEventArgs e)
        {
            base.OnPointerReleased(e);

            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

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

        protected override void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            base.OnPointerCaptureLost(e);

            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            HandlePointerUp(e);
        }

        /// <summary>
        /// Zooms around the pointer by 30 percent per wheel notch, clipped to the bounds, and
        /// animates the change. A pending stroke or running manipulation is ended first.
        /// </summary>
        protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
        {
            base.OnPointerWheelChanged(e);

            if (e.Handled)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            var panelBounds = PanelBounds;
            if (panelBounds.IsEmpty)
            {
                return;
            }

            switch (_pointerGestureRecognizer.CurrentGesture)
            {
                case Gesture.Pending:
                    _pointerGestureRecognizer.Clear();
                    break;

                case Gesture.Manipulation:
                    EndManipulation();
                    break;
            }

            _desktopAccumulator.BeginAccumulation(_lastTransform);
            var currentPoint = e.GetCurrentPoint(ScreenElement);

            // Integer division counts whole notches. A delta of 120 gives a factor of 1.3, and
            // -240 gives 1 / 1.6 = 0.625. A delta of 60 gives 0 notches and a factor of 1.0.
            var rawMouseWheelDelta = currentPoint.Properties.MouseWheelDelta / 120;
            var mouseWheelScaleFactor = 1.0 + 0.3 * Math.Abs(rawMouseWheelDelta);
            if (rawMouseWheelDelta < 0)
            {
                mouseWheelScaleFactor = 1 / mouseWheelScaleFactor;
            }

            // Accumulates the scale about the pointer position with no translation, then clips it
            // against the padded panel bounds.
            _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, currentPoint.Position, mouseWheelScaleFactor, new Point(0, 0), ScaleTranslationDesc.Default);
            ScaleTranslation clippedTransform = _desktopAccumulator.EndAccumulation(ScreenOrigin, ScreenElement.RenderSize, currentPoint.Position, panelBounds, ContentPadding, ScaleTranslationDesc.Default);

            Navigate(clippedTransform);

            e.Handled = true;
        }

        /// <summary>
        /// Records the scale at the start so OnManipulationCompleted can tell whether the view was
        /// already at or below 1 before a pinch-out.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs e)
        {
            IsManipulationHandled = false;
            _preManipulationScaleY = _lastTransform.ScaleY;

            base.OnManipulationStarting(e);
        }

        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingRoutedEventArgs e)
        {
            IsManipulationHandled = false;
            base.OnManipulationInertiaStarting(e);
        }

        /// <summary>
        /// Applies manipulation deltas as pan and zoom, but only for gestures the recognizer
        /// classified as Manipulation and with at most two pointers. Inertia near a limit is slowed
        /// or completed, and LimitManipulation adds horizontal rail handling.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            IsManipulationHandled = false;

            base.OnManipulationDelta(e);

            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (e.Handled)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            var panelBounds = PanelBounds;
            if (panelBounds.IsEmpty)
            {
                return;
            }

            // Deltas without a container cannot be mapped into ScreenElement coordinates.
            if (e.Container == null)
            {
                return;
            }

            // Note: Gestureが自身で生成しているManipulationイベントを避け、Manipulationのみ対象とする。
            if (_pointerGestureRecognizer.CurrentGesture == Gesture.None)
            {
                // With no gesture, the event is consumed without moving the view.
                e.Handled = true;
                return;
            }

            // Note: Manipulation以外のGestureの対象は移動処理しない。
            if (_pointerGestureRecognizer.CurrentGesture != Gesture.Manipulation)
            {
                IsManipulationHandled = true;
                return;
            }

            // Once more than two pointers have taken part, deltas are not applied and are not
            // marked handled either.
            if (_pointerGestureRecognizer.MaxPointerCount > 2)
            {
                return;
            }

            if (IsTrajectoryPointerEnabled && _pointerGestureRecognizer.PointerCount < 2)
            {
                if (_pointerGestureRecognizer.PointerCount != 1 ||
                    _pointerGestureRecognizer.FirstPointerDeviceType != PointerDeviceType.Mouse ||
                    _pointerGestureRecognizer.IsFirstPointerLeftButtonPressed)
                {
                    if (!_pointerGestureRecognizer.IsDetected)
                    {
                        IsManipulationHandled = true;

                        if (e.IsInertial)
                        {
                            // On an axis already at its limit, the inertial delta becomes -0.1
                            // times the overshoot, pulling the view back. Other axes use the raw
                            // delta.
                            var delta = new Point(
                                !_reachLimitH ? e.Delta.Translation.X : _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1,
                                !_reachLimitV ? e.Delta.Translation.Y : _desktopAccumulator.GetOverY(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1);
                            var viewTransformPoint = e.Container.TransformToVisual(ScreenElement).TransformPoint(e.Position);
                            _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, viewTransformPoint, e.Delta.Scale, delta, ScaleTranslationDesc.Default);

                            _reachLimitH = _desktopAccumulator.IsReachedHorizontalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                            _reachLimitV = _desktopAccumulator.IsReachedVerticalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                            if (_reachLimitH && _reachLimitV)
                            {
                                e.Complete();
                            }
                        }

                        return;
                    }
                }
            }

            ManipulationDelta manipulation;
            // The first applied delta starts the accumulation from the committed transform and
            // resets all edge flags. It uses the cumulative change so movement made before
            // detection is not lost.
            if (!_pointerGestureRecognizer.IsDetected)
            {
                _lastExpansion = 0;
                _isHorizontalRailMode = false;
                _isReachedLeftLimit = false;
                _isReachedRightLimit = false;
                _reachLimitH = false;
                _reachLimitV = false;

                _pointerGestureRecognizer.Trigger();
                SeekToEnd();
                _desktopAccumulator.BeginAccumulation(_lastTransform);
                manipulation = e.Cumulative;
            }
            else
            {
                manipulation = e.Delta;
            }

            // The rail branch. While not inertial, it records horizontal overshoot. While
            // inertial, it drops motion that pushes further against a recorded edge.
            if (LimitManipulation)
            {
                if (e.IsInertial)
                {
                    if (_isHorizontalRailMode)
                    {
                        if (_isReachedLeftLimit)
                        {
                            // Note: 張り付く方向への慣性を無視する
                            var velocities = e.Velocities;
                            // With the left limit reached, inertia moving right faster than 1 is
                            // ignored. A velocity of 0.5 would still be applied.
                            if (velocities.Linear.X > 1)
                            {
                                return;
                            }
                        }

                        if (_isReachedRightLimit)
                        {
                            // Note: 張り付く方向への慣性を無視する
                            var velocities = e.Velocities;
                            if (velocities.Linear.X < -1)
                            {
                                return;
                            }
                        }
                    }

                    var delta = new Point(
                        !_reachLimitH ? e.Delta.Translation.X : _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1,
                        !_reachLimitV ? e.Delta.Translation.Y : _desktopAccumulator.GetOverY(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1);
                    var viewTransformPoint = e.Container.TransformToVisual(ScreenElement).TransformPoint(e.Position);
                    _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, viewTransformPoint, e.Delta.Scale, delta, ScaleTranslationDesc.Default);

                    _reachLimitH = _desktopAccumulator.IsReachedHorizontalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                    _reachLimitV = _desktopAccumulator.IsReachedVerticalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                    // Both axes at their limits means there is nothing left to move, so the
                    // inertia is ended.
                    if (_reachLimitH && _reachLimitV)
                    {
                        e.Complete();
                        e.Handled = true;
                        return;
                    }

                    // Report clips the accumulated transform with the same 0.1 factor. Its last
                    // argument is true in this branch and false in the unlimited one.
                    var limited = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, true);
                    Transform(limited);
                    e.Handled = true;
                    return;
                }
                else
                {
                    // Kept for the pinch-out check in OnManipulationCompleted.
                    _lastExpansion = e.Velocities.Expansion;

                    var translation = manipulation.Translation;
                    var viewTransformPoint = e.Container.TransformToVisual(ScreenElement).TransformPoint(e.Position);
                    _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, viewTransformPoint, manipulation.Scale, translation, ScaleTranslationDesc.Default);
                    var overX = _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                    // The 1e-10 margins keep floating-point noise from counting as reaching an
                    // edge.
                    _isReachedLeftLimit = overX > 1e-10;
                    _isReachedRightLimit = overX < -1e-10;
                    if (_isReachedLeftLimit || _isReachedRightLimit)
                    {
                        _isHorizontalRailMode = true;
                        var limitedArgs = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, true);
                        Transform(limitedArgs);
                        return;
                    }
                    else
                    {
                        var limitedArgs = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, true);
                        Transform(limitedArgs);
                        // Inside the limits the delta is applied and also flagged as handled for
                        // IManipulationOverride callers. The edge case above returns without
                        // setting the flag.
                        IsManipulationHandled = true;
                    }
                }
            }
            else
            {
                // Without LimitManipulation, inertial and direct deltas are both applied after
                // clipping. Inertia still eases back and completes at the limits.
                if (e.IsInertial)
                {
                    var delta = new Point(
                        !_reachLimitH ? e.Delta.Translation.X : _desktopAccumulator.GetOverX(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1,
                        !_reachLimitV ? e.Delta.Translation.Y : _desktopAccumulator.GetOverY(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding) * -0.1);
                    var viewTransformPoint = e.Container.TransformToVisual(ScreenElement).TransformPoint(e.Position);
                    _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, viewTransformPoint, e.Delta.Scale, delta, ScaleTranslationDesc.Default);

                    _reachLimitH = _desktopAccumulator.IsReachedHorizontalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                    _reachLimitV = _desktopAccumulator.IsReachedVerticalLimit(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding);
                    if (_reachLimitH && _reachLimitV)
                    {
                        e.Complete();
                        return;
                    }

                    var limited = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, false);
                    Transform(limited);
                    e.Handled = true;
                    return;
                }
                else
                {
                    _lastExpansion = e.Velocities.Expansion;

                    var viewTransformPoint = e.Container.TransformToVisual(ScreenElement).TransformPoint(e.Position);
                    _desktopAccumulator.Accumulate(ScreenOrigin, ScreenElement.RenderSize, viewTransformPoint, manipulation.Scale, manipulation.Translation, ScaleTranslationDesc.Default);
                    var limited = _desktopAccumulator.Report(ScreenOrigin, ScreenElement.RenderSize, panelBounds, ContentPadding, 0.1, false);
                    Transform(limited);
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Ends a manipulation by clipping the accumulated transform and animating to it. The
        /// exception is a pinch-out from scale 1 or below: that runs PinchOutCommand instead when
        /// the command accepts it and is not canceled.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            IsManipulationHandled = false;

            base.OnManipulationCompleted(e);

            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (e.Handled)
            {
                return;
            }

            var viewContainer = e.Container;
            if (viewContainer == null)
            {
                return;
            }

            var bounds = PanelBounds;
            if (bounds.IsEmpty)
            {
                return;
            }

            // Note: Gestureが自身で生成しているManipulationイベントを避け、Manipulationのみ対象とする。
            if (_pointerGestureRecognizer.CurrentGesture != Gesture.Manipulation)
            {
                return;
            }

            // Without an active accumulation, no delta was ever applied, so there is nothing to
            // settle.
            if (_desktopAccumulator.IsActive)
            {
                var viewTransformPoint = viewContainer.TransformToVisual(ScreenElement).TransformPoint(e.Position);
                var clipped = _desktopAccumulator.EndAccumulation(ScreenOrigin, ScreenElement.RenderSize, viewTransformPoint, bounds, ContentPadding, ScaleTranslationDesc.Default);

                // Pinch-out is considered only when neither drawing nor text input is active.
                if (!IsDrawEnabled &&
                    !IsTextInputing)
                {
                    // Note: 等倍以下からの縮小操作なら、ピンチアウトの命令を実行する。
                    if (_preManipulationScaleY <= 1.0000000001 &&
                        (_lastTransform.ScaleY <= 0.6 ||
                         (_lastTransform.ScaleY < 1 && _lastExpansion < -0.5f)))
                    {
                        // The manipulation must have started at scale 1 or below, with 1e-10 of
                        // tolerance. It must then end at 0.6 or less, or below 1 while the fingers
                        // were still closing faster than 0.5.
                        var viewSource = Source as IDXViewSource;
                        if (viewSource != null)
                        {
                            var contentBounds = Math2D.CreateUniformRect(viewSource.ContentSize, ScreenElement.RenderSize);
                            var viewBounds = Math2D.TransformRect(_lastTransform.GetViewMatrix(ScreenOrigin, ScreenElement.RenderSize), contentBounds);
                            // Compares the unzoomed content rectangle with where the current view
                            // puts it, giving the factor that would restore full size.
                            var scaleX = contentBounds.Width / viewBounds.Width;
                            var scaleY = contentBounds.Height / viewBounds.Height;
                            // Solves for the fixed point of that scaling on each axis. For
                            // example, content 1000 wide at x 0 shown 500 wide at x 250 gives
                            // scaleX 2 and pivotX (0 - 250) / (1 - 2) = 250, which normalizes to
                            // 250 / 500 = 0.5.
                            var pivotX = (contentBounds.X - viewBounds.X) / (1 - scaleX);
                            var pivotY = (contentBounds.Y - viewBounds.Y) / (1 - scaleY);
                            if (TryRunPinchOutCommand(scaleX, scaleY, new Point(pivotX / viewBounds.Width, pivotY / viewBounds.Height)))
                            {
                                return;
                            }
                        }
                    }
                }

                // Reached when pinch-out does not apply or the command declines, so the view
                // settles on the clipped transform.
                Navigate(clipped);
            }
        }

        /// <summary>
        /// Returns true only when the command exists, accepts the args, runs and leaves them
        /// uncanceled. Only then does the caller skip its own settling.
        /// </summary>
        private bool TryRunPinchOutCommand(double scaleX, double scaleY, Point pivot)
        {
            if (PinchOutCommand == null)
            {
                return false;
            }

            var args = new DXPinchOutCommandArgs(scaleX, scaleY, pivot);
            if (!PinchOutCommand.CanExecute(args))
            {
                return false;
            }

            PinchOutCommand.Execute(args);

            return !args.IsCanceled;
        }

        /// <summary>
        /// Taps act only while drawing is off. They are tried in order: a hit on a text layer runs
        /// TextTapCommand, a hit inside the content runs ContentTapCommand, and TapCommand runs
        /// last.
        /// </summary>
        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);

            if (e.Handled)
            {
                return;
            }

            if (!IsDrawEnabled)
            {
                var viewTransformPoint = e.GetPosition(ScreenElement);
                // Both text layers are hit-tested with the tap position in ScreenElement
                // coordinates. A hit runs the command only when it accepts a null parameter.
                if (IsTextTapCommandEnabled && TextTapCommand != null)
                {
                    if (((_viewLayerProvider?.BackTextLayer != null) && _viewLayerProvider.BackTextLayer.HitTest(viewTransformPoint)) ||
                        ((_viewLayerProvider?.ForeTextLayer != null) && _viewLayerProvider.ForeTextLayer.HitTest(viewTransformPoint)))
                    {
                        if (TextTapCommand.CanExecute(null))
                        {
                            TextTapCommand.Execute(null);
                            e.Handled = true;
                            return;
                        }
                    }
                }

                // Note: コンテント領域がタップされたら、その命令を呼び出す。
                var panelBounds = PanelBounds;
                if (!panelBounds.IsEmpty && panelBounds.Contains(viewTransformPoint))
                {
                    if (ContentTapCommand != null && ContentTapCommand.CanExecute(null))
                    {
                        ContentTapCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        // A content tap with no runnable command is still consumed. There is no
                        // return here, so TapCommand can still run below.
                        e.Handled = true;
                    }
                }

                if (TapCommand != null &&
                    TapCommand.CanExecute(null))
                {
                    TapCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// While drawing is on, double taps are consumed, so they do not reach handlers above this
        /// control. When drawing is off they pass through.
        /// </summary>
        protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e)
        {
            base.OnDoubleTapped(e);

            if (e.Handled)
            {
                return;
            }

            if (!IsDrawEnabled)
            {
                return;
            }

            e.Handled = true;
        }

        #endregion

        #region  未処理ポインタの掃除

        /// <summary>
        /// A press anywhere in the window stops an inertial manipulation of this control, once
        /// content is loaded.
        /// </summary>
        private void CoreWindow_PointerPressed(CoreWindow sender, PointerEventArgs args)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (!IsLoaded)
            {
                return;
            }

            if (_pointerGestureRecognizer.IsInertia)
            {
                EndManipulation();
            }
        }

        /// <summary>
        /// Errors are logged rather than thrown, because this runs from a window-wide event outside
        /// the control's own routing.
        /// </summary>
        private void CoreWindow_PointerCaptureLost(CoreWindow sender, PointerEventArgs e)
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

        /// <summary>
        /// Finishes a stroke still in progress when its release is seen at window level, and logs
        /// any error instead of letting it escape the window event.
        /// </summary>
        private void CoreWindow_PointerReleased(CoreWindow sender, PointerEventArgs e)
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

        #endregion
    }
}
