/*
 * A horizontal slider that also publishes six star-sized GridLength properties, giving the share
 * of the track before and after the thumb and before, inside and after an in/out window. Changes
 * to Value, Minimum, Maximum, InPoint or OutPoint all lead to UpdateGridLength, which turns the
 * positions into 0..1 fractions and writes them through SetGridLength. Setting Range copies its
 * bounds into Maximum and Minimum, and that triggers the same recomputation. The start of a
 * manipulation and the loss of pointer capture run two optional commands around a seek. When the
 * control shrinks below its template's width, a low-priority dispatcher pass resizes the
 * template's decrease rectangle.
 */
using DravoNia.Foundation;
using System;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views.Controls
{
    public sealed class SeekSlider : Windows.UI.Xaml.Controls.Slider
    {
        #region Dependency Property
        /// <summary>
        /// Executed when a manipulation starts, with the current Value as its parameter; when it is
        /// null, nothing runs.
        /// </summary>
        public static readonly DependencyProperty BeginSeekingCommandProperty = DependencyProperty.Register("BeginSeekingCommand", typeof(ICommand), typeof(SeekSlider), new PropertyMetadata(null));
        /// <summary>
        /// Executed with a null parameter whenever the slider loses pointer capture.
        /// </summary>
        public static readonly DependencyProperty EndSeekingCommandProperty = DependencyProperty.Register("EndSeekingCommand", typeof(ICommand), typeof(SeekSlider), new PropertyMetadata(null));
        /// <summary>
        /// InPoint and OutPoint use the same units as Value and are not coerced; UpdateGridLength
        /// clamps them to Minimum..Maximum only when it converts them to fractions.
        /// </summary>
        public static readonly DependencyProperty InPointProperty = DependencyProperty.Register("InPoint", typeof(double), typeof(SeekSlider), new PropertyMetadata(0d, OnInPointPropertyChanged));
        public static readonly DependencyProperty OutPointProperty = DependencyProperty.Register("OutPoint", typeof(double), typeof(SeekSlider), new PropertyMetadata(0d, OnOutPointPropertyChanged));
        /// <summary>
        /// Setting Range pushes its bounds into Maximum and Minimum, but later changes to Maximum
        /// or Minimum are not written back into Range.
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(Range), typeof(SeekSlider), new PropertyMetadata(default(Range), OnRangePropertyChanged));

        /// <summary>
        /// The six lengths below are outputs of UpdateGridLength and hold star-unit fractions in
        /// 0..1, so they suit proportional Grid columns; a value assigned from outside is replaced
        /// on the next recompute unless it already matches.
        /// </summary>
        public static readonly DependencyProperty DecreaseGridLengthProperty = DependencyProperty.Register("DecreaseGridLength", typeof(GridLength), typeof(SeekSlider), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));
        public static readonly DependencyProperty IncreaseGridLengthProperty = DependencyProperty.Register("IncreaseGridLength", typeof(GridLength), typeof(SeekSlider), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));
        public static readonly DependencyProperty LeftAtInPointGridLengthProperty = DependencyProperty.Register("LeftAtInPointGridLength", typeof(GridLength), typeof(SeekSlider), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));
        /// <summary>
        /// Unlike the others, this defaults to default(GridLength), which is not star-typed, so the
        /// IsStar test in SetGridLength makes the first recompute replace it.
        /// </summary>
        public static readonly DependencyProperty RightAtOutPointGridLengthProperty = DependencyProperty.Register("RightAtOutPointGridLength", typeof(GridLength), typeof(SeekSlider), new PropertyMetadata(default(GridLength)));
        public static readonly DependencyProperty DecreaseInRangeGridLengthProperty = DependencyProperty.Register("DecreaseInRangeGridLength", typeof(GridLength), typeof(SeekSlider), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));
        public static readonly DependencyProperty IncreaseInRangeGridLengthProperty = DependencyProperty.Register("IncreaseInRangeGridLength", typeof(GridLength), typeof(SeekSlider), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));

        public ICommand BeginSeekingCommand
        {
            get { return (ICommand)GetValue(BeginSeekingCommandProperty); }
            set { SetValue(BeginSeekingCommandProperty, value); }
        }

        public ICommand EndSeekingCommand
        {
            get { return (ICommand)GetValue(EndSeekingCommandProperty); }
            set { SetValue(EndSeekingCommandProperty, value); }
        }

        private static void OnInPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SeekSlider)?.UpdateGridLength();
        }
        public double InPoint
        {
            get { return (double)GetValue(InPointProperty); }
            set { SetValue(InPointProperty, value); }
        }

        private static void OnOutPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SeekSlider)?.UpdateGridLength();
        }
        public double OutPoint
        {
            get { return (double)GetValue(OutPointProperty); }
            set { SetValue(OutPointProperty, value); }
        }

        private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SeekSlider)?.UpdateRange();
        }
        private void UpdateRange()
        {
            Maximum = Range.Maximum;
            Minimum = Range.Minimum;
        }
        public Range Range
        {
            get { return (Range)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        public GridLength DecreaseGridLength
        {
            get { return (GridLength)GetValue(DecreaseGridLengthProperty); }
            set { SetValue(DecreaseGridLengthProperty, value); }
        }

        public GridLength IncreaseGridLength
        {
            get { return (GridLength)GetValue(IncreaseGridLengthProperty); }
            set { SetValue(IncreaseGridLengthProperty, value); }
        }

        public GridLength LeftAtInPointGridLength
        {
            get { return (GridLength)GetValue(LeftAtInPointGridLengthProperty); }
            set { SetValue(LeftAtInPointGridLengthProperty, value); }
        }

        public GridLength RightAtOutPointGridLength
        {
            get { return (GridLength)GetValue(RightAtOutPointGridLengthProperty); }
            set { SetValue(RightAtOutPointGridLengthProperty, value); }
        }

        public GridLength DecreaseInRangeGridLength
        {
            get { return (GridLength)GetValue(DecreaseInRangeGridLengthProperty); }
            set { SetValue(DecreaseInRangeGridLengthProperty, value); }
        }

        public GridLength IncreaseInRangeGridLength
        {
            get { return (GridLength)GetValue(IncreaseInRangeGridLengthProperty); }
            set { SetValue(IncreaseInRangeGridLengthProperty, value); }
        }

        #endregion

        /// <summary>
        /// Template parts looked up in OnApplyTemplate; either one is null when the template lacks
        /// that named element, and the resize handling then does nothing.
        /// </summary>
        private FrameworkElement _horizontalTemplate;
        private FrameworkElement _horizontalDecreaseRect;

        public SeekSlider()
        {
            SizeChanged += SeekSlider_SizeChanged;
        }

        /// <summary>
        /// Acts only when the new width is smaller than the template's current ActualWidth, that is
        /// while the control shrinks, and then queues the rectangle fix on the dispatcher.
        /// </summary>
        private void SeekSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_horizontalTemplate != null)
            {
                var newSize = e.NewSize;
                if (_horizontalTemplate.ActualWidth > newSize.Width)
                {
                    if (_horizontalDecreaseRect != null)
                    {
                        Recovery();
                    }
                }
            }
        }

        /// <summary>
        /// Calls the base first, then passes BeginSeekingCommand the Value as it stands when the
        /// manipulation begins.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs e)
        {
            base.OnManipulationStarting(e);
            if (BeginSeekingCommand != null)
            {
                var value = this.Value;
                BeginSeekingCommand.Execute(value);
            }
        }

        /// <summary>
        /// Pointer capture loss counts as the end of a seek; the command receives null instead of a
        /// position.
        /// </summary>
        protected override void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            base.OnPointerCaptureLost(e);
            EndSeekingCommand?.Execute(null);
        }

        /// <summary>
        /// Each change to Minimum, Maximum or Value shifts every fraction, so each of these
        /// overrides recomputes all six lengths after the base handler.
        /// </summary>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            UpdateGridLength();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            UpdateGridLength();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            UpdateGridLength();
        }

        /// <summary>
        /// Writes a length only when the current one is not star-typed or its value differs by
        /// Math2D.AlmostEquals, so unchanged fractions raise no property change.
        /// </summary>
        private void SetGridLength(double decrease, double increase, double leftAtInPoint, double decreaseInRange, double increaseInRange, double rightAtOutPoint)
        {
            if (!DecreaseGridLength.IsStar || !Math2D.AlmostEquals(DecreaseGridLength.Value, decrease))
            {
                DecreaseGridLength = new GridLength(decrease, GridUnitType.Star);
            }
            if (!IncreaseGridLength.IsStar || !Math2D.AlmostEquals(IncreaseGridLength.Value, increase))
            {
                IncreaseGridLength = new GridLength(increase, GridUnitType.Star);
            }
            if (!LeftAtInPointGridLength.IsStar || !Math2D.AlmostEquals(LeftAtInPointGridLength.Value, leftAtInPoint))
            {
                LeftAtInPointGridLength = new GridLength(leftAtInPoint, GridUnitType.Star);
            }
            if (!DecreaseInRangeGridLength.IsStar || !Math2D.AlmostEquals(DecreaseInRangeGridLength.Value, decreaseInRange))
            {
                DecreaseInRangeGridLength = new GridLength(decreaseInRange, GridUnitType.Star);
            }
            if (!IncreaseInRangeGridLength.IsStar || !Math2D.AlmostEquals(IncreaseInRangeGridLength.Value, increaseInRange))
            {
                IncreaseInRangeGridLength = new GridLength(increaseInRange, GridUnitType.Star);
            }
            if (!RightAtOutPointGridLength.IsStar || !Math2D.AlmostEquals(RightAtOutPointGridLength.Value, rightAtOutPoint))
            {
                RightAtOutPointGridLength = new GridLength(rightAtOutPoint, GridUnitType.Star);
            }
        }

        private void UpdateGridLength()
        {
            var rangeLength = Maximum - Minimum;
            // An empty or inverted range would divide by zero, so the track is shown as entirely
            // increase and entirely in-range after the value.
            if (rangeLength <= 0)
            {
                SetGridLength(0, 1, 0, 0, 1, 0);
                return;
            }

            var value = Math2D.Clamp((Value - Minimum) / rangeLength, 0, 1);
            var inPoint = Math2D.Clamp((InPoint - Minimum) / rangeLength, 0, 1);
            var outPoint = Math2D.Clamp((OutPoint - Minimum) / rangeLength, 0, 1);

            // The value is clamped into the in/out window so that the two in-range parts never
            // reach outside it, even when the thumb sits before InPoint or after OutPoint.
            var clampedValue = Math2D.Clamp(value, inPoint, outPoint);

            // Example: with Minimum 0, Maximum 100, Value 50, InPoint 20 and OutPoint 80, this
            // gives 0.5, 0.5, 0.2, 0.3, 0.3 and 0.2; with Value 10 the clamped value becomes 0.2,
            // so decreaseInRange is 0 and increaseInRange is 0.6.
            SetGridLength(
                value,
                Math2D.Clamp(1 - value, 0, 1),
                inPoint,
                Math2D.Clamp(clampedValue - inPoint, 0, 1),
                Math2D.Clamp(outPoint - clampedValue, 0, 1),
                Math2D.Clamp(1 - outPoint, 0, 1));
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are looked up again each time a template is applied; the as-cast yields
            // null for a missing part or for one that is not a FrameworkElement.
            _horizontalTemplate = GetTemplateChild("HorizontalTemplate") as FrameworkElement;
            _horizontalDecreaseRect = GetTemplateChild("HorizontalDecreaseRect") as FrameworkElement;
        }

        /// <summary>
        /// The awaited dispatcher call queues UpdateDecreaseRect at Low priority, so it runs after
        /// the higher-priority work already waiting on the UI thread.
        /// </summary>
        private async void Recovery()
        {
            await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Low, UpdateDecreaseRect);
        }

        /// <summary>
        /// Sets the decrease rectangle's width straight to ActualWidth times the value fraction,
        /// for example 300 × 0.25 = 75, then asks for a new arrange; it is skipped when the range
        /// is empty or a part is missing.
        /// </summary>
        private void UpdateDecreaseRect()
        {
            if (_horizontalTemplate != null)
            {
                if (_horizontalDecreaseRect != null)
                {
                    var height = Maximum - Minimum;
                    if (height > 0)
                    {
                        var templateValue = Math.Max(0, Math.Min(1, ((Value - Minimum) / height)));
                        _horizontalDecreaseRect.Width = ActualWidth * templateValue;
                        InvalidateArrange();
                    }
                }
            }
        }
    }
}
