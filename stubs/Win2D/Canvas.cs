// Stands in for Win2D's Microsoft.Graphics.Canvas namespace (a Direct2D renderer, not served):
// only the members the app calls. It keeps no device and draws nothing.
using System.Numerics;
using Windows.Foundation;
using Windows.UI;
using Microsoft.Graphics.Canvas.Brushes;
using Microsoft.Graphics.Canvas.Geometry;

namespace Microsoft.Graphics.Canvas
{
    /// <summary>Something drawing resources are created on.</summary>
    public interface ICanvasResourceCreator
    {
    }

    /// <summary>A drawing session; its calls draw nothing.</summary>
    public sealed class CanvasDrawingSession
    {
        public void DrawGeometry(CanvasGeometry geometry, Vector2 offset, Color color, float strokeWidth, CanvasStrokeStyle strokeStyle)
        {
        }

        public void FillGeometry(CanvasGeometry geometry, Vector2 offset, ICanvasBrush brush)
        {
        }
    }
}

namespace Microsoft.Graphics.Canvas.Brushes
{
    public interface ICanvasBrush
    {
    }

    public sealed class CanvasSolidColorBrush : ICanvasBrush
    {
        public CanvasSolidColorBrush(ICanvasResourceCreator resourceCreator, Color color)
        {
        }
    }
}

namespace Microsoft.Graphics.Canvas.Geometry
{
    using Microsoft.Graphics.Canvas.Text;

    public enum CanvasLineJoin
    {
        Bevel,
    }

    public sealed class CanvasStrokeStyle
    {
        public CanvasLineJoin LineJoin { get; set; }
    }

    /// <summary>A geometry; it holds no outline.</summary>
    public sealed class CanvasGeometry
    {
        private CanvasGeometry()
        {
        }

        public static CanvasGeometry CreateText(CanvasTextLayout textLayout)
        {
            return new CanvasGeometry();
        }
    }
}

namespace Microsoft.Graphics.Canvas.Text
{
    using Windows.UI.Text;

    public enum CanvasWordWrapping
    {
        NoWrap,
    }

    public enum CanvasVerticalAlignment
    {
        Top,
    }

    public enum CanvasHorizontalAlignment
    {
        Left,
    }

    public sealed class CanvasTextFormat
    {
        public string FontFamily { get; set; }
        public float FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public CanvasWordWrapping WordWrapping { get; set; }
        public CanvasVerticalAlignment VerticalAlignment { get; set; }
        public CanvasHorizontalAlignment HorizontalAlignment { get; set; }
    }

    /// <summary>A text layout; with no text engine its ink bounds are empty.</summary>
    public sealed class CanvasTextLayout
    {
        public CanvasTextLayout(ICanvasResourceCreator resourceCreator, string textString, CanvasTextFormat textFormat, float requestedWidth, float requestedHeight)
        {
        }

        public Rect DrawBounds { get { return new Rect(); } }
    }
}
