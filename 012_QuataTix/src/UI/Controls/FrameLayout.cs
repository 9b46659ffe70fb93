/*
 * Overlays every child on the full panel area and sizes the panel from its own Width, Height and
 * Min/Max limits and from children marked Content. MeasureOverride measures Content children first
 * and grows the panel to their desired size in any dimension that has no explicit size. It then
 * measures Background children with the resulting size, and ArrangeOverride gives each child the
 * whole finalSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls {
	/// <summary>
	/// 各子要素をMargin, Alignment式で配置するコンテナ。 配置方式は<see cref="FrameLayoutChildType"/>にによって異なる。
	/// </summary>
	/// <remarks>
	///	決まったサイズを持つパネル。
	///	すべての子要素のサイズは同じ値になる。
	///	子要素のサイズは、<see cref="FrameLayout.ChildTypeProperty"/> によって決まる。
	///	<see cref="FrameLayoutChildType.Content"/> が指定された要素の最大サイズが、他の子要素のサイズとなる。
	///	<see cref="FrameLayout.WidthProperty"/> と <see cref="FrameLayout.HeightProperty"/> が設定されてい
	///	る場合、<see cref="FrameLayoutChildType.Content"/> が指定された子要素は、それぞれのディメンションのサ
	///	イズ制限を得る 。この結果、設定によっては子要素がパネルに収まらなくなる場合があり、その場合には親要素
	///	の境界線は無視され、収まりきらない部分ははみ出す。
	/// </remarks>
	public class FrameLayout : Panel {

		/// <summary>
		/// Attached per child; a child without it set counts as Content.
		/// </summary>
		public static readonly DependencyProperty ChildTypeProperty =
			DependencyProperty.RegisterAttached("ChildType", typeof(FrameLayoutChildType), typeof(FrameLayout), new PropertyMetadata(FrameLayoutChildType.Content));

		public static void SetChildType(UIElement element, FrameLayoutChildType childType) {
			element.SetValue(ChildTypeProperty, childType);
		}

		public static FrameLayoutChildType GetChildType(UIElement element) {
			return (FrameLayoutChildType)element.GetValue(ChildTypeProperty);
		}

		protected override Size MeasureOverride(Size availableSize) {
			double width = base.Width;

			double height = base.Height;

			double minWidth = base.MinWidth;

			double minHeight = base.MinHeight;

			double maxWidth = base.MaxWidth;

			double maxHeight = base.MaxHeight;

			// An explicit Width or Height fixes that dimension. Otherwise the dimension grows from
			// the minimums and from the children, capped by the maximum.
			bool isWidthChecking = !double.IsNaN(width);

			bool isHeightChecking = !double.IsNaN(height);

			var size = new Size(minWidth, base.MinHeight);

			if (isWidthChecking) {
				size.Width = width;
			}

			if (isHeightChecking) {
				size.Height = height;
			}

			// An open dimension first grows to the largest MinWidth or MinHeight among
			// FrameworkElement children, clamped to MaxWidth or MaxHeight.
			if (!isWidthChecking || !isHeightChecking) {
				foreach (UIElement child in base.Children) {
					FrameworkElement frameworkElement = child as FrameworkElement;
					if (frameworkElement != null) {
						if (!isWidthChecking) {
							size.Width = Math.Max(size.Width, frameworkElement.MinWidth);
						}

						if (!isHeightChecking) {
							size.Height = Math.Max(size.Height, frameworkElement.MinHeight);
						}
					}
				}

				if (!isWidthChecking) {
					size.Width = Math.Min(size.Width, maxWidth);
				}

				if (!isHeightChecking) {
					size.Height = Math.Min(size.Height, maxHeight);
				}
			}

			// Content children get the available size clamped between Min and Max, or the explicit
			// size. With MinWidth 0, MaxWidth 300 and 500 available, they are measured with width
			// 300.
			var contentSize = new Size(Math.Min(Math.Max(availableSize.Width, minWidth), maxWidth), Math.Min(Math.Max(availableSize.Height, minHeight), maxHeight));

			if (isWidthChecking) {
				contentSize.Width = width;
			}

			if (isHeightChecking) {
				contentSize.Height = height;
			}

			foreach (UIElement child in base.Children) {
				if (GetChildType(child) == FrameLayoutChildType.Content) {
					child.Measure(contentSize);
					if (!isWidthChecking) {
						size.Width = Math.Max(size.Width, child.DesiredSize.Width);
					}

					if (!isHeightChecking) {
						size.Height = Math.Max(size.Height, child.DesiredSize.Height);
					}
				}
			}

			if (!isWidthChecking) {
				size.Width = Math.Min(size.Width, maxWidth);
			}

			if (!isHeightChecking) {
				size.Height = Math.Min(size.Height, maxHeight);
			}

			// Background children are measured last so they get the final panel size. For example,
			// they get width 120 when the Content children want 120 and 80 and no Width is set.
			foreach (UIElement child in base.Children) {
				if (GetChildType(child) == FrameLayoutChildType.Background) {
					child.Measure(size);
				}
			}

			return size;
		}

		protected override Size ArrangeOverride(Size finalSize) {
			// Every child, of either type, gets the same rect, so the children overlap.
			var rect = new Rect(0.0, 0.0, finalSize.Width, finalSize.Height);
			foreach (UIElement child in base.Children) {
				child.Arrange(rect);
			}

			return finalSize;
		}
	}
}
