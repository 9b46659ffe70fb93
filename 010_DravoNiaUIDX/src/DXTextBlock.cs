/*
 * Draws outlined text for a XAML control by pairing a layout object with an image source shown
 * through the template's "TextImage" Image. The layout object measures and shapes the text; the
 * image source is sized to the control. Changes to text, alignment, wrapping, font and padding
 * only invalidate measure, and MeasureOverride then recomputes the layout. Colour changes are
 * pushed into the layout and drawn at once. Each size change discards the previous surface, builds
 * a new one at the new size and display scale, then draws. App suspension trims the surface,
 * resumption redraws it, and a display-contents reset asks the surface to validate itself.
 */
using DravoNia.Logging;
using DravoNiaDX;
using System;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.DX
{
    public sealed class DXTextBlock : Control
    {
        /// <summary>
        /// Holds font, colours and measured text, and outlives every surface, since each new
        /// DXOutlineTextSource is built from this same instance.
        /// </summary>
        private readonly DXOutlineTextLayout _textLayout;
        /// <summary>
        /// Drawing surface for the current size; it is null until both a usable size and the
        /// template image exist, and it is reset on each size change.
        /// </summary>
        private DXOutlineTextSource _textSource;
        /// <summary>
        /// Desired size from the previous measure pass, compared with the next one to decide
        /// whether to redraw directly.
        /// </summary>
        private Size _prevSize;
        private Windows.UI.Xaml.Controls.Image _textImage;

        /// <summary>
        /// Each watcher calls OnTextLayoutChanged when its inherited Control property changes.
        /// </summary>
        private readonly DependencyPropertyReference _fontSizeRef;
        private readonly DependencyPropertyReference _fontFamilyRef;
        private readonly DependencyPropertyReference _fontWeightRef;
        private readonly DependencyPropertyReference _paddingRef;


        /// <summary>
        /// Guards against Loaded firing more than once, so the app-wide handlers are attached only
        /// once per control.
        /// </summary>
        private bool _isLoaded;

        public DXTextBlock()
        {
            DefaultStyleKey = typeof(DXTextBlock);
            _textLayout = new DXOutlineTextLayout();
            _fontSizeRef = Track("FontSize", _fontSizeRef_PropertyChanged);
            _fontFamilyRef = Track("FontFamily", _fontFamilyRef_PropertyChanged);
            _fontWeightRef = Track("FontWeight", _fontWeightRef_PropertyChanged);
            _paddingRef = Track("Padding", _paddingRef_PropertyChanged);
            // Pushes the default White fill and Black stroke into the layout; Render does nothing
            // yet because no surface exists.
            OnColorChanged();
            Loaded += DXTextBlock_Loaded;
            SizeChanged += DXTextBlock_SizeChanged;
        }

        /// <summary>
        /// Follows one of the inherited Control properties, which have no change callback of their own.
        /// </summary>
        private DependencyPropertyReference Track(string path, DependencyPropertyChangedEventHandler handler)
        {
            // The binding's source is this control, so the handler runs whenever the named
            // property changes on it.
            var reference = new DependencyPropertyReference();
            reference.PropertyChanged += handler;
            reference.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = this, Path = new PropertyPath(path) });
            return reference;
        }

        #region Text

        /// <summary>
        /// Changing Text re-measures rather than redraws; the new layout is drawn either from
        /// MeasureOverride or from the size change that follows.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DXTextBlock),
            new PropertyMetadata(string.Empty, OnTextLayoutPropertyChanged));

        private static void OnTextLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXTextBlock)?.OnTextLayoutChanged();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        #region TextAlignment

        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(DXTextBlock),
            new PropertyMetadata(TextAlignment.Left, OnTextLayoutPropertyChanged));

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        #endregion

        #region TextWrapping

        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(DXTextBlock),
            new PropertyMetadata(TextWrapping.NoWrap, OnTextLayoutPropertyChanged));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        #endregion

        #region FillColor

        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Color), typeof(DXTextBlock),
            new PropertyMetadata(Colors.White, OnColorPropertyChanged));

        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dt = d as DXTextBlock;
            if (dt == null)
                return;
            dt.OnColorChanged();
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        #endregion

        #region StrokeColor

        public static readonly DependencyProperty StrokeColorProperty = DependencyProperty.Register("StrokeColor", typeof(Color), typeof(DXTextBlock),
            new PropertyMetadata(Colors.Black, OnColorPropertyChanged));

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        #endregion


        #region ローカルメソッド

        /// <summary>
        /// Only invalidates measure; drawing is left to MeasureOverride or the SizeChanged handler,
        /// depending on whether the size moved.
        /// </summary>
        private void OnTextLayoutChanged()
        {
            InvalidateMeasure();
        }

        private void OnColorChanged()
        {
            _textLayout.SetFillColor(FillColor);
            _textLayout.SetStrokeColor(StrokeColor);

            // Colours don't affect size, so no measure pass is triggered and the existing surface
            // is redrawn directly.
            Render();
        }

        #endregion

        #region イベントハンドラ

        private void _paddingRef_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnTextLayoutChanged();
        }

        private void _fontWeightRef_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnTextLayoutChanged();
        }

        private void _fontFamilyRef_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnTextLayoutChanged();
        }

        private void _fontSizeRef_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnTextLayoutChanged();
        }

        private void DXTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            Application.Current.Suspending += Current_Suspending;
            Application.Current.Resuming += Current_Resuming;

            // Static event; the handler below asks the current surface to validate itself.
            DisplayInformation.DisplayContentsInvalidated += DisplayInformation_DisplayContentsInvalidated;
        }

        private void DisplayInformation_DisplayContentsInvalidated(DisplayInformation sender, object args)
        {
            if (_textSource == null)
                return;
            try
            {
                // Failures are logged and swallowed so they do not escape the event handler.
                _textSource.Validate();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

        }

        private void Current_Resuming(object sender, object e)
        {
            // Redraws into the surface trimmed on suspension; this is a no-op if no surface
            // exists.
            Render();
        }

        private void Current_Suspending(object sender, Windows.ApplicationModel.SuspendingEventArgs e)
        {
            if (_textSource == null)
                return;
            try
            {
                // Errors are logged, not rethrown, so suspension continues.
                _textSource.Trim();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void DXTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The image is detached before the old surface is invalidated, so the Image never
            // shows a surface that is being torn down.
            if (_textImage != null)
                _textImage.Source = null;

            if (_textSource != null)
            {
                _textSource.Invalidate();
                // Dropping the reference here means any early return below leaves no surface, and
                // Render stays a no-op until a later size change succeeds.
                _textSource = null;
            }

            // Without the template image there is nowhere to show a surface, so none is built.
            if (_textImage == null)
                return;
            // A zero, NaN or infinite width or height cannot back a surface, so the control stays
            // blank at such sizes.
            if (Foundation.Math2D.IsNaNOrInfinityOrZero(e.NewSize.Width) ||
                Foundation.Math2D.IsNaNOrInfinityOrZero(e.NewSize.Height))
                return;
            try
            {
                // ResolutionScale values are percentages, so Scale150Percent gives 150 / 100 =
                // 1.5, which is passed as the surface's scale factor.
                var scale = (int)DisplayInformation.GetForCurrentView().ResolutionScale / 100f;
                _textSource = new DXOutlineTextSource(_textLayout, e.NewSize, scale);
                _textImage.Source = _textSource;
            }
            catch (Exception ex)
            {
                // The size is logged with the error, and the control stays without a surface; the
                // exception is not rethrown.
                Log.Current().ErrorFormat("NewSize={0}, Exception={1}", e.NewSize, ex);
                return;
            }

            Render();
        }

        #endregion


        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _textImage = GetTemplateChild("TextImage") as Windows.UI.Xaml.Controls.Image;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            try
            {
                // The layout returns the desired size for the given constraint, alignment,
                // wrapping, padding, font settings and text.
                var size = _textLayout.UpdateLayout(availableSize,
                    HorizontalAlignment, VerticalAlignment, TextAlignment, TextWrapping,
                    Padding, FontFamily, FontSize, FontWeight, Text);

                // Measures the template children at the text's size; the result is discarded, so
                // only the text size is reported.
                base.MeasureOverride(size);

                // An unchanged desired size is not expected to bring a SizeChanged and a new
                // surface, so the existing surface is redrawn here to show the new content, e.g.
                // after a colour-independent text edit of equal measured size.
                if (!_prevSize.IsEmpty && size == _prevSize)
                {
                    Render();
                }

                _prevSize = size;
                return size;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // Logged, then rethrown so the layout system still sees the failure.
                throw;
            }
        }

        private void Render()
        {
            // With no surface there is nothing to draw; the next successful size change draws
            // instead.
            if (_textSource == null)
                return;
            try
            {
                _textSource.DrawTextLayout();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

    }
}
