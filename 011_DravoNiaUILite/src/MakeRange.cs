/*
 * Composes a DravoNia.Foundation.Range from bindable Minimum and Maximum doubles. A change to
 * either one runs the shared static callback, which forwards to the instance and rebuilds Range
 * from both current values. Range itself can only be written here, through its private setter.
 */
using Windows.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite {
  public sealed class MakeRange : DependencyObject {
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(MakeRange), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(MakeRange), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(DravoNia.Foundation.Range), typeof(MakeRange), new PropertyMetadata(default(DravoNia.Foundation.Range)));

    public double Minimum {
      get { return (double) GetValue(MinimumProperty); }
      set { SetValue(MinimumProperty, value); }
    }

    public double Maximum {
      get { return (double) GetValue(MaximumProperty); }
      set { SetValue(MaximumProperty, value); }
    }

    public DravoNia.Foundation.Range Range {
      get { return (DravoNia.Foundation.Range) GetValue(RangeProperty); }
      private set { SetValue(RangeProperty, value); }
    }

    private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var makeRange = d as MakeRange;
      if (makeRange != null) {
        makeRange.OnOperandChanged(e);
      }
    }

    /// <summary>
    /// Both bounds are passed as they stand and are not checked for order. Setting Minimum to 10
    /// and then Maximum to 20 first yields Range(10, 0) and then Range(10, 20).
    /// </summary>
    private void OnOperandChanged(DependencyPropertyChangedEventArgs e) {
      Range = new DravoNia.Foundation.Range(Minimum, Maximum);
    }
  }
}
