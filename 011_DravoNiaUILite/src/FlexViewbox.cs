/*
 * Lays out content against a fixed design size in a mode chosen by ViewboxLayout. With mode None,
 * or a design width or height that fails the IsNaNOrInfinityOrZero check, it behaves as a plain
 * ContentControl at scale 1. Scaling arranges the children at the design size, centred, and sets a
 * uniform scale on the template's ContentTransform part so they fit the final size. Any other mode
 * keeps scale 1 and measures to the design aspect. Changing the layout after the first measure
 * invalidates the children and the control.
 */
namespace DravoNia.UI.Lite
{
using System;
using System.Linq;
using DravoNia.Foundation;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

public sealed class FlexViewbox : ContentControl
{
    // ViewboxLayout
    public static readonly DependencyProperty ViewboxLayoutProperty =
        DependencyProperty.Register(
            "ViewboxLayout",
            typeof(FlexViewboxLayout),
            typeof(FlexViewbox),
            new PropertyMetadata(FlexViewboxLayout.Disabled, OnViewboxLayoutPropertyChanged));
    private static void OnViewboxLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Nothing is invalidated while the designer is running.
        if (DesignMode.DesignModeEnabled) return;

        var v = d as FlexViewbox;
        if (v == null) return;

        v.OnViewboxLayoutChanged();
    }
    private void OnViewboxLayoutChanged()
    {
        // Before the first measure there is nothing to redo, because that measure will read the
        // new layout anyway.
        if (!_isMeasured) return;
        foreach (var child in this.GetChildren())
        {
            child.InvalidateMeasure();
        }
        this.InvalidateMeasure();
    }
    public FlexViewboxLayout ViewboxLayout
    {
        get
        {
            var o = this.GetValue(ViewboxLayoutProperty);
            // Falls back to Disabled if the stored value is not a FlexViewboxLayout.
            return o is FlexViewboxLayout
                ? (FlexViewboxLayout)o
                : FlexViewboxLayout.Disabled;
        }
        set { this.SetValue(ViewboxLayoutProperty, value); }
    }
    //--------------------------


    private bool _isMeasured;
    /// <summary>
    /// The ScaleTransform template part named ContentTransform; it is null when the template has no
    /// ScaleTransform under that name.
    /// </summary>
    private ScaleTransform _contentTransform;


    public FlexViewbox()
    {
        this.DefaultStyleKey = typeof(FlexViewbox);
    }


    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _contentTransform = this.GetTemplateChild("ContentTransform") as ScaleTransform;
    }

    private void SetContentScale(double scale)
    {
        _contentTransform.ScaleX = scale;
        _contentTransform.ScaleY = scale;
    }


    protected override Size ArrangeOverride(Size finalSize)
    {
        // Uses the same fall-back test as MeasureOverride, so both passes agree on when the
        // control acts as a plain ContentControl.
        if (ViewboxLayout.Mode == FlexViewboxMode.None
            || ViewboxLayout.ContentWidth.IsNaNOrInfinityOrZero()
            || ViewboxLayout.ContentHeight.IsNaNOrInfinityOrZero())
        {
            this.SetContentScale(1);
            return base.ArrangeOverride(finalSize);
        }
        var children = this.GetChildren();
        if (ViewboxLayout.Mode == FlexViewboxMode.Scaling)
        {
            // A uniform fit uses the smaller of the two ratios. Example: a final size of 800x600
            // with a 1600x900 design gives sw 0.5 and sh about 0.667, so s is 0.5 and the content
            // is scaled to 800x450.
            double sw = finalSize.Width / ViewboxLayout.ContentWidth;
            double sh = finalSize.Height / ViewboxLayout.ContentHeight;
            double s = Math.Min(sw, sh);
            this.SetContentScale(s);
            foreach (var child in children)
            {
                // Children are arranged at the full design size, with their centre on the centre
                // of the final size. In the example above, x is -400 and y is -150.
                double x = finalSize.Width * 0.5 - ViewboxLayout.ContentWidth * 0.5;
                double y = finalSize.Height * 0.5 - ViewboxLayout.ContentHeight * 0.5;
                child.Arrange(new Rect(x, y, ViewboxLayout.ContentWidth, ViewboxLayout.ContentHeight));
            }
            return finalSize;
        }
        this.SetContentScale(1);
        // Other modes: ChildrenLayoutHelper arranges the children from the final size and the
        // measured DesiredSize, with no scaling.
        ChildrenLayoutHelper.ArrangeChildren(children, finalSize, this.DesiredSize);
        return finalSize;
    }
    protected override Size MeasureOverride(Size availableSize)
    {
        if (ViewboxLayout.Mode == FlexViewboxMode.None
            || ViewboxLayout.ContentWidth.IsNaNOrInfinityOrZero()
            || ViewboxLayout.ContentHeight.IsNaNOrInfinityOrZero())
        {
            var size = base.MeasureOverride(availableSize);
            _isMeasured = true;
            return size;
        }
        var children = this.GetChildren();
        bool isInfinityWidth = double.IsInfinity(availableSize.Width);
        bool isInfinityHeight = double.IsInfinity(availableSize.Height);
        if (ViewboxLayout.Mode == FlexViewboxMode.Scaling)
        {
            // Children are measured at the available size. When both sides are bounded the control
            // claims the whole available size; otherwise it reports the children's measured size.
            var result = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
            _isMeasured = true;
            return isInfinityWidth || isInfinityHeight
                ? result
                : availableSize;
        }

        // Neither side is bounded: the children's size is multiplied by factors derived from the
        // rectangle that Math2D.CreateUniformRect returns for the design size within it.
        if (isInfinityWidth && isInfinityHeight)
        {
            var size = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
            _isMeasured = true;
            var r = Math2D.CreateUniformRect(size.Width, size.Height, ViewboxLayout.ContentWidth, ViewboxLayout.ContentHeight);
            double scaleX = (r.X * 2 + r.Width) / ViewboxLayout.ContentWidth;
            double scaleY = (r.Y * 2 + r.Height) / ViewboxLayout.ContentHeight;
            return new Size(size.Width * scaleX, size.Height * scaleY);
        }
        else if (isInfinityWidth)
        {
            var size = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
            _isMeasured = true;
            // Width unbounded: width is derived from the height by the design aspect. Example:
            // 1600x900 design with children 100x50 gives about 88.9x50.
            double a = ViewboxLayout.ContentWidth / ViewboxLayout.ContentHeight;
            return new Size(size.Height * a, size.Height);
        }
        else if (isInfinityHeight)
        {
            var size = ChildrenLayoutHelper.MeasureChildren(children, availableSize);
            _isMeasured = true;
            // Height unbounded: height is derived from the width by the inverse aspect, mirroring
            // the branch above.
            double a = ViewboxLayout.ContentHeight / ViewboxLayout.ContentWidth;
            return new Size(size.Width, size.Width * a);
        }
        else
        {
            // Both sides are bounded: the size Math2D.CreateUniformSize derives from the design
            // size and the available size is returned, and the children are measured at that size
            // instead of at the available one.
            var s = Math2D.CreateUniformSize(new Size(ViewboxLayout.ContentWidth, ViewboxLayout.ContentHeight), availableSize);
            ChildrenLayoutHelper.MeasureChildren(children, s);
            _isMeasured = true;
            return s;
        }
    }
}




/// <summary>
/// An immutable pair of a mode and a design size, built only through Disabled, Stretch and Scale
/// because the constructor is private. Sizes are not checked here; NaN, infinite or zero values
/// make FlexViewbox fall back to plain layout.
/// </summary>
public struct FlexViewboxLayout
{
    /// <summary>
    /// Has NaN sizes as well as mode None, so either part of FlexViewbox's test selects the
    /// fall-back.
    /// </summary>
    public static FlexViewboxLayout Disabled
        = new FlexViewboxLayout(FlexViewboxMode.None, double.NaN, double.NaN);
    public static FlexViewboxLayout Stretch(double contentWidth, double contentHeight)
    {
        return new FlexViewboxLayout(FlexViewboxMode.Stretch, contentWidth, contentHeight);
    }
    public static FlexViewboxLayout Scale(double contentWidth, double contentHeight)
    {
        return new FlexViewboxLayout(FlexViewboxMode.Scaling, contentWidth, contentHeight);
    }


    private readonly FlexViewboxMode _mode;
    private readonly double _contentWidth;
    private readonly double _contentHeight;


    private FlexViewboxLayout(FlexViewboxMode mode, double contentWidth, double contentHeight)
    {
        _mode = mode;
        _contentWidth = contentWidth;
        _contentHeight = contentHeight;
    }

    public double ContentWidth
    { get { return _contentWidth; } }
    public double ContentHeight
    { get { return _contentHeight; } }
    public FlexViewboxMode Mode
    { get { return _mode; } }
}

}
