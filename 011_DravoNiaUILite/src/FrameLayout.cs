/*
 * A panel that stacks every child over the same full rectangle. Children marked Content decide the
 * panel's size when no explicit Width or Height is set. Children marked Background are measured
 * afterwards with that result, so they follow the frame without enlarging it. The ChildType
 * attached property selects each child's role.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    [SuppressMessage("Microsoft.Maintainability", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class FrameLayout : Panel
    {
        /// <summary>
        /// Children with no ChildType set count as Content.
        /// </summary>
        public static readonly DependencyProperty ChildTypeProperty =
            DependencyProperty.RegisterAttached(
                "ChildType",
                typeof(FrameLayoutChildType),
                typeof(FrameLayout),
                new PropertyMetadata(FrameLayoutChildType.Content));

        public static void SetChildType(UIElement element, FrameLayoutChildType childType)
        {
            element.SetValue(ChildTypeProperty, childType);
        }

        public static FrameLayoutChildType GetChildType(UIElement element)
        {
            return (FrameLayoutChildType)element.GetValue(ChildTypeProperty);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var width = Width;
            var height = Height;
            var minWidth = MinWidth;
            var minHeight = MinHeight;
            var maxWidth = MaxWidth;
            var maxHeight = MaxHeight;
            var isWidthPresented = !double.IsNaN(width);
            var isHeightPresented = !double.IsNaN(height);

            // Desired size starts at the panel's own minimums, and an explicit Width or Height
            // replaces them.
            var desiredSize = new Size(minWidth, MinHeight);
            if (isWidthPresented) desiredSize.Width = width;
            if (isHeightPresented) desiredSize.Height = height;

            // 自身に幅が指定されていない場合には、子要素から大きい Width を取得する
            // 自身に高さが指定されていない場合には、子要素から大きい Height を取得する
            if (!isWidthPresented || !isHeightPresented)
            {
                // First pass, before any measuring: every FrameworkElement child, whatever its
                // ChildType, can raise an unset dimension to its own MinWidth or MinHeight. The
                // result is then capped at the panel's maximum.
                foreach (var child in Children)
                {
                    var childElem = child as FrameworkElement;
                    if (childElem == null) continue;

                    if (!isWidthPresented) desiredSize.Width = Math.Max(desiredSize.Width, childElem.MinWidth);
                    if (!isHeightPresented) desiredSize.Height = Math.Max(desiredSize.Height, childElem.MinHeight);
                }
                if (!isWidthPresented) desiredSize.Width = Math.Min(desiredSize.Width, maxWidth);
                if (!isHeightPresented) desiredSize.Height = Math.Min(desiredSize.Height, maxHeight);
            }

            // Children are measured against the available size clamped into the min-to-max range.
            // For example, available 300 with min 100 and max 200 gives 200. An explicit Width or
            // Height overrides the clamped value.
            var constrainedSize = new Size(
                Math.Min(Math.Max(availableSize.Width, minWidth), maxWidth),
                Math.Min(Math.Max(availableSize.Height, minHeight), maxHeight));
            if (isWidthPresented) constrainedSize.Width = width;
            if (isHeightPresented) constrainedSize.Height = height;

            // Only Content children are measured here and allowed to grow the unset dimensions.
            // The growth is capped at the maximums once the loop ends.
            foreach (var child in Children)
            {
                if (GetChildType(child) != FrameLayoutChildType.Content) continue;

                child.Measure(constrainedSize);

                if (!isWidthPresented) desiredSize.Width = Math.Max(desiredSize.Width, child.DesiredSize.Width);
                if (!isHeightPresented) desiredSize.Height = Math.Max(desiredSize.Height, child.DesiredSize.Height);
            }
            if (!isWidthPresented) desiredSize.Width = Math.Min(desiredSize.Width, maxWidth);
            if (!isHeightPresented) desiredSize.Height = Math.Min(desiredSize.Height, maxHeight);

            // Background children are measured last, with the final desired size, so they take the
            // frame's size and never change it.
            foreach (var child in Children)
            {
                if (GetChildType(child) != FrameLayoutChildType.Background) continue;
                child.Measure(desiredSize);
            }

            return desiredSize;
        }

        /// <summary>
        /// Every child gets the whole final rectangle at origin 0,0, whatever its ChildType, so all
        /// children overlap.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var rect = new Rect(0, 0, finalSize.Width, finalSize.Height);
            foreach (var child in Children)
            {
                child.Arrange(rect);
            }

            return finalSize;
        }
    }
}
