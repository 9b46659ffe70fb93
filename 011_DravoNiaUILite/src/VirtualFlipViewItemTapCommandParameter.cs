/*
 * Carries the display index of a tapped flip view item together with a way to ask for the flip
 * view's current bounds in window coordinates, computed from its render size each time
 * GetScreenRect is called.
 */
using System;

using DravoNia.Foundation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace DravoNia.UI.Lite
{
    public sealed class VirtualFlipViewItemTapCommandParameter : IKnownScreenRect
    {
        private readonly VirtualFlipView _virtualFlipView;

        public VirtualFlipViewItemTapCommandParameter(VirtualFlipView virtualFlipView, Int32 displayIndex)
        {
            _virtualFlipView = virtualFlipView;
            this.DisplayIndex = displayIndex;
        }

        public Int32 DisplayIndex { get; private set; }

        public Rect GetScreenRect()
        {
            var size = _virtualFlipView.RenderSize;
            // A render size that fails the Math2D check in either dimension yields Rect.Empty
            // instead of a transformed rectangle.
            if (Math2D.IsNaNOrInfinityOrZero(size.Width, Math2D.Epsilon) || Math2D.IsNaNOrInfinityOrZero(size.Height, Math2D.Epsilon))
            {
                return Rect.Empty;
            }
            // Passing null to TransformToVisual maps into root visual coordinates, so the local
            // rectangle at the origin with the render size becomes the view's on-screen rectangle.
            return _virtualFlipView.TransformToVisual(null).TransformBounds(new Rect(new Point(), size));
        }
    }
}
