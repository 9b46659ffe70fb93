/*
 * Lays out a header row. Each child is tagged through the attached Part property as a left button,
 * a right button, centered content, or a fill layer covering the whole panel. MeasureOverride
 * stores the widest left and right button in two fields, and ArrangeOverride reads them, so
 * arranging relies on a measure pass having run first. Content is centered when it fits between
 * two columns, each as wide as the wider side button. Otherwise it is anchored against the wider
 * button column. The panel height is that of the tallest measured child.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls
{
    public sealed class HeaderPanel : Panel
    {
        #region Part -- 依存関係プロパティ

        /// <summary>
        /// Untagged children default to Content and are laid out as centered content.
        /// </summary>
        public static readonly DependencyProperty PartProperty
            = DependencyProperty.RegisterAttached(
                "Part",
                typeof(HeaderPart),
                typeof(HeaderPanel),
                new PropertyMetadata(HeaderPart.Content)
            );
        public static HeaderPart GetPart(DependencyObject obj)
        {
            return (HeaderPart)obj.GetValue(PartProperty);
        }
        public static void SetPart(DependencyObject obj, HeaderPart part)
        {
            obj.SetValue(PartProperty, part);
        }

        #endregion

        #region _childMaxLeftWidth & _childMaxRightWidth -- 作業用のフィールド変数

        /// <summary>
        /// Widest LeftButton and RightButton children from the last measure pass. They are reset to
        /// zero at its start and read by ArrangeOverride.
        /// </summary>
        private double _childMaxLeftWidth;
        private double _childMaxRightWidth;

        #endregion

        #region -- Panel のオーバーライド

        protected override Size MeasureOverride(Size availableSize)
        {
            _childMaxLeftWidth = 0.0;
            _childMaxRightWidth = 0.0;
            // With an unbounded width, every child can be measured at its natural width in a
            // single pass.
            if (double.IsInfinity(availableSize.Width))
            {
                // 制限を外して計測した場合。
                double maxContentWidth = 0.0;
                double maxCenterWidth = 0.0;
                double maxHeight = 0.0;
                foreach (UIElement child in this.Children)
                {
                    HeaderPart childPart = GetPart(child);
                    switch (childPart)
                    {
                        // Fill children only widen the result; they are laid over everything else.
                        case HeaderPart.Fill:
                            child.Measure(availableSize);
                            {
                                Size desiredSize = child.DesiredSize;
                                maxContentWidth = Math.Max(maxContentWidth, desiredSize.Width);
                                maxHeight = Math.Max(maxHeight, desiredSize.Height);
                            }
                            break;
                        case HeaderPart.LeftButton:
                            child.Measure(availableSize);
                            {
                                Size desiredSize = child.DesiredSize;
                                _childMaxLeftWidth = Math.Max(_childMaxLeftWidth, desiredSize.Width);
                                maxHeight = Math.Max(maxHeight, desiredSize.Height);
                            }
                            break;
                        case HeaderPart.RightButton:
                            child.Measure(availableSize);
                            {
                                Size desiredSize = child.DesiredSize;
                                _childMaxRightWidth = Math.Max(_childMaxRightWidth, desiredSize.Width);
                                maxHeight = Math.Max(maxHeight, desiredSize.Height);
                            }
                            break;
                        // Content, and any other Part value, is handled here.
                        default: // Content
                            child.Measure(availableSize);
                            {
                                Size desiredSize = child.DesiredSize;
                                maxCenterWidth = Math.Max(maxCenterWidth, desiredSize.Width);
                                maxHeight = Math.Max(maxHeight, desiredSize.Height);
                            }
                            break;
                    }
                }
                // Reserves the wider side width on both sides so the content can be centered. Left
                // 60, right 40 and center 200 give 60*2+200 = 320, unless a Fill child is wider.
                return new Size(Math.Max(maxContentWidth, Math.Max(_childMaxLeftWidth, _childMaxRightWidth) * 2d + maxCenterWidth), maxHeight);
            }
            else
            {
                // 通常の切りつめ空間を与えられて計測した場合。
                double maxContentWidth = 0.0;
                double maxHeight = 0.0;

                // 左右寄せのボタンを計る。
                foreach (UIElement child in this.Children)
                {
                    // Content is skipped in this pass because its constraint depends on the side
                    // widths measured here.
                    switch (GetPart(child))
                    {
                        case HeaderPart.Fill:
                            child.Measure(availableSize);
                            {
                                Size desiredSize = child.DesiredSize;
                                maxContentWidth = Math.Max(maxContentWidth, desiredSize.Width);
                                maxHeight = Math.Max(maxHeight, desiredSize.Height);
                            }
                            break;
                        case HeaderPart.LeftButton:
                            child.Measure(availableSize);
                            {
                                Size desiredSize = child.DesiredSize;
                                _childMaxLeftWidth = Math.Max(_childMaxLeftWidth, desiredSize.Width);
                                maxHeight = Math.Max(maxHeight, desiredSize.Height);
                            }
                            break;
                        case HeaderPart.RightButton:
                            child.Measure(availableSize);
                            {
                                Size desiredSize = child.DesiredSize;
                                _childMaxRightWidth = Math.Max(_childMaxRightWidth, desiredSize.Width);
                                maxHeight = Math.Max(maxHeight, desiredSize.Height);
                            }
                            break;
                        default:
                            // 後で計る。
                            break;
                    }
                }

                // 中央寄せのボタンが両側の寄せボタンを押しこまない場合に
                // 画面中央に配置できるときの幅を計る。
                {
                    // Content first gets the room left between the actual left and right buttons.
                    // A width of 400 with buttons of 60 and 40 leaves 300.
                    Size constraint
                        = new Size(
                            Math.Max(0.0, availableSize.Width - _childMaxLeftWidth - _childMaxRightWidth),
                            availableSize.Height
                        );
                    double maxCenterWidth = 0.0;
                    foreach (UIElement child in this.Children)
                    {
                        HeaderPart childPart = GetPart(child);
                        if (childPart == HeaderPart.Content)
                        {
                            child.Measure(constraint);
                            Size desiredSize = child.DesiredSize;
                            maxCenterWidth = Math.Max(maxCenterWidth, desiredSize.Width);
                            maxHeight = Math.Max(maxHeight, desiredSize.Height);
                        }
                    }
                    double maxSideWidth = Math.Max(_childMaxLeftWidth, _childMaxRightWidth);
                    // Centering needs maxSideWidth on both sides. With width 400 and sides 60 and
                    // 40, content wider than 280 cannot be centered, and the panel asks only for
                    // the two real button widths plus the content: 60+40+290 = 390 for content of
                    // 290.
                    if (maxCenterWidth > availableSize.Width - maxSideWidth * 2d)
                    {
                        return new Size(Math.Max(maxContentWidth, _childMaxLeftWidth + _childMaxRightWidth + maxCenterWidth), maxHeight);
                    }

                    // Content that fits is measured again inside the symmetric space. Its
                    // DesiredSize, which ArrangeOverride uses, then reflects the centered
                    // constraint.
                    Size sideConstrain
                        = new Size(
                            Math.Max(0.0, availableSize.Width - maxSideWidth * 2.0),
                            availableSize.Height
                        );

                    // 中央寄せに両方の寄せ箇所が邪魔されない場合に、
                    // 位置が余裕が見られる側の寄せしろを優先して計る。
                    double maxSideCenterWidth = 0.0;
                    foreach (UIElement child in this.Children)
                    {
                        HeaderPart childPart = GetPart(child);
                        if (childPart == HeaderPart.Content)
                        {
                            child.Measure(sideConstrain);
                            Size desiredSize = child.DesiredSize;
                            maxSideCenterWidth = Math.Max(maxSideCenterWidth, desiredSize.Width);
                            maxHeight = Math.Max(maxHeight, desiredSize.Height);
                        }
                    }
                    // Example: sides of 60 and 40 with content of 250 give 60+60+250 = 370, or a
                    // Fill child's width if that is larger.
                    return new Size(Math.Max(maxContentWidth, maxSideWidth + maxSideWidth + maxCenterWidth), maxHeight);
                }
            }
        }

        /// <summary>
        /// Places children within finalSize using the side widths stored by MeasureOverride and
        /// each child's DesiredSize. Every rectangle has Y zero and the full panel height.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // 以前に測った長さを使う。
            double sideWidth = Math.Max(_childMaxLeftWidth, _childMaxRightWidth);

            // 四角い領域を作る。
            Rect rect
                = new Rect
                {
                    X = 0.0,
                    Width = finalSize.Width,
                    Height = finalSize.Height
                };

            foreach (UIElement child in this.Children)
            {
                HeaderPart part = GetPart(child);
                switch (part)
                {
                    case HeaderPart.Fill:
                        // Fill covers the whole panel.
                        child.Arrange(rect);
                        break;
                    case HeaderPart.LeftButton:
                        // Left buttons sit at the left edge at their own desired width.
                        child.Arrange(new Rect { X = 0.0, Width = child.DesiredSize.Width, Height = finalSize.Height });
                        break;
                    case HeaderPart.RightButton:
                        // Right buttons are right-aligned at their own desired width.
                        child.Arrange(new Rect { X = finalSize.Width - child.DesiredSize.Width, Width = child.DesiredSize.Width, Height = finalSize.Height });
                        break;
                    default:
                        // Same test as in measuring: content can be centered only if it fits
                        // between two columns of width sideWidth.
                        if (child.DesiredSize.Width > finalSize.Width - sideWidth * 2.0)
                        {
                            // Example: width 400, left 80, right 40, content 260. The content
                            // starts at 80 and ends at min(360, 340) = 340, so it grows into the
                            // room beside the narrower right button.
                            if (_childMaxLeftWidth > _childMaxRightWidth)
                            {
                                double right = Math.Min(finalSize.Width - _childMaxRightWidth, _childMaxLeftWidth + child.DesiredSize.Width);
                                child.Arrange(
                                    new Rect
                                    {
                                        X = _childMaxLeftWidth,
                                        Width = Math.Max(0.0, right - _childMaxLeftWidth),
                                        Height = finalSize.Height
                                    }
                                );
                            }
                            else
                            {
                                // Anchored against the right column and extended leftward, never
                                // past the left buttons. Equal side widths also take this branch.
                                double right = finalSize.Width - _childMaxRightWidth;
                                double left = Math.Max(_childMaxLeftWidth, right - child.DesiredSize.Width);
                                child.Arrange(
                                    new Rect
                                    {
                                        X = left,
                                        Width = Math.Max(0.0, right - left),
                                        Height = finalSize.Height
                                    }
                                );
                            }
                        }
                        else
                        {
                            // Example: width 400, side 60, content 200. Left = max(60, 100) = 100
                            // and right = min(340, 300) = 300, so the content is centered at 100
                            // to 300.
                            double left = Math.Max(sideWidth, finalSize.Width * 0.5 - child.DesiredSize.Width * 0.5);
                            double right = Math.Min(finalSize.Width - sideWidth, left + child.DesiredSize.Width);
                            child.Arrange(
                                new Rect
                                {
                                    X = left,
                                    Width = Math.Max(0.0, right - left),
                                    Height = finalSize.Height
                                }
                            );
                        }
                        break;
                }
            }
            // The panel takes exactly the size it was given.
            return finalSize;
        }

        #endregion
    }
}
