/*
 * Declares the public surface of ZoomInOutPanel: the inputs to the zoom geometry, the requested
 * and reported visibility, and values for the template to bind to. A change to IsVisibleContent,
 * an applied template and each arrange all lead into UpdateZoomState. That method acts only once
 * both a template and an arranged size exist. VisibleStateCore holds the progress as an int; each
 * change recomputes IsShown and raises VisibleStateChanged with the current clipping result.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed partial class ZoomInOutPanel : ContentControl
    {
        /// <summary>
        /// Inset from the arranged size that forms the client rectangle; each resulting side is
        /// kept at 1 or more.
        /// </summary>
        public static readonly DependencyProperty ContentPaddingProperty =
            DependencyProperty.Register(
                "ContentPadding",
                typeof(Thickness),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(default(Thickness)));

        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        /// <summary>
        /// When true, visual states change without transitions and each zoom ends at once.
        /// </summary>
        public static readonly DependencyProperty IsAnimationSuspendedProperty =
            DependencyProperty.Register(
                "IsAnimationSuspended",
                typeof(bool),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(false));

        public bool IsAnimationSuspended
        {
            get { return (bool)GetValue(IsAnimationSuspendedProperty); }
            set { SetValue(IsAnimationSuspendedProperty, value); }
        }

        /// <summary>
        /// Typed as object; it is used only when it implements IKnownScreenRect, and otherwise the
        /// default 0.8 pose applies.
        /// </summary>
        public static readonly DependencyProperty OriginRectProperty =
            DependencyProperty.Register(
                "OriginRect",
                typeof(object),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(null));

        public object OriginRect
        {
            get { return GetValue(OriginRectProperty); }
            set { SetValue(OriginRectProperty, value); }
        }

        /// <summary>
        /// When this is rejected as NaN, infinite or near zero, the transforms match whole
        /// rectangles instead of aspect-kept content rectangles.
        /// </summary>
        public static readonly DependencyProperty ContentSizeProperty =
            DependencyProperty.Register(
                "ContentSize",
                typeof(Size),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(Size.Empty));

        public Size ContentSize
        {
            get { return (Size)GetValue(ContentSizeProperty); }
            set { SetValue(ContentSizeProperty, value); }
        }

        public static readonly DependencyProperty IsVisibleContentProperty =
            DependencyProperty.Register(
                "IsVisibleContent",
                typeof(bool),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(false, OnIsVisibleContentPropertyChanged));

        /// <summary>
        /// Objects that are not a ZoomInOutPanel are ignored.
        /// </summary>
        private static void OnIsVisibleContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomInOutPanel)?.OnIsVisibleContentChanged();
        }

        private void OnIsVisibleContentChanged()
        {
            this.UpdateZoomState();
        }

        public bool IsVisibleContent
        {
            get { return (bool)GetValue(IsVisibleContentProperty); }
            set { SetValue(IsVisibleContentProperty, value); }
        }

        /// <summary>
        /// An int copy of VisibleState, set by ShowContent and HideContent when a zoom starts and
        /// when it ends. Each change updates IsShown and raises VisibleStateChanged.
        /// </summary>
        public static readonly DependencyProperty VisibleStateCoreProperty =
            DependencyProperty.Register(
                "VisibleStateCore",
                typeof(int),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(0, OnIsVisibleStateCorePropertyChanged));

        private static void OnIsVisibleStateCorePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomInOutPanel)?.OnVisibleStateCoreChanged();
        }

        /// <summary>
        /// True only in the Shown state, not while Showing.
        /// </summary>
        public static readonly DependencyProperty IsShownProperty =
            DependencyProperty.Register(
                "IsShown",
                typeof(bool),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(false));

        public bool IsShown
        {
            get { return (bool)GetValue(IsShownProperty); }
            private set { SetValue(IsShownProperty, value); }
        }

        /// <summary>
        /// Raised on each VisibleStateCore change, including the step from Showing to Shown. The
        /// arguments carry _isClipped as it was at that moment.
        /// </summary>
        public event EventHandler<VisibleStateChangedEventArgs> VisibleStateChanged;

        /// <summary>
        /// Dependency property callbacks fire only when the value changes, so setting the same
        /// state again raises no event.
        /// </summary>
        private void OnVisibleStateCoreChanged()
        {
            this.IsShown = (this.VisibleState == VisibleState.Shown);

            VisibleStateChanged?.Invoke(this, new VisibleStateChangedEventArgs(_isClipped));
        }

        public int VisibleStateCore
        {
            get { return (int)GetValue(VisibleStateCoreProperty); }
            set { SetValue(VisibleStateCoreProperty, value); }
        }

        public VisibleState VisibleState
        {
            get { return (VisibleState)this.VisibleStateCore; }
        }

        /// <summary>
        /// True after a zoom-out that could not target the origin; cleared when content is shown.
        /// </summary>
        public bool IsClipped
        {
            get { return _isClipped; }
        }

        /// <summary>
        /// Set to Hidden when hiding starts and to Shown when showing starts.
        /// </summary>
        public static readonly DependencyProperty PreviousVisibleStateCoreProperty =
            DependencyProperty.Register(
                "PreviousVisibleStateCore",
                typeof(int),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(0));

        public int PreviousVisibleStateCore
        {
            get { return (int)GetValue(PreviousVisibleStateCoreProperty); }
            private set { SetValue(PreviousVisibleStateCoreProperty, value); }
        }

        /// <summary>
        /// 1.0 when hiding starts and 0.0 when showing starts.
        /// </summary>
        public static readonly DependencyProperty PreviousBackgroundOpacityProperty =
            DependencyProperty.Register(
                "PreviousBackgroundOpacity",
                typeof(double),
                typeof(ZoomInOutPanel),
                new PropertyMetadata(default(double)));

        public double PreviousBackgroundOpacity
        {
            get { return (double)GetValue(PreviousBackgroundOpacityProperty); }
            private set { SetValue(PreviousBackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// Get-only and created once in the constructor, so the template always sees the same
        /// objects while only their members are rewritten.
        /// </summary>
        public ScaleTranslationLayoutTemplateSettings TempScaleTranslationSettings { get; }
        public ScaleTranslationLayoutTemplateSettings TargetScaleTranslationSettings { get; }

        public ZoomInOutPanel()
        {
            this.DefaultStyleKey = typeof(ZoomInOutPanel);
            this.TempScaleTranslationSettings = new ScaleTranslationLayoutTemplateSettings();
            this.TargetScaleTranslationSettings = new ScaleTranslationLayoutTemplateSettings();
        }

        private bool _isTemplateAvailable;
        /// <summary>
        /// The visibility last acted on, compared with IsVisibleContent to detect a requested
        /// change.
        /// </summary>
        private bool _isVisibleContent;
        private bool _isSizeAvailable;
        private Size _arrangeSize;
        private bool _isClipped;

        /// <summary>
        /// The flag is set and the storyboards are hooked before UpdateZoomState, so a pending
        /// change uses the new template's storyboards.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _isTemplateAvailable = true;
            _zoomInStoryboard = HookZoomStoryboard("ZoomIn");
            _zoomOutStoryboard = HookZoomStoryboard("ZoomOut");
            this.UpdateZoomState();
        }

        /// <summary>
        /// Stores the size returned by the base arrange for TryGetClientRect. UpdateZoomState runs
        /// on every arrange but acts only when the visibility differs.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _arrangeSize = base.ArrangeOverride(finalSize);
            _isSizeAvailable = true;
            this.UpdateZoomState();

            return _arrangeSize;
        }
    }
}
