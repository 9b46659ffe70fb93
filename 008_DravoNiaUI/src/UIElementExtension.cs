/*
 * Helpers for elements on a Canvas. One reads a render size with NaN or infinite sides replaced by
 * 0. The others rewrite Canvas.ZIndex to consecutive values from 0 in the elements' current
 * stacking order, with chosen elements moved above the rest.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public static class UIElementExtension
    {
        public static Size SafeGetRenderSize(this UIElement element)
        {
            var r = element.RenderSize;
            return new Size(Math2D.IsNaNOrInfinity(r.Width) ? 0 : r.Width,
                Math2D.IsNaNOrInfinity(r.Height) ? 0 : r.Height);
        }

        /// <summary>
        /// toFrontを最前面、他の要素は最前面でないよう、ZIndexを並び替え
        /// </summary>
        public static void BringToFront(this IEnumerable<UIElement> members, UIElement toFront)
        {
            if (members == null)
            {
                return;
            }
            // OrderBy is stable, so elements with equal ZIndex keep their enumeration order.
            // Example: A=5, B=2, C=9 with toFront B gives A=0, C=1, B=2.
            var wrong = members.Where(entry => !ReferenceEquals(entry, toFront)).OrderBy(Canvas.GetZIndex).ToList();
            for (int i = 0; i < wrong.Count; i++)
            {
                var w = wrong[i];
                Canvas.SetZIndex(w, i);
            }

            // toFront gets the next value even when it is not among members.
            Canvas.SetZIndex(toFront, wrong.Count);
        }

        /// <summary>
        /// toFront(降順で並びかえられている)を最前面、他の要素は最前面でないよう、ZIndexを並び替え
        /// </summary>
        public static void BringToFront(this IEnumerable<UIElement> members, IEnumerable<UIElement> toFront)
        {
            // The chosen elements keep their own relative order and are placed above all others,
            // starting right after them.
            var ordered = toFront.OrderBy(Canvas.GetZIndex).ToList();
            var wrong = members.Where(entry => !ordered.Any(inTop => ReferenceEquals(entry, inTop))).OrderBy(Canvas.GetZIndex).ToList();
            for (int i = 0; i < wrong.Count; i++)
            {
                var w = wrong[i];
                Canvas.SetZIndex(w, i);
            }

            for (int i = 0; i < ordered.Count; i++)
            {
                var order = ordered[i];
                Canvas.SetZIndex(order, wrong.Count + i);
            }
        }

        public static void TrimZIndex(this IEnumerable<UIElement> members)
        {
            // Closes gaps and splits ties: ZIndex values 3, 3, 10 become 0, 1, 2.
            var wrong = members.OrderBy(Canvas.GetZIndex).ToList();
            for (int i = 0; i < wrong.Count; i++)
            {
                var w = wrong[i];
                Canvas.SetZIndex(w, i);
            }
        }
    }
}
