/*
 * Produces a Thickness from four bindable edge values that takes effect only while IsEnabled is
 * true. Left, Top, Right, Bottom and IsEnabled all share one change callback, so toggling
 * IsEnabled recomputes the result just as editing an edge does. While disabled, the output is a
 * uniform zero Thickness. The edge values are kept, so re-enabling restores them.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite {
  public sealed class MakeThickness : DependencyObject {
    public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(MakeThickness), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(MakeThickness), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty RightProperty = DependencyProperty.Register("Right", typeof(double), typeof(MakeThickness), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    public static readonly DependencyProperty BottomProperty = DependencyProperty.Register("Bottom", typeof(double), typeof(MakeThickness), new PropertyMetadata(0.0, OnOperandPropertyChanged));
    /// <summary>
    /// IsEnabled defaults to false, so edge values set on their own leave Thickness at zero until
    /// IsEnabled is turned on.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(Boolean), typeof(MakeThickness), new PropertyMetadata(false, OnOperandPropertyChanged));
    public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness", typeof(Thickness), typeof(MakeThickness), new PropertyMetadata(default(Thickness)));

    public double Left {
      get { return (double) GetValue(LeftProperty); }
      set { SetValue(LeftProperty, value); }
    }

    public double Top {
      get { return (double) GetValue(TopProperty); }
      set { SetValue(TopProperty, value); }
    }

    public double Right {
      get { return (double) GetValue(RightProperty); }
      set { SetValue(RightProperty, value); }
    }

    public double Bottom {
      get { return (double) GetValue(BottomProperty); }
      set { SetValue(BottomProperty, value); }
    }

    public Boolean IsEnabled {
      get { return (Boolean) GetValue(IsEnabledProperty); }
      set { SetValue(IsEnabledProperty, value); }
    }

    public Thickness Thickness {
      get { return (Thickness) GetValue(ThicknessProperty); }
      private set { SetValue(ThicknessProperty, value); }
    }

    /// <summary>
    /// One callback serves all five operands. The cast check skips any object that is not a
    /// MakeThickness.
    /// </summary>
    private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var makeThickness = d as MakeThickness;
      if (makeThickness != null) {
        makeThickness.OnOperandChanged(e);
      }
    }

    private void OnOperandChanged(DependencyPropertyChangedEventArgs e) {
      // Example: with Left 5 and Top 2 already set, switching IsEnabled to true yields
      // Thickness(5, 2, 0, 0). Switching it back to false yields Thickness(0), while Left and Top
      // still read 5 and 2.
      if (IsEnabled) {
        Thickness = new Thickness(Left, Top, Right, Bottom);
      }
      else {
        Thickness = new Thickness(0);
      }
    }
  }
}
