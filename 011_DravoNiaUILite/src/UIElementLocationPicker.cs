/*
 * Reports where a UIElement currently sits in the coordinates of the root visual, for code that
 * takes an IKnownScreenRect.
 */
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// <see cref="IKnownScreenRect"/> を提供する、ルートのビューポートからのある UIElement の位置を示します。
    /// </summary>
    public class UIElementLocationPicker : DependencyObject, IKnownScreenRect
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof (UIElement), typeof (UIElementLocationPicker), new PropertyMetadata(null));

        /// <summary>
        /// 位置を調べるエレメントを取得または設定します。
        /// </summary>
        public UIElement Source
        {
            get { return (UIElement) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// このエレメントの、ルート要素からスクリーン上の長方形を取得します。
        /// </summary>
        public Rect GetScreenRect()
        {
            // A missing Source, or a RenderSize width or height that Math2D.IsNaNOrInfinityOrZero
            // flags, yields Rect.Empty instead of a rect.
            if (Source == null) { return Rect.Empty; }

            var size = Source.RenderSize;
            if (Math2D.IsNaNOrInfinityOrZero(size.Width) || Math2D.IsNaNOrInfinityOrZero(size.Height))
            {
                return Rect.Empty;
            }

            // TransformToVisual(null) maps to the root visual, and TransformBounds returns the box
            // around the element's transformed local rect, so rotation or scaling can enlarge that
            // box.
            var screenRect = Source.TransformToVisual(null).TransformBounds(new Rect(new Point(), size));
            return screenRect;
        }
    }
}
