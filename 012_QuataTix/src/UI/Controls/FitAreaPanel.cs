/*
 * Lays out children in a box whose size comes from Area and an aspect ratio, shrunk to fit the
 * offered space. MeasureOverride picks AspectSource, or FallbackAspectSource when AspectSource is
 * unusable, turns it and Area into a size with Math2D.FitWithinArea, scales that down against any
 * finite bound, and measures each child with it. ArrangeOverride places that box inside finalSize
 * and positions each child in it by the child's own alignment. Property changes only invalidate
 * measure once a first measure has run.
 */
using DravoNia.Foundation;
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls {
	public sealed class FitAreaPanel : Panel {
		public static readonly DependencyProperty AreaProperty
			= DependencyProperty.Register("Area", typeof(double), typeof(FitAreaPanel), new PropertyMetadata(0d, OnAspectSourcePropertyChanged));
		
		public static readonly DependencyProperty FallbackAspectSourceProperty
			= DependencyProperty.Register("FallbackAspectSource", typeof(Size), typeof(FitAreaPanel), new PropertyMetadata(new Size(4, 3), OnAspectSourcePropertyChanged));

		public static readonly DependencyProperty AspectSourceProperty
			= DependencyProperty.Register("AspectSource", typeof(Size), typeof(FitAreaPanel), new PropertyMetadata(default(Size), OnAspectSourcePropertyChanged));

		/// <summary>
		/// Set on every MeasureOverride path; until then the property callbacks skip
		/// InvalidateMeasure.
		/// </summary>
		private bool _isMeasured = false;



		/// <summary>
		/// Set as local values, so the panel is not stretched by its parent by default, though
		/// markup attributes can still replace them.
		/// </summary>
		public FitAreaPanel() {
			this.HorizontalAlignment = HorizontalAlignment.Center;
			this.VerticalAlignment = VerticalAlignment.Center;
		}



		public double Area {
			get { return (double)GetValue(AreaProperty); }
			set { SetValue(AreaProperty, value); }
		}

		public Size FallbackAspectSource {
			get { return (Size)GetValue(FallbackAspectSourceProperty); }
			set { SetValue(FallbackAspectSourceProperty, value); }
		}
		
		private static void OnAspectSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var panel = d as FitAreaPanel;
			if (panel == null) return;
			panel.OnAspectSourceChanged();
		}
		
		private void OnAspectSourceChanged() {
			if (!_isMeasured) {
				return;
			}
			this.InvalidateMeasure();
		}

		public Size AspectSource {
			get { return (Size)GetValue(AspectSourceProperty); }
			set { SetValue(AspectSourceProperty, value); }
		}
		
		/// <summary>
		/// Fits a child into the span from x to x + width. Its desired width is capped at width and
		/// placed by alignment, while Stretch takes the whole span. With x 0, width 100 and desired
		/// 40, Center gives childX 30 and Right gives childX 60. Any other enum value throws.
		/// </summary>
		private static void GetChildHorizontalLayout(double x, double width, double desiredWidth,
			HorizontalAlignment alignment, out double childX, out double childWidth) {
			double childSafeWidth = Math.Min(width, desiredWidth);

			switch (alignment) {
				case HorizontalAlignment.Left:
					childX = x;
					childWidth = childSafeWidth;
					break;
				case HorizontalAlignment.Center:
					childX = x + (width - childSafeWidth) * 0.5;
					childWidth = childSafeWidth;
					break;
				case HorizontalAlignment.Right:
					childX = x + width - childSafeWidth;
					childWidth = childSafeWidth;
					break;
				case HorizontalAlignment.Stretch:
					childX = x;
					childWidth = width;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		/// <summary>
		/// Vertical counterpart of GetChildHorizontalLayout, with the same capping and the same
		/// exception.
		/// </summary>
		private static void GetChildVerticalLayout(double y, double height, double desiredHeight,
			VerticalAlignment alignment, out double childY, out double childHeight) {
			double childSafeHeight = Math.Min(desiredHeight, height);

			switch (alignment) {
				case VerticalAlignment.Top:
					childY = y;
					childHeight = childSafeHeight;
					break;
				case VerticalAlignment.Center:
					childY = y + (height - childSafeHeight) * 0.5;
					childHeight = childSafeHeight;
					break;
				case VerticalAlignment.Bottom:
					childY = y + height - childSafeHeight;
					childHeight = childSafeHeight;
					break;
				case VerticalAlignment.Stretch:
					childY = y;
					childHeight = height;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		/// <summary>
		/// Elements that are not a FrameworkElement have no alignment properties, so they use
		/// Stretch both ways and fill clientRect.
		/// </summary>
		private Rect GetChildArrangeRect(Rect clientRect, UIElement child) {
			var desiredSize = child.DesiredSize;
			var horizontalAlignment = HorizontalAlignment.Stretch;
			var verticalAlignment = VerticalAlignment.Stretch;
			
			var fel = child as FrameworkElement;
			if (fel != null) {
				horizontalAlignment = fel.HorizontalAlignment;
				verticalAlignment = fel.VerticalAlignment;
			}

			double x, width, y, height;
			GetChildHorizontalLayout(clientRect.X, clientRect.Width, desiredSize.Width, horizontalAlignment, out x, out width);
			GetChildVerticalLayout(clientRect.Y, clientRect.Height, desiredSize.Height, verticalAlignment, out y, out height);
			return new Rect(x, y, width, height);
		}
		
		/// <summary>
		/// The panel's own DesiredSize from measure is the box. If the box exceeds finalSize in
		/// either dimension, it is first shrunk with Math2D.CreateUniformSize and then placed
		/// within finalSize by Math2D.CreateUniformRect. All children share that clientRect, yet
		/// the full finalSize is reported.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize) {
			var desiredSize = this.DesiredSize;
			if (desiredSize.Height > finalSize.Height || desiredSize.Width > finalSize.Width) {
				desiredSize = Math2D.CreateUniformSize(desiredSize, finalSize);
			}

			var clientRect = Math2D.CreateUniformRect(desiredSize, finalSize);

			foreach (var child in this.Children) {
				var arrangeRect = GetChildArrangeRect(clientRect, child);
				child.Arrange(arrangeRect);
			}
			return finalSize;
		}
		
		/// <summary>
		/// The default AspectSource of 0 by 0 fails this check, so the fallback (4 by 3 unless
		/// changed) applies until AspectSource is given a usable size.
		/// </summary>
		private Size EnableAspectSource {
			get {
				var aspectSource = this.AspectSource;
				
				if (Math2D.IsNaNOrInfinityOrZero(aspectSource.Width, 1e-10) || 
					Math2D.IsNaNOrInfinityOrZero(aspectSource.Height, 1e-10)) 
				{
					return this.FallbackAspectSource;
				}

				return aspectSource;
			}
		}

		/// <summary>
		/// The fallback is checked again here because it can itself be set unusable. That case, or
		/// an unusable Area such as the default 0, measures the children freely instead.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize) {
			var aspectSource = this.EnableAspectSource;
			var area = this.Area;

			if (Math2D.IsNaNOrInfinityOrZero(aspectSource.Width, 1e-10) || 
				Math2D.IsNaNOrInfinityOrZero(aspectSource.Height, 1e-10) || 
				Math2D.IsNaNOrInfinityOrZero(area, 1e-10)) {
				var allResult = this.MeasureChildrenIgnoreAspectRatio(availableSize);
				_isMeasured = true;
				return allResult;
			}

			var outputSize = Math2D.FitWithinArea(area, aspectSource);
			
			bool isWidthInfinity = double.IsInfinity(availableSize.Width);
			bool isHeightInfinity = double.IsInfinity(availableSize.Height);

			// With no bound at all the box is used as is. Every branch returns the box, not the
			// children's desired sizes.
			if (isWidthInfinity && isHeightInfinity) {
				foreach (UIElement child in this.Children) {
					child.Measure(outputSize);
				}
				_isMeasured = true;
				return outputSize;
			} else if (isWidthInfinity) {
				// Only height is bounded, so an oversized box is scaled down keeping its ratio. A
				// 400 by 300 box with 150 available gives a factor of 0.5 and a size of 200 by
				// 150.
				if (outputSize.Height > availableSize.Height) {
					double factor = availableSize.Height / outputSize.Height;
					outputSize = new Size(outputSize.Width * factor, availableSize.Height);
				}
				
				foreach (UIElement child in this.Children) {
					child.Measure(outputSize);
				}
				_isMeasured = true;
				return outputSize;
			} else if (isHeightInfinity) {
				if (outputSize.Width > availableSize.Width) {
					double factor = availableSize.Width / outputSize.Width;
					outputSize = new Size(availableSize.Width, outputSize.Height * factor);
				}
				
				foreach (UIElement child in this.Children) {
					child.Measure(outputSize);
				}
				_isMeasured = true;
				return outputSize;
			} else {
				// With both bounds finite, an oversized box is shrunk against availableSize.
				if (outputSize.Height > availableSize.Height || outputSize.Width > availableSize.Width) {
					outputSize = Math2D.CreateUniformSize(outputSize, availableSize);
				}
				
				foreach (UIElement child in this.Children) {
					child.Measure(outputSize);
				}
				_isMeasured = true;
				return outputSize;
			}
		}

		/// <summary>
		/// Measures each child with the whole available size and returns the largest width and the
		/// largest height, which may come from different children. With no children it returns 0 by
		/// 0.
		/// </summary>
		private Size MeasureChildrenIgnoreAspectRatio(Size availableSize) {
			double maxDesiredWidth = 0.0;
			double maxDesiredHeight = 0.0;
			
			foreach (var child in this.Children) {
				child.Measure(availableSize);
				var desiredSize = child.DesiredSize;
				maxDesiredWidth = Math.Max(maxDesiredWidth, desiredSize.Width);
				maxDesiredHeight = Math.Max(maxDesiredHeight, desiredSize.Height);
			}

			return new Size(maxDesiredWidth, maxDesiredHeight);
		}
	}
}
