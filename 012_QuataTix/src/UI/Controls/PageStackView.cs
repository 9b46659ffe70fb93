/*
 * Shows a stack of pages with two content slots that swap roles as StackDepth changes, and each
 * move is a visual state that the template animates. Odd depths put Content1 in front and even
 * nonzero depths put Content2 in front, so a step of one always hands off between the two slots.
 * The StackDepth change callback compares the old and new depth to choose a forward, backward or
 * immediate state. OnApplyTemplate sets the immediate state for whatever depth is current.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls
{
    /// <summary>
    /// The template must define these states in one group, under names that match the strings
    /// passed to GoToState below.
    /// </summary>
    [TemplateVisualState(GroupName = "PageStackStates", Name = "FrontIsEmpty")]
    [TemplateVisualState(GroupName = "PageStackStates", Name = "FrontIsContent1")]
    [TemplateVisualState(GroupName = "PageStackStates", Name = "FrontIsContent2")]
    [TemplateVisualState(GroupName = "PageStackStates", Name = "ForwardContent1To2")]
    [TemplateVisualState(GroupName = "PageStackStates", Name = "ForwardContent2To1")]
    [TemplateVisualState(GroupName = "PageStackStates", Name = "BackwardContent1To2")]
    [TemplateVisualState(GroupName = "PageStackStates", Name = "BackwardContent2To1")]
    [TemplateVisualState(GroupName = "PageStackStates", Name = "BackwardContent1ToEmpty")]
    public sealed class PageStackView : Control
    {
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(
            "ContentTemplate", typeof (DataTemplate), typeof (PageStackView), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentTemplateSelectorProperty = DependencyProperty.Register(
            "ContentTemplateSelector", typeof (DataTemplateSelector), typeof (PageStackView), new PropertyMetadata(null));

        /// <summary>
        /// The two slots. Which one is in front depends on the parity of StackDepth, not on these
        /// values.
        /// </summary>
        public static readonly DependencyProperty Content1Property = DependencyProperty.Register(
            "Content1", typeof (object), typeof (PageStackView), new PropertyMetadata(null));

        public static readonly DependencyProperty Content2Property = DependencyProperty.Register(
            "Content2", typeof (object), typeof (PageStackView), new PropertyMetadata(null));

        /// <summary>
        /// A depth of 0 means the stack is empty. The callback runs only on an actual change, so
        /// setting the same depth again does nothing.
        /// </summary>
        public static readonly DependencyProperty StackDepthProperty = DependencyProperty.Register(
            "StackDepth", typeof (int), typeof (PageStackView), new PropertyMetadata(0, OnStackDepthPropertyChanged));

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate) GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector) GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        public object Content1
        {
            get { return GetValue(Content1Property); }
            set { SetValue(Content1Property, value); }
        }

        public object Content2
        {
            get { return GetValue(Content2Property); }
            set { SetValue(Content2Property, value); }
        }

        public int StackDepth
        {
            get { return (int) GetValue(StackDepthProperty); }
            set { SetValue(StackDepthProperty, value); }
        }

        private static void OnStackDepthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PageStackView)?.OnStackDepthChanged(e);
        }

        /// <summary>
        /// Chooses the transition from the old and new depth. While this runs, StackDepth already
        /// returns the new value, which GoForward, GoBackward and UpdateFront read.
        /// </summary>
        private void OnStackDepthChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }
            var next = (int) e.NewValue;
            if (e.OldValue == null)
            {
                UpdateFront();
                return;
            }
            var last = (int) e.OldValue;
            if (next == last)
            {
                return;
            }
            // The first page appears without animation: going from 0 to 1 jumps straight to
            // FrontIsContent1.
            if (last == 0 && next == 1)
            {
                UpdateFront();
                return;
            }
            // Any decrease goes backward and any increase goes forward, whatever the size of the
            // step. The state is chosen from the new depth alone, so 1 to 3 plays
            // ForwardContent2To1.
            if (next < last)
            {
                GoBackward();
            }
            else
            {
                GoForward();
            }
        }

        private void GoForward()
        {
            // Depth 2 has FrontIndex 1 and plays ForwardContent1To2; depth 3 has FrontIndex 0 and
            // plays ForwardContent2To1.
            VisualStateManager.GoToState(this, FrontIndex == 0 ? "ForwardContent2To1" : "ForwardContent1To2", true);
        }

        private void GoBackward()
        {
            // Any drop to 0, including 2 to 0, plays BackwardContent1ToEmpty.
            if (StackDepth == 0)
            {
                VisualStateManager.GoToState(this, "BackwardContent1ToEmpty", true);
                return;
            }
            // Going from 2 to 1 leaves FrontIndex 0 and plays BackwardContent2To1.
            if (FrontIndex == 0)
            {
                VisualStateManager.GoToState(this, "BackwardContent2To1", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "BackwardContent1To2", true);
            }
        }

        private void UpdateFront()
        {
            // These states are entered without transitions; they are used for the initial display
            // and the first page.
            if (StackDepth == 0)
            {
                VisualStateManager.GoToState(this, "FrontIsEmpty", false);
            }
            else if (FrontIndex == 0)
            {
                VisualStateManager.GoToState(this, "FrontIsContent1", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "FrontIsContent2", false);
            }
        }

        /// <summary>
        /// Maps depth to slot: 1 gives 0, 2 gives 1 and 3 gives 0. Depth 0 gives 1, but the callers
        /// check for 0 first.
        /// </summary>
        private int FrontIndex
        {
            get { return (StackDepth + 1)%2; }
        }

        public PageStackView()
        {
            // Selects the default style keyed by this type, which supplies the template holding
            // the slots and states.
            DefaultStyleKey = typeof(PageStackView);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Applies the current depth's state without animation, because changes made before the
            // template existed had no states to move to.
            UpdateFront();
        }
    }
}
