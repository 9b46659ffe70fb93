/*
 * Lays out a header row from children tagged with the attached Part property: Fill children span
 * the whole panel, LeftButton and RightButton children hug the left and right edges, and Content
 * children sit between them, centered when they fit. MeasureOverride records the widest left and
 * right buttons in two fields that ArrangeOverride reuses, so arrange depends on the preceding
 * measure. The content slot is kept symmetric by reserving the wider button width on both sides;
 * content too wide for that slot is anchored beside the wider button and extends toward the
 * narrower one.
 */
using DravoNia.Foundation;
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class HeaderPanel : Panel
    {
        /// <summary>
        /// Children without a Part value count as Content, the registered default.
        /// </summary>
        public static readonly DependencyProperty PartProperty =
            DependencyProperty.RegisterAttached("Part", typeof(HeaderPart), typeof(HeaderPanel),
                new PropertyMetadata(HeaderPart.Content));
        public static HeaderPart GetPart(DependencyObject obj)
        {
            return (HeaderPart)obj.GetValue(PartProperty);
        }
        public static void SetPart(DependencyObject obj, HeaderPart part)
        {
            obj.SetValue(PartProperty, part);
        }

        /// <summary>
        /// Widest LeftButton and RightButton desired widths from the last measure; reset at the
        /// start of each MeasureOverride and read by ArrangeOverride.
        /// </summary>
        double _childMaxLeftWidth = 0.0;
        double _childMaxRightWidth = 0.0;

        protected override Size MeasureOverride(Size availableSize)
        {
            _childMaxLeftWidth = 0.0;
            _childMaxRightWidth = 0.0;
            // With unbounded width, every child is measured once with the infinite size and no
            // width has to be shared out.
            if (Double.IsInfinity(availableSize.Width))
            {
                double fillWidth = 0.0;
                double contentWidth = 0.0;
                double measuredHeight = 0.0;

                foreach (var child in Children)
                {
                    HeaderPart part = GetPart(child);
                    switch (part)
                    {
                        case HeaderPart.Fill:
                            {
                                child.Measure(availableSize);
                                var desiredSize = child.DesiredSize;
                                fillWidth = Math.Max(fillWidth, desiredSize.Width);
                                measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                                break;
                            }
                        case HeaderPart.LeftButton:
                            {
                                child.Measure(availableSize);
                                var desiredSize = child.DesiredSize;
                                _childMaxLeftWidth = Math.Max(_childMaxLeftWidth, desiredSize.Width);
                                measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                                break;
                            }
                        case HeaderPart.RightButton:
                            {
                                child.Measure(availableSize);
                                var desiredSize = child.DesiredSize;
                                _childMaxRightWidth = Math.Max(_childMaxRightWidth, desiredSize.Width);
                                measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                                break;
                            }
                        // In this branch every part other than Fill, LeftButton and RightButton is
                        // treated as content.
                        default:
                            {
                                child.Measure(availableSize);
                                var desiredSize = child.DesiredSize;
                                contentWidth = Math.Max(contentWidth, desiredSize.Width);
                                measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                                break;
                            }
                    }
                }
                // Width is the larger of the widest Fill child and a symmetric row of twice the
                // wider button plus the widest content. Example: buttons 30 and 50, content 100
                // and fill 120 give max(120, 50 * 2 + 100) = 200.
                return new Size(
                    Math.Max(fillWidth, (Math.Max(_childMaxLeftWidth, _childMaxRightWidth) * 2.0) + contentWidth),
                    measuredHeight);
            }
            else
            {
                double fillWidth = 0.0;
                double contentWidth = 0.0;
                double measuredHeight = 0.0;
                // This first pass measures only Fill and button children against the full size;
                // Content children are measured in the later loops.
                foreach (var child in Children)
                {
                    HeaderPart part = GetPart(child);
                    switch (part)
                    {
                        case HeaderPart.Fill:
                            {
                                child.Measure(availableSize);
                                var desiredSize = child.DesiredSize;
                                fillWidth = Math.Max(fillWidth, desiredSize.Width);
                                measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                                break;
                            }
                        case HeaderPart.LeftButton:
                            {
                                child.Measure(availableSize);
                                var desiredSize = child.DesiredSize;
                                _childMaxLeftWidth = Math.Max(_childMaxLeftWidth, desiredSize.Width);
                                measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                                break;
                            }
                        case HeaderPart.RightButton:
                            {
                                child.Measure(availableSize);
                                var desiredSize = child.DesiredSize;
                                _childMaxRightWidth = Math.Max(_childMaxRightWidth, desiredSize.Width);
                                measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                                break;
                            }
                    }
                }
                // The second pass gives Content children the width left after both buttons,
                // floored at 0, to learn how wide they want to be when not forced symmetric.
                var availableWidth = Math.Max(0.0, availableSize.Width - _childMaxLeftWidth - _childMaxRightWidth);
                var availableSizeForContent = new Size(availableWidth, availableSize.Height);
                double innerContentWidth = 0.0;
                foreach (var child in Children)
                {
                    if (GetPart(child) != HeaderPart.Content) { continue; }
                    child.Measure(availableSizeForContent);
                    var desiredSize = child.DesiredSize;
                    innerContentWidth = Math.Max(innerContentWidth, desiredSize.Width);
                    measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                }

                double childMaxWidth = Math.Max(_childMaxLeftWidth, _childMaxRightWidth);
                // If the content cannot fit between two copies of the wider button, it is arranged
                // off-center, so the asymmetric total of left + right + content is reported.
                if (innerContentWidth > availableSize.Width - (childMaxWidth * 2.0))
                {
                    return new Size(
                        Math.Max(fillWidth, _childMaxLeftWidth + _childMaxRightWidth + innerContentWidth),
                        measuredHeight);
                }
                else
                {
                    // Otherwise Content children are measured again against the narrower symmetric
                    // slot, so the DesiredSize that ArrangeOverride reads reflects that slot; the
                    // reported width still uses the width from the second pass.
                    var availableWidth2 = Math.Max(0.0, availableSize.Width - (childMaxWidth * 2.0));
                    var availableSizeForContent2 = new Size(availableWidth2, availableSize.Height);
                    double contentWidth2 = 0.0;
                    foreach (var child in Children)
                    {
                        if (GetPart(child) != HeaderPart.Content) { continue; }
                        child.Measure(availableSizeForContent2);
                        var desiredSize = child.DesiredSize;
                        contentWidth2 = Math.Max(contentWidth2, desiredSize.Width);
                        measuredHeight = Math.Max(measuredHeight, desiredSize.Height);
                    }
                    return new Size(
                        Math.Max(fillWidth, childMaxWidth + childMaxWidth + innerContentWidth),
                        measuredHeight);
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Uses the button widths stored by the last MeasureOverride; without a prior measure
            // these are the 0.0 initial values.
            double childMaxWidth = Math.Max(_childMaxLeftWidth, _childMaxRightWidth);

            var fillRect = new Rect(0, 0, finalSize.Width, finalSize.Height);
            foreach (var child in Children)
            {
                HeaderPart part = GetPart(child);
                switch (part)
                {
                    case HeaderPart.Fill:
                        child.Arrange(fillRect);
                        break;
                    case HeaderPart.LeftButton:
                        // Buttons get their desired width and the full height, pinned to the left
                        // or right edge; Fill gets the whole rectangle.
                        child.Arrange(new Rect(0, 0, child.DesiredSize.Width, finalSize.Height));
                        break;
                    case HeaderPart.RightButton:
                        child.Arrange(new Rect(finalSize.Width - child.DesiredSize.Width, 0,
                            child.DesiredSize.Width, finalSize.Height));
                        break;
                    default:
                        {
                            // Same test as in measure, against the final width: content wider than
                            // the symmetric slot is anchored to the wider button.
                            if (child.DesiredSize.Width > finalSize.Width - (childMaxWidth * 2.0))
                            {
                                if (_childMaxLeftWidth > _childMaxRightWidth)
                                {
                                    // Left button wider: content starts at its edge and is clipped
                                    // to end before the right button. Example: final width 300,
                                    // left 50, right 30 and content 220 give right = min(270, 270)
                                    // = 270 and width 220.
                                    var right = Math.Min(finalSize.Width - _childMaxRightWidth, _childMaxLeftWidth + child.DesiredSize.Width);

                                    child.Arrange(new Rect(_childMaxLeftWidth, 0,
                                        Math.Max(0.0, right - _childMaxLeftWidth), finalSize.Height));
                                }
                                else
                                {
                                    // Otherwise content ends at the right button's edge and
                                    // extends left, but never past the left button.
                                    var right = finalSize.Width - _childMaxRightWidth;
                                    var left = Math.Max(_childMaxLeftWidth, right - child.DesiredSize.Width);

                                    child.Arrange(new Rect(left, 0,
                                        Math.Max(0.0, right - left), finalSize.Height));
                                }
                            }
                            else
                            {
                                // Fitting content is centered on the whole panel and clamped into
                                // the symmetric slot. Example: final width 300, buttons 30 and 50
                                // and content 150 give left max(50, 75) = 75, right min(250, 225)
                                // = 225, width 150.
                                var left = Math.Max(childMaxWidth, (finalSize.Width * 0.5) - (child.DesiredSize.Width * 0.5));
                                var right = Math.Min(finalSize.Width - childMaxWidth, left + child.DesiredSize.Width);
                                child.Arrange(new Rect(
                                    left,
                                    0,
                                    Math.Max(0.0, right - left),
                                    finalSize.Height));
                            }
                            break;
                        }
                }
            }
            return finalSize;
        }
    }
}
