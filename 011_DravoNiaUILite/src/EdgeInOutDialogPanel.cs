/*
 * Shows a dialog driven by a view model implementing IDialogSource, found in ContentSource.
 * Binding writes show, hide and abort callbacks into the source's DialogEvent, and these toggle
 * IsVisibleDialog. Showing creates ContentRoot, a ContentControl bound to this control's
 * ContentSource, template and layout properties. Hiding and aborting remove it. An async
 * manual-reset event records whether the template's EdgeInOutPanel reports Hidden; it is updated
 * through OnVisibleStateChangedCommand and re-read on template application and Loaded. Hiding
 * waits on that event before removing content, while aborting removes it at once with
 * IsAnimationSuspended raised. Hit testing is on only while a dialog is shown, and during that
 * time the control marks the input events it receives as handled.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Logging;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using LiteAsyncManualResetEvent = DravoNia.Foundation.AsyncManualResetEvent;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// Content given in XAML becomes ContentTemplate, which ContentRoot later uses through a
    /// binding.
    /// </summary>
    [TemplatePart(Name = "TransitionPanel", Type = typeof(EdgeInOutPanel))]
    [ContentProperty(Name = nameof(ContentTemplate))]
    public sealed class EdgeInOutDialogPanel : Control
    {
        public static readonly DependencyProperty ContentBackgroundProperty =
            DependencyProperty.Register(nameof(ContentBackground), typeof(Brush), typeof(EdgeInOutDialogPanel), new PropertyMetadata(null));

        public Brush ContentBackground
        {
            get { return (Brush)GetValue(ContentBackgroundProperty); }
            set { SetValue(ContentBackgroundProperty, value); }
        }

        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register(nameof(Placement), typeof(EdgeInOutPlacement), typeof(EdgeInOutDialogPanel), new PropertyMetadata(EdgeInOutPlacement.Bottom));

        public EdgeInOutPlacement Placement
        {
            get { return (EdgeInOutPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        /// <summary>
        /// This is true only during the synchronous body of OnAbortDialog. The setter is private.
        /// </summary>
        public static readonly DependencyProperty IsAnimationSuspendedProperty =
            DependencyProperty.Register(nameof(IsAnimationSuspended), typeof(bool), typeof(EdgeInOutDialogPanel), new PropertyMetadata(false));

        public bool IsAnimationSuspended
        {
            get { return (bool)GetValue(IsAnimationSuspendedProperty); }
            private set { SetValue(IsAnimationSuspendedProperty, value); }
        }

        /// <summary>
        /// OnShowDialog, OnHideDialogAsync and OnAbortDialog test and toggle this flag; each
        /// returns early when it already has the target value.
        /// </summary>
        public static readonly DependencyProperty IsVisibleDialogProperty =
            DependencyProperty.Register(nameof(IsVisibleDialog), typeof(bool), typeof(EdgeInOutDialogPanel), new PropertyMetadata(false));

        public bool IsVisibleDialog
        {
            get { return (bool)GetValue(IsVisibleDialogProperty); }
            set { SetValue(IsVisibleDialogProperty, value); }
        }

        /// <summary>
        /// This stays null until a template provides "TransitionPanel". While it is null, Loaded
        /// and OnApplyTemplate leave _hiddenEvent untouched.
        /// </summary>
        private EdgeInOutPanel _transitionPanel;
        public static readonly DependencyProperty ContentSourceProperty =
            DependencyProperty.Register(nameof(ContentSource), typeof(object), typeof(EdgeInOutDialogPanel), new PropertyMetadata(null, OnContentSourcePropertyChanged));

        private static void OnContentSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EdgeInOutDialogPanel)?.OnContentSourceChanged(e);
        }

        private void OnContentSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // The comparison is against the currently bound _source, not the old property value. A
            // new value that is not an IDialogSource unbinds the old source and leaves nothing
            // bound.
            if (e.NewValue == _source) return;
            UnbindViewModel();
            BindViewModel(e.NewValue);
        }

        public object ContentSource
        {
            get { return GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }
        
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate), typeof(EdgeInOutDialogPanel), new PropertyMetadata(null));

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty ContentTemplateSelectorProperty =
            DependencyProperty.Register(nameof(ContentTemplateSelector), typeof(DataTemplateSelector), typeof(EdgeInOutDialogPanel), new PropertyMetadata(null));

        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// This is set only by PrepareContentRoot and cleared by RemoveContentRoot, so it exists
        /// from show until hide completes or abort runs.
        /// </summary>
        public static readonly DependencyProperty ContentRootProperty =
            DependencyProperty.Register(nameof(ContentRoot), typeof(FrameworkElement), typeof(EdgeInOutDialogPanel), new PropertyMetadata(null));

        public FrameworkElement ContentRoot
        {
            get { return (FrameworkElement)GetValue(ContentRootProperty); }
            private set { SetValue(ContentRootProperty, value); }
        }

        /// <summary>
        /// The constructor creates this command, which passes VisibleState arguments to
        /// OnVisibleStateChanged and keeps _hiddenEvent in step with the panel.
        /// </summary>
        public static readonly DependencyProperty OnVisibleStateChangedCommandProperty =
            DependencyProperty.Register(nameof(OnVisibleStateChangedCommand), typeof(ICommand), typeof(EdgeInOutDialogPanel), new PropertyMetadata(null));

        public ICommand OnVisibleStateChangedCommand
        {
            get { return (ICommand)GetValue(OnVisibleStateChangedCommandProperty); }
            private set { SetValue(OnVisibleStateChangedCommandProperty, value); }
        }

        public EdgeInOutDialogPanel()
        {
            DefaultStyleKey = typeof(EdgeInOutDialogPanel);
            // Takes hit testing only while a dialog is shown.
            IsHitTestVisible = false;
            // This command is the only path from the transition panel's state changes to
            // _hiddenEvent after template application.
            OnVisibleStateChangedCommand = UnsafeCommandFactory.FromSyncHandler<VisibleState>(new DravoNia.Foundation.ProcessState(), OnVisibleStateChanged);
            Loaded += DialogPanel_Loaded;
        }

        /// <summary>
        /// Loaded re-reads the panel's current state so a later hide waits on an event that matches
        /// the panel.
        /// </summary>
        private void DialogPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (_transitionPanel == null) return;
            if (_transitionPanel.VisibleState == VisibleState.Hidden)
            {
                _hiddenEvent.Set();
            }
            else
            {
                _hiddenEvent.Reset();
            }
        }

        /// <summary>
        /// The default is 240 ms.
        /// </summary>
        public static readonly DependencyProperty EdgeInOutDurationProperty =
            DependencyProperty.Register(nameof(EdgeInOutDuration), typeof(Duration), typeof(EdgeInOutDialogPanel), new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(240))));

        public Duration EdgeInOutDuration
        {
            get { return (Duration)GetValue(EdgeInOutDurationProperty); }
            set { SetValue(EdgeInOutDurationProperty, value); }
        }

        /// <summary>
        /// Set means the transition panel is hidden. Because it is a manual-reset event, it stays
        /// set until a non-Hidden state resets it, so a wait that starts after hiding finishes
        /// right away.
        /// </summary>
        private readonly LiteAsyncManualResetEvent _hiddenEvent = new LiteAsyncManualResetEvent();

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _transitionPanel = GetTemplateChild("TransitionPanel") as EdgeInOutPanel;
            if (_transitionPanel == null) return;
            if (_transitionPanel.VisibleState == VisibleState.Hidden)
            {
                _hiddenEvent.Set();
            }
            else
            {
                _hiddenEvent.Reset();
            }
        }

        /// <summary>
        /// Any state other than Hidden, not just Visible, resets the event, so a panel still
        /// animating counts as not hidden.
        /// </summary>
        private void OnVisibleStateChanged(VisibleState state)
        {
            if (state == VisibleState.Hidden)
                _hiddenEvent.Set();
            else
                _hiddenEvent.Reset();
        }


        private void BindViewModel(object o)
        {
            var viewModel = o as IDialogSource;
            if (viewModel != null)
            {
                _source = viewModel;
                // These are plain assignments, so they replace whatever callbacks the source's
                // DialogEvent held before.
                _source.DialogEvent.ShowDialogRequest = OnShowDialog;
                _source.DialogEvent.HideDialogRequestAsync = OnHideDialogAsync;
                _source.DialogEvent.AbortDialogRequest = OnAbortDialog;
                // A source that is already showing when bound is displayed at once, so the view
                // and the model agree.
                if (_source.DialogEvent.IsShowing)
                    OnShowDialog();
            }
        }

        private void UnbindViewModel()
        {
            if (_source != null)
            {
                // The callbacks are cleared first so the detached source can no longer drive this
                // control. The abort that follows then tears down any visible dialog immediately.
                _source.DialogEvent.ShowDialogRequest = null;
                _source.DialogEvent.HideDialogRequestAsync = null;
                _source.DialogEvent.AbortDialogRequest = null;
                OnAbortDialog();
                _source = null;
            }
        }

        private void PrepareContentRoot()
        {
            // Repeated shows keep the existing root and its bindings.
            if (ContentRoot != null)
                return;
            var contentRoot = new ContentControl
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = null,
                BorderBrush = null,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0)
            };
            // Each binding uses this control as its source, so later changes to ContentSource,
            // Padding, alignment or templates flow into the root. The root's DataContext is the
            // view model itself.
            BindingOperations.SetBinding(contentRoot, FrameworkElement.DataContextProperty, new Binding { Source = this, Path = new PropertyPath(nameof(ContentSource)) });
            BindingOperations.SetBinding(contentRoot, PaddingProperty, new Binding { Source = this, Path = new PropertyPath(nameof(Padding)) });
            BindingOperations.SetBinding(contentRoot, HorizontalContentAlignmentProperty, new Binding { Source = this, Path = new PropertyPath(nameof(HorizontalContentAlignment)) });
            BindingOperations.SetBinding(contentRoot, VerticalContentAlignmentProperty, new Binding { Source = this, Path = new PropertyPath(nameof(VerticalContentAlignment)) });
            BindingOperations.SetBinding(contentRoot, ContentControl.ContentTemplateProperty, new Binding { Source = this, Path = new PropertyPath(nameof(ContentTemplate)) });
            BindingOperations.SetBinding(contentRoot, ContentControl.ContentTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath(nameof(ContentTemplateSelector)) });
            ContentRoot = contentRoot;
        }

        private void RemoveContentRoot()
        {
            var target = ContentRoot;
            if (target != null)
            {
                // The root is collapsed and its DataContext dropped before ContentRoot is cleared
                // and its bindings are removed.
                target.Visibility = Visibility.Collapsed;
                target.DataContext = null;
                ContentRoot = null;
                target.SafeClearValue(ContentControl.ContentTemplateProperty);
                target.SafeClearValue(ContentControl.ContentTemplateSelectorProperty);
                target.SafeClearValue(PaddingProperty);
                target.SafeClearValue(HorizontalContentAlignmentProperty);
                target.SafeClearValue(VerticalContentAlignmentProperty);
            }
        }

        private async Task OnHideDialogAsync()
        {
            // Hiding does nothing unless a dialog is visible.
            if (!IsVisibleDialog) return;
            IsHitTestVisible = false;
            IsVisibleDialog = false;
            // This waits until the panel reports Hidden, through the command or a Loaded or
            // template re-check.
            await _hiddenEvent.WaitAsync();
            // If a show happened during the wait, IsVisibleDialog is true again and the new dialog
            // keeps its ContentRoot.
            if (!IsVisibleDialog)
                RemoveContentRoot();
        }

        private void OnShowDialog()
        {
            if (IsVisibleDialog) return;
            // The root is created before IsVisibleDialog turns true, so content exists when the
            // panel begins to show.
            PrepareContentRoot();
            IsVisibleDialog = true;
            IsHitTestVisible = true;
        }

        private void OnAbortDialog()
        {
            if (!IsVisibleDialog)
                return;
            // The finally block clears the flag even if removing the root throws. No wait on
            // _hiddenEvent happens here, unlike in OnHideDialogAsync.
            IsAnimationSuspended = true;
            try
            {
                IsHitTestVisible = false;
                IsVisibleDialog = false;
                RemoveContentRoot();
            }
            finally
            {
                IsAnimationSuspended = false;
            }
        }

        /// <summary>
        /// The tap, hold, wheel, pointer and manipulation overrides each call the base and then
        /// mark the event handled. Hit testing is off while no dialog is shown, so this blocks
        /// input from reaching handlers behind the dialog only while one is shown.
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

        /// <summary>
        /// Manipulation events are marked handled as well, so gestures that start on the shown
        /// dialog stop here.
        /// </summary>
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

        #region Helper

        /// <summary>
        /// This is the bound dialog source, or null when ContentSource is not an IDialogSource.
        /// BindViewModel and UnbindViewModel keep it matched with the DialogEvent callbacks.
        /// </summary>
        private IDialogSource _source;

        #endregion
    }
}
