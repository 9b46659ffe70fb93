/*
 * Renders one line of Text as filled glyphs with a layered translucent outline, drawn on a Win2D
 * CanvasControl named OutlinedTextCanvas in the template. OnApplyTemplate hooks the canvas events,
 * and CreateResources captures the font settings into a text format. Draw converts Text to
 * geometry, offsets it with the alignment helpers, strokes it and then fills it. Changes to the
 * fill color, stroke color and Text trigger a redraw, while thickness and alignment are picked up
 * on the next draw.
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
    public class OutlinedText : Control
    {
        #region DependencyProperty

        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(nameof(FillColor), typeof (Color),
            typeof (OutlinedText), new PropertyMetadata(Colors.White, OnRedrawNeeded));

        public static readonly DependencyProperty StrokeColorProperty = DependencyProperty.Register(nameof(StrokeColor), typeof (Color),
            typeof (OutlinedText), new PropertyMetadata(Colors.Gray, OnRedrawNeeded));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof (double),
            typeof (OutlinedText), new PropertyMetadata(0.0));

        /// <summary>
        /// Defaults to an empty string. Draw rejects only null, so empty text still builds a layout
        /// and draws no glyphs.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof (string),
            typeof (OutlinedText), new PropertyMetadata(string.Empty, OnRedrawNeeded));

        /// <summary>
        /// The alignment properties have no change callback, so a new alignment takes effect on the
        /// next redraw caused by some other change.
        /// </summary>
        public static readonly DependencyProperty TextHorizontalAlignmentProperty = DependencyProperty.Register(
            nameof(TextHorizontalAlignment), typeof (HorizontalAlignment), typeof (OutlinedText),
            new PropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty TextVerticalAlignmentProperty = DependencyProperty.Register(
            nameof(TextVerticalAlignment), typeof (VerticalAlignment), typeof (OutlinedText),
            new PropertyMetadata(VerticalAlignment.Top));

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

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Redraws after a property change; it does nothing while no canvas has been found.
        /// </summary>
        private static void OnRedrawNeeded(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OutlinedText)?.InvalidateCanvas();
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

        #endregion // DependencyProperty

        #region UI

        /// <summary>
        /// Null until OnApplyTemplate finds the OutlinedTextCanvas part, and it stays null if the
        /// template lacks that part.
        /// </summary>
        private CanvasControl _canvasControl;
        private CanvasTextFormat _textFormat;

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _canvasControl = GetTemplateChild("OutlinedTextCanvas") as CanvasControl;

            if (_canvasControl == null)
            {
                return;
            }

            // No explicit Invalidate follows these subscriptions, so the first picture comes from
            // the canvas raising Draw by itself.
            _canvasControl.Draw += CanvasControl_OnDraw;
            _canvasControl.CreateResources += CanvasControl_OnCreateResources;
        }

        private void CanvasControl_OnCreateResources(CanvasControl sender, CanvasCreateResourcesEventArgs args)
        {
            // Font values are taken from the control only when resources are created. Wrapping is
            // off and alignment is fixed to top-left because placement comes from the offset
            // helpers.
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
            // Only null stops drawing here; an empty string passes through.
            if (Text == null)
            {
                return;
            }
            // Width and height come from the control's actual size, and NoWrap keeps the text on
            // one line even when it is wider.
            var layout = new CanvasTextLayout(sender, Text, _textFormat, (float) ActualWidth, (float) ActualHeight);
            var fillBrush = new CanvasSolidColorBrush(sender, FillColor);
            var geometry = CanvasGeometry.CreateText(layout);
            var offset = new Vector2
            {
                X = GetHorizontalOffset(TextHorizontalAlignment, layout, ActualWidth, StrokeThickness),
                Y = GetVerticalOffset(TextVerticalAlignment, layout, ActualHeight, StrokeThickness),
            };
            if (StrokeThickness > 0)
            {
                // Each pass gets A / thickness / 2 of alpha: alpha 200 with thickness 2 gives 50.
                // With thickness 5 the widths are 5, 3 and 1, so three layers overlap next to the
                // glyph edge and only one covers the outer rim.
                var strokeColor = Color.FromArgb(
                    (byte) (StrokeColor.A / StrokeThickness / 2), StrokeColor.R, StrokeColor.G, StrokeColor.B);
                var strokeStyle = new CanvasStrokeStyle
                {
                    LineJoin = CanvasLineJoin.Bevel,
                };
                // The loop runs only while the pen is above 0, so a thickness below 1 truncates to
                // 0 and no outline is drawn even though the thickness is positive.
                for (var pen = (int) StrokeThickness; pen > 0; pen -= 2)
                {
                    args.DrawingSession.DrawGeometry(geometry, offset, strokeColor, pen, strokeStyle);
                }
            }
            // The fill comes last and hides the inner half of the strokes.
            args.DrawingSession.FillGeometry(geometry, offset, fillBrush);
        }

        /// <summary>
        /// Positions the ink bounds vertically. Top and Stretch put the ink top one thickness below
        /// the top, and Center centers the ink height. Bottom ends the ink twice the thickness
        /// above the bottom: height 60, ink height 30, Y 5 and thickness 3 give 19, so the ink runs
        /// from 24 to 54.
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
        /// Horizontal counterpart that uses DrawBounds.X and Width in place of Y and Height.
        /// </summary>
        private static float GetHorizontalOffset(HorizontalAlignment alignment, CanvasTextLayout textLayout, double controlWidth, double strokeThickness)
        {
            var bounds = textLayout.DrawBounds;
            switch (alignment)
            {
                case HorizontalAlignment.Center:
                    return (float) ((controlWidth - bounds.Width)/2.0 - bounds.X);
                case HorizontalAlignment.Right:
                    // The two thickness terms net to one. Width 200, ink width 80, X 4 and
                    // thickness 3 give 113, so the ink ends at 197, one thickness in from the
                    // right edge.
                    return (float) (controlWidth - bounds.Width - bounds.X - 2*strokeThickness + strokeThickness);
                case HorizontalAlignment.Left:
                case HorizontalAlignment.Stretch:
                default:
                    return (float) (0 - bounds.X + strokeThickness);
            }
        }

        /// <summary>
        /// Both handlers request a redraw, since the layout and offsets depend on the current
        /// actual size.
        /// </summary>
        private void Current_Resuming(object sender, object e)
        {
            InvalidateCanvas();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateCanvas();
        }

        private void InvalidateCanvas()
        {
            _canvasControl?.Invalidate();
        }

        #endregion
    }
}
