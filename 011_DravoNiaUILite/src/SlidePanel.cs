/*
 * Shifts its content by a signed offset built from SlideLength and Direction, and moves through
 * two visual states so the old and new offsets can be told apart. Changes to SlideLength or
 * Direction, template application and Loaded all go through ApplySlideSettings, which waits for
 * the template and then calls ApplyLayoutState. A transition is requested only after the panel has
 * loaded and been shown once, outside design mode, while animations are not suspended. Separately,
 * SizeChanged records the size in EnsureWidth and EnsureHeight and keeps the ContentClip rectangle
 * in step with the actual size while IsContentClipping is true.
 */
using System;
using DravoNia.Foundation;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// スライドのできるパネルです．
    /// </summary>
    public sealed class SlidePanel
        : ContentControl
    {
        /// <summary>
        /// Set once OnApplyTemplate has run; until then ApplySlideSettings returns at once, so
        /// offsets are never applied before the template exists.
        /// </summary>
        private bool _isTemplateReadied;
        /// <summary>
        /// Set on Loaded; before it, every layout state is applied without transitions.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// False until the first ApplyLayoutState pass, which therefore always runs even when the
        /// target offset equals the default 0, 0.
        /// </summary>
        private bool _isLayout;
        /// <summary>
        /// Set by the first ApplySlideSettings call after Loaded, which itself still snaps; only
        /// later calls may pass a transition through.
        /// </summary>
        private bool _isDisplayed;
        /// <summary>
        /// Set by the first SizeChanged; UpdateContentClip does nothing before that, so no clip is
        /// built before a size has been reported.
        /// </summary>
        private bool _isSizeAvailable;

        /// <summary>
        /// Written only by SlidePanel_SizeChanged through a private setter, so it is read-only from
        /// outside, as is EnsureHeight.
        /// </summary>
        public static readonly DependencyProperty EnsureWidthProperty =
            DependencyProperty.Register(
                nameof(EnsureWidth),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));
        public static readonly DependencyProperty EnsureHeightProperty =
            DependencyProperty.Register(
                nameof(EnsureHeight),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));
        /// <summary>
        /// Changing IsContentClipping calls UpdateContentClip, which creates, resizes or removes
        /// ContentClip.
        /// </summary>
        public static readonly DependencyProperty IsContentClippingProperty =
            DependencyProperty.Register(
                nameof(IsContentClipping),
                typeof(bool),
                typeof(SlidePanel),
                new PropertyMetadata(false, OnIsContentClippingPropertyChanged));
        /// <summary>
        /// Holds the clip rectangle, or null while clipping is off; the panel creates, edits and
        /// clears it itself.
        /// </summary>
        public static readonly DependencyProperty ContentClipProperty =
            DependencyProperty.Register(
                nameof(ContentClip),
                typeof(RectangleGeometry),
                typeof(SlidePanel),
                new PropertyMetadata(null));
        /// <summary>
        /// スライド用アニメーションの実行の可否を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty IsAnimationSuspendedProperty =
            DependencyProperty.Register(
                nameof(IsAnimationSuspended),
                typeof(bool),
                typeof(SlidePanel),
                new PropertyMetadata(false));
        /// <summary>
        /// スライド距離を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty SlideLengthProperty =
            DependencyProperty.Register(
                nameof(SlideLength),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0, OnSlidePropertyChanged));
        /// <summary>
        /// スライド方向を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register(
                nameof(Direction),
                typeof(SlideDirection),
                typeof(SlidePanel),
                new PropertyMetadata(SlideDirection.None, OnSlidePropertyChanged));
        /// <summary>
        /// The Pending, Previous and Current translate values all default to 0 and are written only
        /// by ApplyLayoutState.
        /// </summary>
        public static readonly DependencyProperty PendingTranslateXProperty =
            DependencyProperty.Register(
                nameof(PendingTranslateX),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));
        public static readonly DependencyProperty PendingTranslateYProperty =
            DependencyProperty.Register(
                nameof(PendingTranslateY),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));
        public static readonly DependencyProperty PreviousTranslateXProperty =
            DependencyProperty.Register(
                nameof(PreviousTranslateX),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));
        public static readonly DependencyProperty PreviousTranslateYProperty =
            DependencyProperty.Register(
                nameof(PreviousTranslateY),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));
        public static readonly DependencyProperty CurrentTranslateXProperty =
            DependencyProperty.Register(
                nameof(CurrentTranslateX),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));
        public static readonly DependencyProperty CurrentTranslateYProperty =
            DependencyProperty.Register(
                nameof(CurrentTranslateY),
                typeof(double),
                typeof(SlidePanel),
                new PropertyMetadata(0.0));

        #region EnsureSize
        /// <summary>
        /// 安定時に保証されている幅を取得します．
        /// </summary>
        public double EnsureWidth
        {
            get
            {
                return (double)GetValue(EnsureWidthProperty);
            }
            private set
            {
                SetValue(EnsureWidthProperty, value);
            }
        }

        /// <summary>
        /// 安定時に保証されている高さを取得します．
        /// </summary>
        public double EnsureHeight
        {
            get
            {
                return (double)GetValue(EnsureHeightProperty);
            }
            private set
            {
                SetValue(EnsureHeightProperty, value);
            }
        }
        #endregion

        #region ContentClip
        private static void OnIsContentClippingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered from the sender; any other
            // owner type is ignored.
            SlidePanel me = d as SlidePanel;
            if (me == null)
                return;

            me.UpdateContentClip();
        }
        /// <summary>
        /// コンテンツをクリッピングするかどうかを指定するプロパティを取得または設定します．
        /// </summary>
        public bool IsContentClipping
        {
            get
            {
                return (bool)GetValue(IsContentClippingProperty);
            }
            set
            {
                SetValue(IsContentClippingProperty, value);
            }
        }

        /// <summary>
        /// コンテンツをクリッピングするクリップマスクを取得します．
        /// </summary>
        public RectangleGeometry ContentClip
        {
            get
            {
                return (RectangleGeometry)GetValue(ContentClipProperty);
            }
            private set
            {
                SetValue(ContentClipProperty, value);
            }
        }
        #endregion

        #region SlideSettings
        /// <summary>
        /// スライド用アニメーションを抑止しているかどうかを取得または設定します．
        /// </summary>
        public bool IsAnimationSuspended
        {
            get
            {
                return (bool)GetValue(IsAnimationSuspendedProperty);
            }
            set
            {
                SetValue(IsAnimationSuspendedProperty, value);
            }
        }

        /// <summary>
        /// スライド距離を取得または設定します．
        /// </summary>
        public double SlideLength
        {
            get
            {
                return (double)GetValue(SlideLengthProperty);
            }
            set
            {
                SetValue(SlideLengthProperty, value);
            }
        }

        /// <summary>
        /// スライド方向を取得または設定します．
        /// </summary>
        public SlideDirection Direction
        {
            get
            {
                return (SlideDirection)GetValue(DirectionProperty);
            }
            set
            {
                SetValue(DirectionProperty, value);
            }
        }

        private static void OnSlidePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlidePanel me = d as SlidePanel ;
            if (me == null)
                return;

            // A change of length or direction may animate, unlike the Loaded and template paths,
            // which pass false.
            me.ApplySlideSettings(true);
        }

        /// <summary>
        /// Horizontal offset: Left gives -SlideLength, Right gives +SlideLength, any other
        /// direction 0. For example Left with SlideLength 80 yields -80.
        /// </summary>
        private double TranslateX
        {
            get
            {
                switch (Direction)
                {
                    case SlideDirection.Left:
                        return -SlideLength;
                    case SlideDirection.Right:
                        return SlideLength;
                }

                return 0.0;
            }
        }

        /// <summary>
        /// Vertical counterpart: Top gives -SlideLength, Bottom +SlideLength, others 0, so at most
        /// one of the two axes is nonzero.
        /// </summary>
        private double TranslateY
        {
            get
            {
                switch (Direction)
                {
                    case SlideDirection.Top:
                        return -SlideLength;
                    case SlideDirection.Bottom:
                        return SlideLength;
                }

                return 0.0;
            }
        }
        #endregion

        #region LayoutStateProperty
        /// <summary>
        /// 移行後のUIの左辺の移動量を取得します．
        /// </summary>
        public double PendingTranslateX
        {
            get
            {
                return (double)GetValue(PendingTranslateXProperty);
            }
            private set
            {
                SetValue(PendingTranslateXProperty, value);
            }
        }

        /// <summary>
        /// 移行後のUIの上辺の移動量を取得します．
        /// </summary>
        public double PendingTranslateY
        {
            get
            {
                return (double)GetValue(PendingTranslateYProperty);
            }
            private set
            {
                SetValue(PendingTranslateYProperty, value);
            }
        }

        /// <summary>
        /// 一つ前のUIの左辺の移動量を取得します．
        /// </summary>
        public double PreviousTranslateX
        {
            get
            {
                return (double)GetValue(PreviousTranslateXProperty);
            }
            private set
            {
                SetValue(PreviousTranslateXProperty, value);
            }
        }

        /// <summary>
        /// 一つ前のUIの上辺の移動量を取得します．
        /// </summary>
        public double PreviousTranslateY
        {
            get
            {
                return (double)GetValue(PreviousTranslateYProperty);
            }
            private set
            {
                SetValue(PreviousTranslateYProperty, value);
            }
        }

        /// <summary>
        /// 現在のUIの左辺の移動量を取得します．
        /// </summary>
        public double CurrentTranslateX
        {
            get
            {
                return (double)GetValue(CurrentTranslateXProperty);
            }
            private set
            {
                SetValue(CurrentTranslateXProperty, value);
            }
        }

        /// <summary>
        /// 現在のUIの上辺の移動量を取得します．
        /// </summary>
        public double CurrentTranslateY
        {
            get
            {
                return (double)GetValue(CurrentTranslateYProperty);
            }
            private set
            {
                SetValue(CurrentTranslateYProperty, value);
            }
        }
        #endregion
        #region Method

        /// <summary>
        /// Compares the target with the Current values per axis with a 1e-7 tolerance, so tiny
        /// floating-point differences do not restart the state change.
        /// </summary>
        private bool IsLayoutChanged(double newTranslateX, double newTranslateY)
        {
            if (Math.Abs(CurrentTranslateX - newTranslateX) > 0.0000001)
                return true;

            if (Math.Abs(CurrentTranslateY - newTranslateY) > 0.0000001)
                return true;

            return false;
        }

        private void ApplyLayoutState(bool useTransition)
        {
            var newTranslateX = TranslateX;
            var newTranslateY = TranslateY;

            // Skipping is allowed only after a first pass, so LayoutFixed is always entered at
            // least once.
            if (_isLayout && !IsLayoutChanged(newTranslateX, newTranslateY))
                return;

            _isLayout = true;

            // Pending takes the offset being left and LayoutChanging is entered without transition
            // before the Current values move.
            PendingTranslateX = CurrentTranslateX;
            PendingTranslateY = CurrentTranslateY;
            VisualStateManager.GoToState(this, "LayoutChanging", false);
            // Example: Current at 0, 0 and a switch to Left with SlideLength 100 leaves Pending
            // and Previous at 0, 0 and Current at -100, 0, then LayoutFixed is entered with the
            // caller's transition flag.
            PreviousTranslateX = CurrentTranslateX;
            PreviousTranslateY = CurrentTranslateY;
            CurrentTranslateX = newTranslateX;
            CurrentTranslateY = newTranslateY;
            VisualStateManager.GoToState(this, "LayoutFixed", useTransition);
        }

        public SlidePanel()
        {
            // Handlers are attached here, so Loaded and every size change reach the panel whatever
            // the order of template application.
            DefaultStyleKey = typeof(SlidePanel);
            Loaded += SlidePanel_Loaded;
            SizeChanged += SlidePanel_SizeChanged;
        }

        private void SlidePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first event always reaches UpdateContentClip, even when the new size matches the
            // 0 defaults.
            bool origIsSizeAvailable = _isSizeAvailable;
            _isSizeAvailable = true;

            bool isChanged = false;
            // Math2D.AlmostEquals filters near-identical sizes; width and height are updated
            // independently and either one counts as a change.
            if (!Math2D.AlmostEquals(EnsureWidth, e.NewSize.Width))
            {
                EnsureWidth = e.NewSize.Width;
                isChanged = true;
            }
            if (!Math2D.AlmostEquals(EnsureHeight, e.NewSize.Height))
            {
                EnsureHeight = e.NewSize.Height;
                isChanged = true;
            }

            if (origIsSizeAvailable && !isChanged)
                return;

            UpdateContentClip();
        }

        /// <summary>
        /// Keeps ContentClip in line with IsContentClipping and the actual size; called from the
        /// property callback and from SizeChanged.
        /// </summary>
        private void UpdateContentClip()
        {
            if (!_isSizeAvailable)
                return;

            if (IsContentClipping)
            {
                // 値の作成
                if (ContentClip == null)
                {
                    // A new clip spans 0, 0 to ActualWidth by ActualHeight, so it already matches
                    // and the method can return.
                    var clip = new RectangleGeometry();
                    clip.Rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
                    ContentClip = clip;
                    return;
                }

                // 値のアップデート
                var rect = ContentClip.Rect;
                // An existing clip is edited in place only when a dimension differs, e.g. a
                // 200x100 clip after a resize to 240x100 gets Rect 0, 0, 240, 100.
                if (Math2D.AlmostEquals(rect.Width, this.ActualWidth) &&
                    Math2D.AlmostEquals(rect.Height, this.ActualHeight))
                    return;
                ContentClip.Rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight); ;
            }
            else
            {
                // 値の解除
                if (ContentClip == null)
                    return;
                // Turning clipping off clears the clip; a later switch back on builds a new
                // RectangleGeometry.
                ContentClip = null;
            }
        }

        private void SlidePanel_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;
            // Loaded never requests a transition; if the template is ready this call marks the
            // panel as displayed.
            ApplySlideSettings(false);
        }

        /// <summary>
        /// コントロールの外観がコード上で参照できるようになったときに呼び出されます．
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The flag is set only after the base call, and the pass without transition puts the
            // new template straight into the current offset.
            _isTemplateReadied = true;
            ApplySlideSettings(false);
        }

        /// <summary>
        /// Decides whether a layout change may animate, then hands it to ApplyLayoutState; it does
        /// nothing before the template is applied.
        /// </summary>
        private void ApplySlideSettings(bool useTransitions)
        {
            if (_isTemplateReadied == false)
                return;

            if (DesignMode.DesignModeEnabled || 
                !_isLoaded || 
                !_isDisplayed ||
                IsAnimationSuspended
                )
            {
                // Only a call made after Loaded marks the panel as displayed, so that first call
                // snaps into place; in design mode or while suspended every call snaps.
                if (_isLoaded)
                    _isDisplayed = true;
                ApplyLayoutState(false);
                return;
            }

            // Reached only when loaded, displayed, outside design mode and not suspended; the
            // caller's flag then decides.
            ApplyLayoutState(useTransitions);
        }
        #endregion
    }
}
