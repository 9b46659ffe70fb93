/*
 * Computes a GridLength from four bindable inputs as Value times Scale plus Translate, with
 * negative results clamped to zero, in the unit given by UnitType. Any input change recomputes it
 * into the read-only GridLength property, which XAML can bind to.
 */
using System;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite {
	// http://stackoverflow.com/questions/4597360/binding-gridlength-in-viewbox-by-xpath/4601920#4601920
	public sealed class MakeGridLength : DependencyObject {
		public static readonly DependencyProperty UnitTypeProperty = DependencyProperty.Register(
			"UnitType",
			typeof(GridUnitType),
			typeof(MakeGridLength),
			new PropertyMetadata(GridUnitType.Star, OnOperandPropertyChanged));

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value",
			typeof(double),
			typeof(MakeGridLength),
			new PropertyMetadata(0.0, OnOperandPropertyChanged));

		public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
			"Scale",
			typeof(double),
			typeof(MakeGridLength),
			new PropertyMetadata(1.0, OnOperandPropertyChanged));

		public static readonly DependencyProperty TranslateProperty = DependencyProperty.Register(
			"Translate",
			typeof(double),
			typeof(MakeGridLength),
			new PropertyMetadata(0.0, OnOperandPropertyChanged));

		/// <summary>
		/// Holds the parameterless GridLength until some input changes, because default values do
		/// not raise the change callbacks.
		/// </summary>
		public static readonly DependencyProperty GridLengthProperty = DependencyProperty.Register(
			"GridLength",
			typeof(GridLength),
			typeof(MakeGridLength),
			new PropertyMetadata(new GridLength()));

		public GridUnitType UnitType {
			get { return (GridUnitType)GetValue(UnitTypeProperty); }
			set { SetValue(UnitTypeProperty, value); }
		}

		public double Value {
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public double Scale {
			get { return (double)GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}

		public double Translate {
			get { return (double)GetValue(TranslateProperty); }
			set { SetValue(TranslateProperty, value); }
		}

		public GridLength GridLength {
			get { return (GridLength)GetValue(GridLengthProperty); }
			private set { SetValue(GridLengthProperty, value); }
		}

		private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var makeGridLength = d as MakeGridLength;
			if(makeGridLength == null) {
				return;
			}
			makeGridLength.OnOperandChanged();
		}

		private void OnOperandChanged() {
			// Value 100, Scale 0.5 and Translate -20 give 30; with Translate -80 the sum of -30 is
			// clamped to 0.
			GridLength = new GridLength(Math.Max(0, Value * Scale + Translate), UnitType);
		}
	}
}
