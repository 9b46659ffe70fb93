// Plain stand-in for the maker's DirectX renderer DravoNiaDX, which is not served: the layers that a panel or an
// image renderer composes. They draw nothing; they hold the values they are given and bound to.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace DravoNiaDX
{
    public interface IDXLayer
    {
    }

    /// <summary>The device resources that a panel or a renderer hands to the layers it will compose.</summary>
    public sealed class DXResourceTransit
    {
    }

    /// <summary>An empty layer that keeps a slot of a panel.</summary>
    public sealed class DXPlaceholderLayer : IDXLayer
    {
        public DXPlaceholderLayer(bool isLoading)
        {
        }
    }

    /// <summary>A background layer with a timeline and, optionally, a narration track.</summary>
    public class DXPlayer : DependencyObject, IDXLayer
    {
        public static readonly DependencyProperty HasAudioProperty = Register("HasAudio", typeof(bool), false);
        public static readonly DependencyProperty IsSeekingProperty = Register("IsSeeking", typeof(bool), false);
        public static readonly DependencyProperty PlayEndedCommandProperty = Register("PlayEndedCommand", typeof(ICommand), null);
        public static readonly DependencyProperty IsPlayEndedProperty = Register("IsPlayEnded", typeof(bool), false);
        public static readonly DependencyProperty IsPlayingProperty = Register("IsPlaying", typeof(bool), false);
        public static readonly DependencyProperty DurationSecondsProperty = Register("DurationSeconds", typeof(double), 0.0);
        public static readonly DependencyProperty CurrentSecondsProperty = Register("CurrentSeconds", typeof(double), 0.0);
        public static readonly DependencyProperty VolumeProperty = Register("Volume", typeof(double), 1.0);
        public static readonly DependencyProperty IsMutedProperty = Register("IsMuted", typeof(bool), false);
        public static readonly DependencyProperty IsSystemMutedProperty = Register("IsSystemMuted", typeof(bool), false);
        public static readonly DependencyProperty LimitPlayRangeProperty = Register("LimitPlayRange", typeof(bool), true);

        protected static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(DXPlayer), new PropertyMetadata(defaultValue));

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        /// <summary>The narration, which starts at startSeconds on the timeline, is not played here.</summary>
        public void AttachAudioStream(double startSeconds, IRandomAccessStream stream) => SetValue(HasAudioProperty, true);

        public void DetachAudioStream() => SetValue(HasAudioProperty, false);
    }

    public sealed class DXColorLayer : DXPlayer
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(DXColorLayer), new PropertyMetadata(null));

        public DXColorLayer(DXResourceTransit transit, Size size)
        {
        }

        public SolidColorBrush Color
        {
            get { return (SolidColorBrush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }

    public sealed class DXAudioLayer : DXPlayer
    {
        public static readonly DependencyProperty InSecondsProperty =
            DependencyProperty.Register("InSeconds", typeof(double), typeof(DXAudioLayer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty OutSecondsProperty =
            DependencyProperty.Register("OutSeconds", typeof(double), typeof(DXAudioLayer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(DXAudioLayer), new PropertyMetadata(null));

        public DXAudioLayer(DXResourceTransit transit, Size size, IRandomAccessStream stream, string path)
        {
        }
    }

    public sealed class DXVideoLayer : DXPlayer
    {
        public static readonly DependencyProperty InSecondsProperty =
            DependencyProperty.Register("InSeconds", typeof(double), typeof(DXVideoLayer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty OutSecondsProperty =
            DependencyProperty.Register("OutSeconds", typeof(double), typeof(DXVideoLayer), new PropertyMetadata(0.0));

        public DXVideoLayer(DXResourceTransit transit, Size size, IRandomAccessStream stream, string path)
        {
        }
    }

    public sealed class DXPdfPageLayer : DXPlayer
    {
        public DXPdfPageLayer(DXResourceTransit transit, PdfDocument document, uint pageIndex)
        {
        }
    }

    /// <summary>A still picture as a background; the image is not drawn.</summary>
    public sealed class DXImageLayer : DXPlayer
    {
        public DXImageLayer(DXResourceTransit transit, DXImageSource source)
        {
        }
    }

    /// <summary>The box that an icon path is laid out in.</summary>
    public sealed class DXPathLayout
    {
        public DXPathLayout(Size canvasSize, float unitSize, float maxScale)
        {
            CanvasSize = canvasSize;
        }

        public Size CanvasSize { get; }
    }

    public sealed class DXPathLayer : DependencyObject, IDXLayer
    {
    }

    public sealed class DXTextLayer : DependencyObject, IDXLayer
    {
        public static readonly DependencyProperty TextProperty = Register("Text", typeof(string), string.Empty);
        public static readonly DependencyProperty ForegroundProperty = Register("Foreground", typeof(Brush), null);
        public static readonly DependencyProperty FontSizeProperty = Register("FontSize", typeof(double), 14.0);
        public static readonly DependencyProperty TextAlignmentProperty = Register("TextAlignment", typeof(TextAlignment), TextAlignment.Left);
        public static readonly DependencyProperty VerticalAlignmentProperty = Register("VerticalAlignment", typeof(VerticalAlignment), VerticalAlignment.Top);
        public static readonly DependencyProperty IsVisibleProperty = Register("IsVisible", typeof(bool), true);
        public static readonly DependencyProperty ShowOnlyTextPlaceholderProperty = Register("ShowOnlyTextPlaceholder", typeof(bool), false);

        private static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(DXTextLayer), new PropertyMetadata(defaultValue));

        private readonly Size _canvasSize;

        public DXTextLayer(DXResourceTransit transit, Size canvasSize)
        {
            _canvasSize = canvasSize;
        }

        public Thickness Padding { get; set; }
        public FontFamily FontFamily { get; set; }
        public Brush Background { get; set; }

        /// <summary>True when the point, in canvas units, falls inside the padded text box while there is text to show.</summary>
        public bool HitTest(Point point)
        {
            if (!(bool)GetValue(IsVisibleProperty) || string.IsNullOrEmpty((string)GetValue(TextProperty))) return false;
            return point.X >= Padding.Left && point.Y >= Padding.Top &&
                   point.X <= _canvasSize.Width - Padding.Right && point.Y <= _canvasSize.Height - Padding.Bottom;
        }
    }

    public enum DXTrajectoryMode { Point, Circle, Line, Path }

    public struct DXTrajectoryPoint
    {
        public string Id { get; set; }
        public Point Position { get; set; }
        public ulong Microseconds { get; set; }
        public DXTrajectoryMode Mode { get; set; }
        public Color Color { get; set; }
        public double Duration { get; set; }
        public double PivotRadius { get; set; }
        public double RangeRadius { get; set; }
    }

    /// <summary>Keeps the pointer points of the last BufferingSeconds.</summary>
    public sealed class DXTrajectoryPointerPlayer : IDXLayer
    {
        private readonly List<DXTrajectoryPoint> _points = new List<DXTrajectoryPoint>();

        public DXTrajectoryPointerPlayer(DXResourceTransit transit, double bufferingSeconds)
        {
            BufferingSeconds = bufferingSeconds;
        }

        public double BufferingSeconds { get; set; }

        public void PushPoint(DXTrajectoryPoint point)
        {
            var window = (ulong)Math.Max(0.0, BufferingSeconds * 1000000.0);
            _points.Add(point);
            _points.RemoveAll(p => p.Microseconds + window < point.Microseconds);
        }
    }
}
