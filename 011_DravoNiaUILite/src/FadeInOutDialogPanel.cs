/*
 * Turns an IDialogSource's show, hide and abort requests into the visible state of a templated
 * overlay. Setting ContentSource wires the source's DialogEvent delegates to this control, and
 * replacing the source detaches them and aborts any open dialog. Showing builds a ContentControl,
 * exposes it as ContentRoot, binds it back to this control's template and layout properties, and
 * then raises IsVisibleDialog. Hiding lowers IsVisibleDialog and releases ContentRoot only after
 * the transition panel's fade-out time has passed, while aborting releases it at once with
 * IsAnimationSuspended held true. While shown, the control is hit-testable and marks every
 * pointer, tap and manipulation event it receives as handled.
 */
using DravoNia.Foundation;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// The template is expected to supply a FadeInOutPanel named TransitionPanel, whose
    /// FadeOutEndTime decides how long a hide waits before ContentRoot is released; child XAML sets
    /// ContentTemplate.
    /// </summary>
    [TemplatePart(Name = "TransitionPanel", Type = typeof(FadeInOutPanel))]
    [ContentProperty(Name = "ContentTemplate")]
    public sealed class FadeInOutDialogPanel : Control
    {
        /// <summary>
        /// Set only by OnAbortDialog, for the span in which it hides the dialog and removes
        /// ContentRoot; the private setter leaves it read-only to callers.
        /// </summary>
        public static readonly DependencyProperty IsAnimationSuspendedProperty =
            DependencyProperty.Register("IsAnimationSuspended", typeof(bool), typeof(FadeInOutDialogPanel), new PropertyMetadata(false));

        /// <summary>
        /// Raised and lowered by the show, hide and abort handlers; the public setter lets outside
        /// code change it too, and OnHideDialogAsync re-reads it after its delay.
        /// </summary>
        public static readonly DependencyProperty IsVisibleDialogProperty =
            DependencyProperty.Register("IsVisibleDialog", typeof(bool), typeof(FadeInOutDialogPanel), new PropertyMetadata(false));

        public bool IsAnimationSuspended
        {
            get { return (bool)this.GetValue(IsAnimationSuspendedProperty); }
            private set { this.SetValue(IsAnimationSuspendedProperty, value); }
        }

        public bool IsVisibleDialog
        {
            get { return (bool)this.GetValue(IsVisibleDialogProperty); }
            set { this.SetValue(IsVisibleDialogProperty, value); }
        }

        /// <summary>
        /// Only a value implementing IDialogSource gets its DialogEvent wired; any other value,
        /// null included, leaves the control unbound.
        /// </summary>
        public static readonly DependencyProperty ContentSourceProperty =
            DependencyProperty.Register("ContentSource", typeof(object), typeof(FadeInOutDialogPanel), new PropertyMetadata(null, OnContentSourcePropertyChanged));

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(FadeInOutDialogPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentTemplateSelectorProperty =
            DependencyProperty.Register("ContentTemplateSelector", typeof(DataTemplateSelector), typeof(FadeInOutDialogPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentRootProperty =
            DependencyProperty.Register("ContentRoot", typeof(FrameworkElement), typeof(FadeInOutDialogPanel), new PropertyMetadata(null));

        private static void OnContentSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FadeInOutDialogPanel)?.OnContentSourceChanged(e);
        }

        private void OnContentSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Reference comparison with the bound source, so the source that is already wired is
            // not torn down and rewired.
            if (e.NewValue == this._source)
                return;
            // Unbinding first detaches the old source's delegates and aborts its dialog, so a
            // dialog opened by the previous source does not stay on screen under the new one.
            this.UnbindViewModel();
            this.BindViewModel(e.NewValue);
        }

        public object ContentSource
        {
            get { return this.GetValue(ContentSourceProperty); }
            set { this.SetValue(ContentSourceProperty, value); }
        }
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)this.GetValue(ContentTemplateProperty); }
            set { this.SetValue(ContentTemplateProperty, value); }
        }
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(ContentTemplateSelectorProperty); }
            set { this.SetValue(ContentTemplateSelectorProperty, value); }
        }
        public FrameworkElement ContentRoot
        {
            get { return (FrameworkElement)this.GetValue(ContentRootProperty); }
            private set { this.SetValue(ContentRootProperty, value); }
        }

        public FadeInOutDialogPanel()
        {
            this.DefaultStyleKey = typeof(FadeInOutDialogPanel);
            // Starts non-hit-testable so the closed overlay lets input reach what lies beneath it;
            // OnShowDialog turns hit testing on.
            this.IsHitTestVisible = false;
        }

        /// <summary>
        /// Null until OnApplyTemplate runs; OnHideDialogAsync reads its FadeOutEndTime to time the
        /// removal of ContentRoot.
        /// </summary>
        private FadeInOutPanel _transitionPanel = null;
        /// <summary>
        /// The source whose DialogEvent delegates currently point at this control, or null when
        /// nothing is bound.
        /// </summary>
        private IDialogSource _source = null;

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast leaves the field null when the template has no FadeInOutPanel by that
            // name.
            this._transitionPanel = base.GetTemplateChild("TransitionPanel") as FadeInOutPanel;
        }

        /// <summary>
        /// Each assignment replaces whatever delegate the source's DialogEvent held before.
        /// </summary>
        private void BindViewModel(object o)
        {
            IDialogSource source = o as IDialogSource;

            if (source != null)
            {
                this._source = source;
                source.DialogEvent.ShowDialogRequest = this.OnShowDialog;
                source.DialogEvent.HideDialogRequestAsync = this.OnHideDialogAsync;
                source.DialogEvent.AbortDialogRequest = this.OnAbortDialog;
                // Catches up with a source that was already showing before it was bound, so the
                // dialog appears without waiting for another show request.
                if (source.DialogEvent.IsShowing)
                {
                    this.OnShowDialog();
                }
            }
        }

        private void UnbindViewModel()
        {
            if (this._source != null)
            {
                this._source.DialogEvent.ShowDialogRequest = null;
                this._source.DialogEvent.HideDialogRequestAsync = null;
                this._source.DialogEvent.AbortDialogRequest = null;
                // Aborting after detaching removes the dialog at once without a fade, and does
                // nothing if the dialog was not visible.
                this.OnAbortDialog();
                this._source = null;
            }
        }

        private void PrepareContentRoot()
        {
            // Returning early here lets a show that arrives during a pending hide reuse the
            // existing content instead of building a second root.
            if (this.ContentRoot != null)
            {
                return;
            }
            ContentControl contentRoot = new ContentControl
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
                Background = null,
                BorderBrush = null,
                BorderThickness = new Thickness(0.0),
                Margin = new Thickness(0.0)
            };
            // Every binding uses this control as Source, so the content follows later changes to
            // ContentSource, padding, alignment and templates without being rebuilt.
            contentRoot.SetBinding(FrameworkElement.DataContextProperty,
                new Binding { Source = this, Path = new PropertyPath("ContentSource") });
            contentRoot.SetBinding(ContentControl.PaddingProperty,
                new Binding { Source = this, Path = new PropertyPath("Padding") });
            contentRoot.SetBinding(ContentControl.HorizontalContentAlignmentProperty,
                new Binding { Source = this, Path = new PropertyPath("HorizontalContentAlignment") });
            contentRoot.SetBinding(ContentControl.VerticalContentAlignmentProperty,
                new Binding { Source = this, Path = new PropertyPath("VerticalContentAlignment") });
            contentRoot.SetBinding(ContentControl.ContentTemplateProperty,
                new Binding { Source = this, Path = new PropertyPath("ContentTemplate") });
            contentRoot.SetBinding(ContentControl.ContentTemplateSelectorProperty,
                new Binding { Source = this, Path = new PropertyPath("ContentTemplateSelector") });
            this.ContentRoot = contentRoot;
        }

        private void RemoveContentRoot()
        {
            if (this.ContentRoot != null)
            {
                FrameworkElement contentRoot = this.ContentRoot;
                contentRoot.Visibility = Visibility.Collapsed;
                // Setting DataContext locally replaces its binding to ContentSource, detaching the
                // content from the source before ContentRoot is cleared.
                contentRoot.DataContext = null; 
                this.ContentRoot = null;
                // Releases the remaining bindings that PrepareContentRoot set up.
                contentRoot.SafeClearValue(ContentControl.ContentTemplateProperty);
                contentRoot.SafeClearValue(ContentControl.ContentTemplateSelectorProperty);
                contentRoot.SafeClearValue(ContentControl.PaddingProperty);
                contentRoot.SafeClearValue(ContentControl.HorizontalContentAlignmentProperty);
                contentRoot.SafeClearValue(ContentControl.VerticalContentAlignmentProperty);
            }
        }

        /// <summary>
        /// Hit testing goes off at once so input passes through during the fade, but ContentRoot is
        /// kept until the fade-out time has elapsed.
        /// </summary>
        async Task OnHideDialogAsync()
        {
            if (this.IsVisibleDialog)
            {
                this.IsHitTestVisible = false;
                this.IsVisibleDialog = false;
                await Task.Delay(this._transitionPanel.FadeOutEndTime.TimeSpan);
                // A show during the wait sets IsVisibleDialog back to true and keeps the content.
                // Example: hide at 0 ms with a 300 ms fade-out and show at 100 ms, so after the
                // wait IsVisibleDialog is true and RemoveContentRoot is skipped.
                if (!this.IsVisibleDialog)
                    this.RemoveContentRoot();
            }
        }
        /// <summary>
        /// Does nothing when the dialog is already visible, so repeated show requests neither
        /// rebuild the content nor re-enable anything.
        /// </summary>
        void OnShowDialog()
        {
            if (!this.IsVisibleDialog)
            {
                // ContentRoot is prepared before IsVisibleDialog becomes true, so it is already
                // set when the visibility change is observed.
                this.PrepareContentRoot();
                this.IsVisibleDialog = true;
                this.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Unlike OnHideDialogAsync, this hides and releases the content immediately instead of
        /// waiting out the fade.
        /// </summary>
        void OnAbortDialog()
        {
            if (!this.IsVisibleDialog)
                return;
            
            this.IsAnimationSuspended = true;
            
            try
            {
                this.IsHitTestVisible = false;
                this.IsVisibleDialog = false;
                this.RemoveContentRoot();
            }
            finally
            {
                // Reset in finally so the flag cannot stay true if removing the content throws.
                this.IsAnimationSuspended = false;
            }
        }

        /// <summary>
        /// Each input override below calls the base handler and then marks the event handled, so
        /// input reaching this control while it is hit-testable is not seen by ordinary handlers
        /// further up the tree.
        /// </summary>
        protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e)
        {
            base.OnDoubleTapped(e);
            e.Handled = true;
        }
        protected override void OnHolding(HoldingRoutedEventArgs e)
        {
            base.OnHolding(e);
            e.Handled = true;
        }
        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            e.Handled = true;
        }
        protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
        {
            base.OnPointerWheelChanged(e);
            e.Handled = true;
        }
        protected override void OnPointerReleased(PointerRoutedEventArgs e)
        {
            base.OnPointerReleased(e);
            e.Handled = true;
        }
        protected override void OnPointerPressed(PointerRoutedEventArgs e)
        {
            base.OnPointerPressed(e);
            e.Handled = true;
        }
        protected override void OnPointerMoved(PointerRoutedEventArgs e)
        {
            base.OnPointerMoved(e);
            e.Handled = true;
        }
        protected override void OnPointerExited(PointerRoutedEventArgs e)
        {
            base.OnPointerExited(e);
            e.Handled = true;
        }
        protected override void OnPointerEntered(PointerRoutedEventArgs e)
        {
            base.OnPointerEntered(e);
            e.Handled = true;
        }
        protected override void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            base.OnPointerCaptureLost(e);
            e.Handled = true;
        }
        protected override void OnPointerCanceled(PointerRoutedEventArgs e)
        {
            base.OnPointerCanceled(e);
            e.Handled = true;
        }
        protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs e)
        {
            base.OnManipulationStarting(e);
            e.Handled = true;
        }
        protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs e)
        {
            base.OnManipulationStarted(e);
            e.Handled = true;
        }
        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingRoutedEventArgs e)
        {
            base.OnManipulationInertiaStarting(e);
            e.Handled = true;
        }
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            base.OnManipulationDelta(e);
            e.Handled = true;
        }
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            base.OnManipulationCompleted(e);
            e.Handled = true;
        }
    }
}
