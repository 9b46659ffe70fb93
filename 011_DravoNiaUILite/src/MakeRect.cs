/*
 * Builds a Windows.Foundation.Rect from four bindable doubles: X, Y, Width and Height. A change to
 * any of the four triggers the shared callback, which rebuilds Rect from all current values. It
 * writes the result through the private setter, so Rect is read-only to outside code and tracks
 * the operands.
 */
using Windows.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite {
  public sealed class MakeRect : DependencyObject {
    public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(MakeRect), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(MakeRect), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(MakeRect), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(MakeRect), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    /// <summary>
    /// Until the first operand change, Rect stays at default(Rect): the origin with zero width and
    /// height, which matches the 0.0 operand defaults.
    /// </summary>
    public static readonly DependencyProperty RectProperty = DependencyProperty.Register("Rect", typeof(Rect), typeof(MakeRect), new PropertyMetadata(default(Rect)));

    public double X {
      get { return (double) GetValue(XProperty); }
      set { SetValue(XProperty, value); }
    }

    public double Y {
      get { return (double) GetValue(YProperty); }
      set { SetValue(YProperty, value); }
    }

    public double Width {
      get { return (double) GetValue(WidthProperty); }
      set { SetValue(WidthProperty, value); }
    }

    public double Height {
      get { return (double) GetValue(HeightProperty); }
      set { SetValue(HeightProperty, value); }
    }

    public Rect Rect {
      get { return (Rect) GetValue(RectProperty); }
      private set { SetValue(RectProperty, value); }
    }

    private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var makeRect = d as MakeRect;
      if (makeRect != null) {
        makeRect.OnOperandChanged(e);
      }
    }

    private void OnOperandChanged(DependencyPropertyChangedEventArgs e) {
      // Each operand set produces its own Rect, so setting Width to 100 and then Height to 50
      // passes through Rect(0, 0, 100, 0). Rect's constructor throws for a negative Width or
      // Height.
      Rect = new Rect(X, Y, Width, Height);
    }
  }
}
