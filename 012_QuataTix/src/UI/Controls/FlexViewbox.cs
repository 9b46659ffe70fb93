/*
 * Sizes and places its content according to a FlexViewboxLayout, which carries a mode and a design
 * size. With mode None, or a design width or height that is unusable, it falls back to
 * ContentControl layout at scale 1. In Scaling mode, children are arranged at the design size,
 * centred, and the template's ContentTransform scales them. In the other modes, children are
 * measured at a size derived from the design ratio and arranged through ChildrenLayoutHelper at
 * scale 1.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System;
using System.Linq;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.Controls {
	/// <summary>
	/// Viewbox 拡張版だが、根本が異なる仕様となっており、異なる動作をすることがあるので移行目的では使用しない
	/// </summary>
	public sealed class FlexViewbox : ContentControl {
		public static readonly DependencyProperty ViewboxLayoutProperty
			= DependencyProperty.Register("ViewboxLayout", typeof(FlexViewboxLayout), typeof(FlexViewbox), new PropertyMetadata(FlexViewboxLayout.Disabled, OnViewboxLayoutPropertyChanged));

		/// <summary>
		/// Set on every MeasureOverride path; a layout change before the first measure triggers no
		/// invalidation.
		/// </summary>
		private bool _isMeasured = false;
		/// <summary>
		/// Template part found in OnApplyTemplate; SetContentScale requires it to be present.
		/// </summary>
		private ScaleTransform _contentTransform;

		/// <summary>
		/// Layout changes are ignored in the designer.
		/// </summary>
		private static void OnViewboxLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (DesignMode.DesignModeEnabled) return;
			
			var control = d as FlexViewbox;
			if (control == null) return;
			control.OnViewboxLayoutChanged();
		}

		/// <summary>
		/// Children are invalidated as well as the control, so they are measured again against the
		/// new layout.
		/// </summary>
		private void OnViewboxLayoutChanged() {
			if (!_isMeasured) return;

			foreach (var child in this.GetChildren()) {
				child.InvalidateMeasure();
			}

			this.InvalidateMeasure();
		}

		public FlexViewboxLayout ViewboxLayout {
			get {
				object value = GetValue(ViewboxLayoutProperty);
				// Any stored value that is not a FlexViewboxLayout reads as Disabled.
				if (value is FlexViewboxLayout) return (FlexViewboxLayout)value;
				return FlexViewboxLayout.Disabled;
			}
			set { SetValue(ViewboxLayoutProperty, value); }
		}

		public FlexViewbox() {
			this.DefaultStyleKey = typeof(FlexViewbox);
		}

		protected override void OnApplyTemplate() {
			base.OnApplyTemplate();
			_contentTransform = this.GetTemplateChild("ContentTransform") as ScaleTransform;
		}

		private void SetContentScale(double scale) {
			_contentTransform.ScaleX = scale;
			_contentTransform.ScaleY = scale;
		}

		protected override Size ArrangeOverride(Size finalSize) {
			if (this.ViewboxLayout.Mode == FlexViewboxMode.None || 
				Math2D.IsNaNOrInfinityOrZero(this.ViewboxLayout.ContentWidth, 1e-10) ||
				Math2D.IsNaNOrInfinityOrZero(this.ViewboxLayout.ContentHeight, 1e-10)) {
				SetContentScale(1);
				return base.ArrangeOverride(finalSize);
			}

			var children = this.GetChildren();

			// The scale is the smaller of the two ratios, so the whole design fits. For finalSize
			// 800 by 600 and a design of 400 by 400, the factors are 2 and 1.5, giving a scale of
			// 1.5. Each child is arranged at the design size, centred as if unscaled: x = 400 -
			// 200 = 200 and y = 300 - 200 = 100.
			if (this.ViewboxLayout.Mode == FlexViewboxMode.Scaling) {
				double horizontalFactor = finalSize.Width / ViewboxLayout.ContentWidth;
				double verticalFactor = finalSize.Height / ViewboxLayout.ContentHeight;
				double scale = Math.Min(horizontalFactor, verticalFactor);
				SetContentScale(scale);
				
				foreach (var child in children) {
					double x = finalSize.Width * 0.5 - ViewboxLayout.ContentWidth * 0.5;
					double y = finalSize.Height * 0.5 - ViewboxLayout.ContentHeight * 0.5;
					child.Arrange(new Rect(x, y, ViewboxLayout.ContentWidth, ViewboxLayout.ContentHeight));
				}

				return finalSize;
			} else {
				SetContentScale(1);
				ChildrenLayoutHelper.ArrangeChildren(children, finalSize, this.DesiredSize);
				return finalSize;
			}

		}


		protected override Size MeasureOverride(Size availableSize) {
			if (this.ViewboxLayout.Mode == FlexViewboxMode.None ||
				Math2D.IsNaNOrInfinityOrZero(this.ViewboxLayout.ContentWidth, 1e-10) ||
				Math2D.IsNaNOrInfinityOrZero(this.ViewboxLayout.ContentHeight, 1e-10)) {
				var ret = base.MeasureOverride(availableSize);
				_isMeasured = true;
				return ret;
			}

			var children = this.GetChildren();
			bool isWidthInfinity = double.IsInfinity(availableSize.Width);
			bool isHeightInfinity = double.IsInfinity(availableSize.Height);

			// Scaling mode claims all of a finite available size, since arrange computes the scale
			// from the final size. Only an unbounded dimension returns the children's measured
			// size.
			if (this.ViewboxLayout.Mode == FlexViewboxMode.Scaling) {
				var retSize = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
				_isMeasured = true;

				if (isWidthInfinity || isHeightInfinity) {
					return retSize;
				} else {
					return availableSize;
				}
			}

			// With both dimensions unbounded, the children's desired size is multiplied by factors
			// taken from the rect that Math2D.CreateUniformRect gives for it against the design
			// size. Each factor is the rect's extent plus twice its offset, divided by the design
			// extent.
			if (isWidthInfinity && isHeightInfinity) {
				var desiredSize = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
				_isMeasured = true;

				var outputRect = Math2D.CreateUniformRect(desiredSize.Width, desiredSize.Height,
					ViewboxLayout.ContentWidth, ViewboxLayout.ContentHeight);

				double horizontalFactor = (outputRect.X * 2 + outputRect.Width) / ViewboxLayout.ContentWidth;
				double verticalFactor = (outputRect.Y * 2 + outputRect.Height) / ViewboxLayout.ContentHeight;

				return new Size(desiredSize.Width * horizontalFactor, desiredSize.Height * verticalFactor);
			} else if (isWidthInfinity) {
				var desiredSize = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
				_isMeasured = true;

				// With width unbounded, the width is derived from the height by the design aspect
				// ratio of width to height.
				double factor = ViewboxLayout.ContentWidth / ViewboxLayout.ContentHeight;
				return new Size(desiredSize.Height * factor, desiredSize.Height);
			} else if (isHeightInfinity) {
				var desiredSize = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
				_isMeasured = true;

				// Height follows width by the design ratio: a design of 400 by 300 and a desired
				// width of 200 give a height of 150.
				double factor = ViewboxLayout.ContentHeight / ViewboxLayout.ContentWidth;
				return new Size(desiredSize.Width, desiredSize.Width * factor);
			} else {
				// With both dimensions bounded, children are measured with the design size fitted
				// into availableSize by Math2D.CreateUniformSize. That size is returned whatever
				// the children want.
				var destSize = Math2D.CreateUniformSize(new Size(ViewboxLayout.ContentWidth, ViewboxLayout.ContentHeight), availableSize);
				ChildrenLayoutHelper.MeasureChildren(children, destSize);
				_isMeasured = true;
				return destSize;
			}
		}
	}

	/// <summary>
	/// Immutable mode and design size, built only through Disabled, Stretch or Scale because the
	/// constructor is private. The NaN sizes in Disabled also send FlexViewbox to its fallback
	/// layout.
	/// </summary>
	public struct FlexViewboxLayout {
		private readonly FlexViewboxMode _mode;
		private readonly double _contentWidth;
		private readonly double _contentHeight;

		public static FlexViewboxLayout Disabled = new FlexViewboxLayout(FlexViewboxMode.None, double.NaN, double.NaN);

		public static FlexViewboxLayout Stretch(double contentWidth, double contentHeight) {
			return new FlexViewboxLayout(FlexViewboxMode.Stretch, contentWidth, contentHeight);
		}

		public static FlexViewboxLayout Scale(double contentWidth, double contentHeight) {
			return new FlexViewboxLayout(FlexViewboxMode.Scaling, contentWidth, contentHeight);
		}

		private FlexViewboxLayout(FlexViewboxMode mode, double contentWidth, double contentHeight) {
			this._mode = mode;
			this._contentWidth = contentWidth;
			this._contentHeight = contentHeight;
		}

		public double ContentWidth {
			get { return this._contentWidth; }
		}

		public double ContentHeight {
			get { return this._contentHeight; }
		}

		public FlexViewboxMode Mode {
			get { return this._mode; }
		}
	}
}
