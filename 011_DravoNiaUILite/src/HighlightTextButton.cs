/*
 * A button whose Highlight flag switches the border, background and foreground brushes it exposes
 * between the normal Button brushes and three Highlight* brushes. The chosen brushes are written
 * to ActiveBorderBrush, ActiveBackground and ActiveForeground. Their setters are private, so the
 * three Update methods are their only writers. The brushes are recomputed when Highlight or a
 * Highlight* brush changes, through property-changed callbacks. They are also recomputed when
 * BorderBrush, Foreground or Background changes, through three DependencyPropertyReference objects
 * bound to this button in the constructor. Text, PlaceholderText and CornerRadius are plain stored
 * values.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using DravoNia.UI;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 外見機能が追加されたボタンです。
    /// </summary>
    [ContentProperty(Name = "Text")]
    public sealed class HighlightTextButton
        : Button
    {
        #region Highlight -- 依存関係プロパティ

        /// <summary>
        /// <see cref="Highlight" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty HighlightProperty
            = DependencyProperty.Register(
                "Highlight",
                typeof(bool),
                typeof(HighlightTextButton),
                new PropertyMetadata(false, OnHighlightPorpertyChanged)
            );
        /// <summary>
        /// Setting this to true or false recomputes all three Active brushes through
        /// OnHighlightPorpertyChanged.
        /// </summary>
        public bool Highlight
        {
            get { return (bool)GetValue(HighlightProperty); }
            set { SetValue(HighlightProperty, value); }
        }

        #endregion

        #region HighlightBorderBrush -- 依存関係プロパティ

        /// <summary>
        /// <see cref="HighlightBorderBrush" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty
            = DependencyProperty.Register(
                "HighlightBorderBrush",
                typeof(Brush),
                typeof(HighlightTextButton),
                new PropertyMetadata(null, OnHighlightBorderBrushPropertyChanged)
            );
        /// <summary>
        /// Used for ActiveBorderBrush only while Highlight is true. A null value then gives a null
        /// active brush; it does not fall back to BorderBrush.
        /// </summary>
        public Brush HighlightBorderBrush
        {
            get { return (Brush)GetValue(HighlightBorderBrushProperty); }
            set { SetValue(HighlightBorderBrushProperty, value); }
        }

        #endregion

        #region HighlightForeground -- 依存関係プロパティ

        /// <summary>
        /// <see cref="HighlightForeground" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty HighlightForegroundProperty
            = DependencyProperty.Register(
                "HighlightForeground",
                typeof(Brush),
                typeof(HighlightTextButton),
                new PropertyMetadata(null, OnHighlightForegroundPropertyChanged)
            );
        /// <summary>
        /// Copied into ActiveForeground only while Highlight is true; its change callback
        /// recomputes that brush alone.
        /// </summary>
        public Brush HighlightForeground
        {
            get { return (Brush)GetValue(HighlightForegroundProperty); }
            set { SetValue(HighlightForegroundProperty, value); }
        }

        #endregion

        #region HighlightBackground -- 依存関係プロパティ

        /// <summary>
        /// <see cref="HighlightBackground" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty HighlightBackgroundProperty
            = DependencyProperty.Register(
                "HighlightBackground",
                typeof(Brush),
                typeof(HighlightTextButton),
                new PropertyMetadata(null, OnHighlightBackgroundPropertyChanged)
            );
        /// <summary>
        /// Copied into ActiveBackground only while Highlight is true; its change callback
        /// recomputes that brush alone.
        /// </summary>
        public Brush HighlightBackground
        {
            get { return (Brush)GetValue(HighlightBackgroundProperty); }
            set { SetValue(HighlightBackgroundProperty, value); }
        }

        #endregion

        #region CornerRadius -- 依存関係プロパティ

        /// <summary>
        /// The default is a CornerRadius with all four corners zero. It has no change callback, so
        /// changing it does not touch the Active brushes.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty
            = DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(HighlightTextButton),
                new PropertyMetadata(new CornerRadius())
            );
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        #endregion

        #region Text -- 依存関係プロパティ

        /// <summary>
        /// Because of the ContentProperty attribute, text written inside the element in XAML is
        /// assigned here rather than to Button.Content.
        /// </summary>
        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(HighlightTextButton),
                new PropertyMetadata(null)
            );
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        #region PlaceholderText -- 依存関係プロパティ

        /// <summary>
        /// Stored with a null default and no change callback.
        /// </summary>
        public static readonly DependencyProperty PlaceholderTextProperty
            = DependencyProperty.Register(
                "PlaceholderText",
                typeof(string),
                typeof(HighlightTextButton),
                new PropertyMetadata(null)
            );
        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        #endregion

        #region ActiveBorderBrush -- 依存関係プロパティ

        /// <summary>
        /// <see cref="ActiveBorderBrush" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ActiveBorderBrushProperty
            = DependencyProperty.Register(
                "ActiveBorderBrush",
                typeof(Brush),
                typeof(HighlightTextButton),
                new PropertyMetadata(null)
            );
        /// <summary>
        /// Callers can only read this. UpdateActiveBorderBrush is its only writer, so after each
        /// update it holds HighlightBorderBrush or BorderBrush, depending on Highlight.
        /// </summary>
        public Brush ActiveBorderBrush
        {
            get { return (Brush)GetValue(ActiveBorderBrushProperty); }
            private set { SetValue(ActiveBorderBrushProperty, value); }
        }

        #endregion

        #region ActiveBackground -- 依存関係プロパティ

        /// <summary>
        /// <see cref="ActiveBackground" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ActiveBackgroundProperty
            = DependencyProperty.Register(
                "ActiveBackground",
                typeof(Brush),
                typeof(HighlightTextButton),
                new PropertyMetadata(null)
            );
        /// <summary>
        /// Written only by UpdateActiveBackground: HighlightBackground while highlighted,
        /// Background otherwise.
        /// </summary>
        public Brush ActiveBackground
        {
            get { return (Brush)GetValue(ActiveBackgroundProperty); }
            private set { SetValue(ActiveBackgroundProperty, value); }
        }

        #endregion

        #region ActiveForeground -- 依存関係プロパティ

        /// <summary>
        /// <see cref="ActiveForeground" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ActiveForegroundProperty
            = DependencyProperty.Register(
                "ActiveForeground",
                typeof(Brush),
                typeof(HighlightTextButton),
                new PropertyMetadata(null)
            );
        /// <summary>
        /// Written only by UpdateActiveForeground: HighlightForeground while highlighted,
        /// Foreground otherwise.
        /// </summary>
        public Brush ActiveForeground
        {
            get { return (Brush)GetValue(ActiveForegroundProperty); }
            private set { SetValue(ActiveForegroundProperty, value); }
        }

        #endregion

        #region 依存関係プロパティのハンドラ

        /// <summary>
        /// All three Active brushes depend on Highlight, so each one is recomputed. The
        /// null-conditional calls skip any object that is not a HighlightTextButton.
        /// </summary>
        private static void OnHighlightPorpertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as HighlightTextButton;
            (d as HighlightTextButton)?.UpdateActiveBorderBrush();
            self?.UpdateActiveBackground();
            self?.UpdateActiveForeground();
        }

        /// <summary>
        /// Only the border brush depends on this property, so only it is recomputed.
        /// </summary>
        private static void OnHighlightBorderBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HighlightTextButton)?.UpdateActiveBorderBrush();
        }

        private static void OnHighlightForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HighlightTextButton)?.UpdateActiveForeground();
        }

        private static void OnHighlightBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HighlightTextButton)?.UpdateActiveBackground();
        }

        #endregion

        public HighlightTextButton()
        {
            // Selects the default style registered for this type rather than the Button style.
            this.DefaultStyleKey = typeof(HighlightTextButton);
            // Each reference gets its handler before Subscribe runs, so any change it reports once
            // bound already reaches the matching Update method.
            _borderBrushReference = new DependencyPropertyReference<Brush>();
            _borderBrushReference.PropertyChanged += _borderBrushReference_PropertyChanged;
            _foregroundReference = new DependencyPropertyReference<Brush>();
            _foregroundReference.PropertyChanged += _foregroundReference_PropertyChanged;
            _backgroundReference = new DependencyPropertyReference<Brush>();
            _backgroundReference.PropertyChanged += _backgroundReference_PropertyChanged;
            // Computes initial values before any change is reported. Highlight defaults to false,
            // so this copies the current BorderBrush, Foreground and Background.
            UpdateActiveBorderBrush();
            UpdateActiveForeground();
            UpdateActiveBackground();
            // Each Binding uses this button as Source and watches one of its own inherited
            // brushes. The brushes have no callback in this class, so the references'
            // PropertyChanged events drive the updates.
            _borderBrushReference.Subscribe(new Binding() { Source = this, Path = new PropertyPath("BorderBrush") });
            _foregroundReference.Subscribe(new Binding() { Source = this, Path = new PropertyPath("Foreground") });
            _backgroundReference.Subscribe(new Binding() { Source = this, Path = new PropertyPath("Background") });
        }
        /// <summary>
        /// Watchers for the inherited Background, BorderBrush and Foreground values, created once
        /// in the constructor.
        /// </summary>
        private readonly DependencyPropertyReference<Brush> _backgroundReference;
        private readonly DependencyPropertyReference<Brush> _borderBrushReference;
        private readonly DependencyPropertyReference<Brush> _foregroundReference;

        /// <summary>
        /// Keeps ActiveBackground in step with Background, which matters while Highlight is false.
        /// </summary>
        private void _backgroundReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateActiveBackground();
        }

        private void _foregroundReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateActiveForeground();
        }

        private void _borderBrushReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateActiveBorderBrush();
        }

        /// <summary>
        /// Example: with Highlight false and BorderBrush red, ActiveBorderBrush becomes red. After
        /// Highlight is set to true, it becomes HighlightBorderBrush, even if that is null.
        /// </summary>
        private void UpdateActiveBorderBrush()
        {
            ActiveBorderBrush
                = Highlight
                ? HighlightBorderBrush
                : BorderBrush;
        }

        private void UpdateActiveBackground()
        {
            ActiveBackground
                = Highlight
                ? HighlightBackground
                : Background;
        }

        private void UpdateActiveForeground()
        {
            ActiveForeground = Highlight ? HighlightForeground : Foreground;
        }
    }
}
