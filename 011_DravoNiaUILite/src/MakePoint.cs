/*
 * Turns two separately settable doubles, X and Y, into a single Point, so a composed value can be
 * bound from XAML. A change to X or Y runs one shared callback that rebuilds Point from both
 * current values, so Point always follows the latest pair.
 */
using Windows.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite {
  public sealed class MakePoint : DependencyObject {
    public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(MakePoint), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(MakePoint), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    /// <summary>
    /// Point has no change callback. A value written to it directly is replaced on the next X or Y
    /// change.
    /// </summary>
    public static readonly DependencyProperty PointProperty = DependencyProperty.Register("Point", typeof(Point), typeof(MakePoint), new PropertyMetadata(default(Point)));

    public double X {
      get { return (double) GetValue(XProperty); }
      set { SetValue(XProperty, value); }
    }

    public double Y {
      get { return (double) GetValue(YProperty); }
      set { SetValue(YProperty, value); }
    }

    public Point Point {
      get { return (Point) GetValue(PointProperty); }
      set { SetValue(PointProperty, value); }
    }

    private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var makePoint = d as MakePoint;
      if (makePoint != null) {
        makePoint.OnOperandChanged(e);
      }
    }

    private void OnOperandChanged(DependencyPropertyChangedEventArgs e) {
      Point = new Point(X, Y);
    }
  }
}
