/*
 * Item container for the grid whose shown rectangle is driven through dependency properties and
 * visual states. SetContentRect moves CurrentContentRect at once and marks the item dirty;
 * SetLayoutTransform later applies a rectangle through the ContentTransformUpdating and
 * ContentTransformDecided states, recording the old rectangle and a duration for the template to
 * use. A data context implementing ISelectableViewModel gets selection and enabled state bound to
 * it, and OnLayoutFixed forwards the final size to content implementing
 * IGridLayoutViewItemContent.
 */
using DravoNia.Foundation;
using System;
using System.IO;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    [TemplateVisualState(GroupName = "ContentTransformStates", Name = "ContentTransformUpdating")]
    [TemplateVisualState(GroupName = "ContentTransformStates", Name = "ContentTransformDecided")]
    public class GridLayoutViewItem : ContentControl
    {
        public GridLayoutViewItem()
        {
            DefaultStyleKey = typeof(GridLayoutViewItem);
            DataContextChanged += GridLayoutViewItem_DataContextChanged;
        }

        public static readonly DependencyProperty IsSelectingModeProperty =
            DependencyProperty.Register(
                "IsSelectingMode",
                typeof(bool),
                typeof(GridLayoutViewItem),
                new PropertyMetadata(false)
            );

        public bool IsSelectingMode
        {
            get { return (bool)GetValue(IsSelectingModeProperty); }
            set { SetValue(IsSelectingModeProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected",
                typeof(bool),
                typeof(GridLayoutViewItem),
                new PropertyMetadata(false)
            );

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// A plain property, not a dependency property, so it cannot be bound or styled.
        /// </summary>
        public GridLayoutItem Item { get; set; }



        /// <summary>
        /// Pending and Previous both receive the rectangle shown before the latest transform; their
        /// setters are private.
        /// </summary>
        public static readonly DependencyProperty PendingContentRectProperty =
            DependencyProperty.Register(
                "PendingContentRect",
                typeof(Rect),
                typeof(GridLayoutViewItem),
                new PropertyMetadata(default(Rect))
            );

        public static readonly DependencyProperty PreviousContentRectProperty =
            DependencyProperty.Register(
                "PreviousContentRect",
                typeof(Rect),
                typeof(GridLayoutViewItem),
                new PropertyMetadata(default(Rect))
            );

        public static readonly DependencyProperty CurrentContentRectProperty =
            DependencyProperty.Register(
                "CurrentContentRect",
                typeof(Rect),
                typeof(GridLayoutViewItem),
                new PropertyMetadata(default(Rect))
            );

        /// <summary>
        /// Zero when SetLayoutTransform is called without transitions.
        /// </summary>
        public static readonly DependencyProperty LayoutTransformDurationProperty =
            DependencyProperty.Register(
                "LayoutTransformDuration",
                typeof(Duration),
                typeof(GridLayoutViewItem),
                new PropertyMetadata(default(Duration))
            );

        public Rect PendingContentRect
        {
            get { return (Rect)GetValue(PendingContentRectProperty); }
            private set { SetValue(PendingContentRectProperty, value); }
        }

        public Rect PreviousContentRect
        {
            get { return (Rect)GetValue(PreviousContentRectProperty); }
            private set { SetValue(PreviousContentRectProperty, value); }
        }

        public Rect CurrentContentRect
        {
            get { return (Rect)GetValue(CurrentContentRectProperty); }
            set { SetValue(CurrentContentRectProperty, value); }
        }

        public Duration LayoutTransformDuration
        {
            get { return (Duration)GetValue(LayoutTransformDurationProperty); }
            private set { SetValue(LayoutTransformDurationProperty, value); }
        }

        /// <summary>
        /// Lets the next SetLayoutTransform run even when its rectangle already matches
        /// CurrentContentRect.
        /// </summary>
        bool _isDirty;

        /// <summary>
        /// Passing through ContentTransformUpdating makes ContentTransformDecided be entered again
        /// on every call; the old rectangle and duration are stored before the new rectangle.
        /// </summary>
        void SetContentTransform(Rect contentRect, TimeSpan duration, bool useTransitions)
        {
            this.PendingContentRect = this.CurrentContentRect;
            VisualStateManager.GoToState(this, "ContentTransformUpdating", false);
            LayoutTransformDuration = new Duration(useTransitions ? duration : TimeSpan.Zero);
            this.PreviousContentRect = this.CurrentContentRect;
            this.CurrentContentRect = contentRect;
            VisualStateManager.GoToState(this, "ContentTransformDecided", useTransitions);
        }

        /// <summary>
        /// Changes the rectangle without a state change; almost equal rectangles are ignored.
        /// </summary>
        public void SetContentRect(Rect contentRect)
        {
            if (CurrentContentRect.AlmostEquals(contentRect))
            {
                return;
            }

            this.CurrentContentRect = contentRect;
            _isDirty = true;
        }

        public void SetLayoutTransform(Rect contentRect, TimeSpan duration, bool useTransitions)
        {
            // Skips only when nothing is pending and the rectangle is almost unchanged.
            if ((false == _isDirty) && CurrentContentRect.AlmostEquals(contentRect))
            {
                return;
            }

            SetContentTransform(contentRect, duration, useTransitions);

            _isDirty = false;
        }

        void GridLayoutViewItem_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                var source = args.NewValue as ISelectableViewModel;

                if (source != null)
                {
                    // Two-way, so changing IsSelected here writes back to the view model;
                    // IsEnabled follows CanSelecting one way.
                    this.SetBinding(
                        IsSelectedProperty,
                        new Binding { Source = source, Path = new PropertyPath("IsSelected"), Mode = BindingMode.TwoWay }
                    );

                    this.SetBinding(
                        IsEnabledProperty,
                        new Binding { Source = source, Path = new PropertyPath("CanSelecting") }
                    );
                    return;
                }
            }
            else
            {
                // Without a context the bindings are removed and the item shows unselected.
                this.SafeClearValue(IsSelectedProperty);
                this.SafeClearValue(IsEnabledProperty);
                this.IsSelected = false;
            }
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A newly applied template starts settled, without animation or a pending change.
            VisualStateManager.GoToState(this, "ContentTransformDecided", false);
            _isDirty = false;
        }

        internal void OnLayoutFixed()
        {
            var source = this.ContentTemplateRoot as IGridLayoutViewItemContent;
            if (source == null)
            {
                return;
            }

            // The content learns whether the item is visible and receives the size of
            // CurrentContentRect.
            var isDetermined = (this.Visibility == Visibility.Visible);
            var renderSize = this.CurrentContentRect.Size();
            
            source.OnLayoutFixed(isDetermined, renderSize);
        }
    }
}
