/*
 * Draws Text as filled glyphs with a layered, translucent outline on a Win2D CanvasControl taken
 * from the control's template. The color, text and alignment properties request a redraw when they
 * change. CreateResources copies the control's font settings into a text format. Draw then turns
 * Text into geometry, places its ink box by the chosen alignment, strokes it with pens of
 * decreasing width and fills it on top. Nothing is drawn until OnApplyTemplate has found the
 * canvas, because every redraw goes through that field.
 */
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.Brushes;
using Microsoft.Graphics.Canvas.Geometry;
using Microsoft.Graphics.Canvas.Text;
using Microsoft.Graphics.Canvas.UI;
using Microsoft.Graphics.Canvas.UI.Xaml;
using System.Numerics;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls
{
    public class OutlinedDurationCounter : Control
    {
        #region DependencyProperty

        /// <summary>
        /// Defaults are a white fill and a gray stroke. With the zero default thickness below, text
        /// draws as a plain fill until StrokeThickness is raised.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(nameof(FillColor), typeof (Color),
            typeof (OutlinedDurationCounter), new PropertyMetadata(Colors.White, OnRedrawNeeded));

        public static readonly DependencyProperty StrokeColorProperty = DependencyProperty.Register(nameof(StrokeColor), typeof (Color),
            typeof (OutlinedDurationCounter), new PropertyMetadata(Colors.Gray, OnRedrawNeeded));

        /// <summary>
        /// Registered without a change callback, so a new thickness appears only when something
        /// else invalidates the canvas.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof (double),
            typeof (OutlinedDurationCounter), new PropertyMetadata(0.0));

        public static readonly DependencyProperty PausedProperty = DependencyProperty.Register(nameof(Paused), typeof (bool),
            typeof (OutlinedDurationCounter), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to null. Draw treats null and empty alike and draws nothing.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof (string),
            typeof (OutlinedDurationCounter), new PropertyMetadata(null, OnRedrawNeeded));

        public static readonly DependencyProperty TextHorizontalAlignmentProperty = DependencyProperty.Register(
            nameof(TextHorizontalAlignment), typeof (HorizontalAlignment), typeof (OutlinedDurationCounter),
            new PropertyMetadata(HorizontalAlignment.Left, OnRedrawNeeded));

        public static readonly DependencyProperty TextVerticalAlignmentProperty = DependencyProperty.Register(
            nameof(TextVerticalAlignment), typeof (VerticalAlignment), typeof (OutlinedDurationCounter),
            new PropertyMetadata(VerticalAlignment.Top, OnRedrawNeeded));

        /// <summary>
        /// Shared change callback for the properties that affect the picture. Before
        /// OnApplyTemplate has found the canvas the field is null and the call does nothing, and
        /// the first Draw then reads the current values anyway.
        /// </summary>
        private static void OnRedrawNeeded(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OutlinedDurationCounter)?.InvalidateCanvas();
        }

        public Color FillColor
        {
            get { return (Color) GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color) GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double) GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public bool Paused
        {
            get { return (bool) GetValue(PausedProperty); }
            set { SetValue(PausedProperty, value); }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return (HorizontalAlignment) GetValue(TextHorizontalAlignmentProperty); }
            set { SetValue(TextHorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment TextVerticalAlignment
        {
            get { return (VerticalAlignment) GetValue(TextVerticalAlignmentProperty); }
            set { SetValue(TextVerticalAlignmentProperty, value); }
        }

        #endregion

        #region UI

        /// <summary>
        /// Set by OnApplyTemplate and used by every invalidation. It stays null if the template has
        /// no CanvasControl part named CanvasControl.
        /// </summary>
        private CanvasControl _canvasControl;
        /// <summary>
        /// Built in CreateResources and read by Draw. Win2D raises CreateResources before the first
        /// Draw, so Draw can rely on it being set.
        /// </summary>
        private CanvasTextFormat _textFormat;

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The part must be a CanvasControl named CanvasControl; any other element type gives
            // null through the as cast.
            _canvasControl = GetTemplateChild("CanvasControl") as CanvasControl;

            if (_canvasControl == null)
            {
                return;
            }
            _canvasControl.CreateResources += CanvasControl_OnCreateResources;
            _canvasControl.Draw += CanvasControl_OnDraw;
            // Forces a first draw with the property values already set, because changes made
            // before this point had no canvas to invalidate.
            _canvasControl.Invalidate();
            VisualStateManager.GoToState(this, "Normal", true);
        }

        private void CanvasControl_OnCreateResources(CanvasControl sender, CanvasCreateResourcesEventArgs args)
        {
            // Font family, size, weight and style are copied from the control at this moment and
            // are read nowhere else, so later font changes reach the drawing only when resources
            // are created again. Top-left alignment and no wrapping leave all placement to the
            // offset helpers.
            _textFormat = new CanvasTextFormat
            {
                FontFamily = FontFamily.Source,
                FontSize = (float) FontSize,
                FontWeight = FontWeight,
                FontStyle = FontStyle,
                WordWrapping = CanvasWordWrapping.NoWrap,
                VerticalAlignment = CanvasVerticalAlignment.Top,
                HorizontalAlignment = CanvasHorizontalAlignment.Left,
            };
        }

        private void CanvasControl_OnDraw(CanvasControl sender, CanvasDrawEventArgs args)
        {
            // Null or empty text draws nothing, not even an outline.
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            // The layout is bounded by the control's actual size, but with NoWrap a long text
            // stays on one line instead of breaking.
            var layout = new CanvasTextLayout(sender, Text, _textFormat, (float) ActualWidth, (float) ActualHeight);
            var fillBrush = new CanvasSolidColorBrush(sender, FillColor);
            // Converting the text to geometry lets the same shape be stroked and filled at one
            // offset.
            var geometry = CanvasGeometry.CreateText(layout);
            var offset = new Vector2
            {
                X = GetHorizontalOffset(TextHorizontalAlignment, layout, ActualWidth, StrokeThickness),
                Y = GetVerticalOffset(TextVerticalAlignment, layout, ActualHeight, StrokeThickness),
            };
            if (StrokeThickness > 0)
            {
                // Stroke alpha is divided across the passes: alpha 255 with thickness 4 gives 255
                // / 4 / 2 = 31.875, cast to 31. Overlapping passes add up, so the outline is
                // densest next to the glyph and fades outward.
                var strokeColor = Color.FromArgb(
                    (byte) (StrokeColor.A / StrokeThickness / 2), StrokeColor.R, StrokeColor.G, StrokeColor.B);
                // Bevel joins cut off sharp glyph corners so that wide pens do not spike out at
                // acute angles.
                var strokeStyle = new CanvasStrokeStyle
                {
                    LineJoin = CanvasLineJoin.Bevel,
                };
                // Pen widths step down by 2 from the integer part of the thickness: 4 gives widths
                // 4 and 2, and 5 gives 5, 3 and 1. A thickness between 0 and 1 truncates to 0 and
                // draws no stroke.
                for (var pen = (int) StrokeThickness; pen > 0; pen -= 2)
                {
                    args.DrawingSession.DrawGeometry(geometry, offset, strokeColor, pen, strokeStyle);
                }
            }
            // Filling last paints the glyph interior over the inner half of every stroke, so only
            // the part outside the outline stays visible.
            args.DrawingSession.FillGeometry(geometry, offset, fillBrush);
        }

        /// <summary>
        /// Returns the Y shift that places the text's ink box (DrawBounds) rather than its layout
        /// box. For Top, bounds.Y 8 and thickness 2 give -6, so the ink top lands 2 down. Center
        /// ignores thickness: height 100, ink height 40 and Y 8 give 22, so the ink spans 30 to 70.
        /// Bottom leaves a gap of twice the thickness, so with thickness 2 the ink ends at 96.
        /// </summary>
        private static float GetVerticalOffset(VerticalAlignment alignment, CanvasTextLayout textLayout, double controlHeight, double strokeThickness)
        {
            var bounds = textLayout.DrawBounds;
            switch (alignment)
            {
                case VerticalAlignment.Center:
                    return (float) ((controlHeight - bounds.Height)/2.0 - bounds.Y);
                case VerticalAlignment.Bottom:
                    return (float) (controlHeight - bounds.Height - 2*strokeThickness - bounds.Y);
                case VerticalAlignment.Top:
                case VerticalAlignment.Stretch:
                default:
                    return (float) (0 - bounds.Y + strokeThickness);
            }
        }

        /// <summary>
        /// Same scheme on the X axis using DrawBounds.X and Width. Right leaves twice the thickness
        /// free at the right edge, Center has no thickness term, and Left and Stretch start the ink
        /// one thickness in from the left.
        /// </summary>
        private static float GetHorizontalOffset(HorizontalAlignment alignment, CanvasTextLayout textLayout, double controlWidth, double strokeThickness)
        {
            var bounds = textLayout.DrawBounds;
            switch (alignment)
            {
                case HorizontalAlignment.Center:
                    return (float) ((controlWidth - bounds.Width)/2.0 - bounds.X);
                case HorizontalAlignment.Right:
                    return (float) (controlWidth - bounds.Width - 2*strokeThickness - bounds.X);
                case HorizontalAlignment.Left:
                case HorizontalAlignment.Stretch:
                default:
                    return (float) (0 - bounds.X + strokeThickness);
            }
        }

        /// <summary>
        /// Requests a redraw; the layout size and offsets are computed from ActualWidth and
        /// ActualHeight during Draw.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateCanvas();
        }

        private void OnResuming(object sender, object e)
        {
            InvalidateCanvas();
        }

        /// <summary>
        /// Central redraw request; it does nothing until OnApplyTemplate has found the canvas.
        /// </summary>
        private void InvalidateCanvas()
        {
            _canvasControl?.Invalidate();
        }

        #endregion
    }
}
