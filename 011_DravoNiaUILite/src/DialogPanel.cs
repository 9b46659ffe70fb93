/*
 * Shows and hides a dialog when a bound view model asks for it. Setting ContentSource to an
 * IDialogSource points that source's DialogEvent show, hide and abort delegates at this panel,
 * after the previous source has been unwired. A show builds a ContentControl bound to the panel's
 * template and layout properties and publishes it through ContentRoot. A hide clears
 * IsVisibleDialog at once but keeps IsShown and ContentRoot until HideWaitTimeSpan has passed,
 * while an abort tears everything down at once. Pointer, tap and manipulation events that reach
 * the panel are marked handled.
 */
namespace DravoNia.UI.Lite
{
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.Foundation;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Input;

/// <summary>
/// Child content written inside the element in XAML sets ContentTemplate, and the content root
/// created on show picks it up through a binding.
/// </summary>
[ContentProperty(Name = "ContentTemplate")]
public sealed class DialogPanel : Control
{
    /// <summary>
    /// Set true on show and set false at the very start of a hide, before the wait, so it drops
    /// earlier than IsShown.
    /// </summary>
    public static readonly DependencyProperty IsVisibleDialogProperty =
        DependencyProperty.Register("IsVisibleDialog",
                                    typeof(bool),
                                    typeof(DialogPanel),
                                    new PropertyMetadata(false));
    public bool IsVisibleDialog
    {
        get { return (bool)this.GetValue(IsVisibleDialogProperty); }
        set { this.SetValue(IsVisibleDialogProperty, value); }
    }

    public static readonly DependencyProperty ContentSourceProperty =
        DependencyProperty.Register("ContentSource",
                                    typeof(object),
                                    typeof(DialogPanel),
                                    new PropertyMetadata(null, OnContentSourcePropertyChanged));
    private static void OnContentSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as DialogPanel)?.OnContentSourceChanged(e);
    }
    private void OnContentSourceChanged(DependencyPropertyChangedEventArgs e)
    {
        // This is a reference comparison with the bound source, so assigning the same instance
        // again keeps the wiring and does not abort an open dialog. Any other value first unbinds
        // the old source. A null value, or an object that is not an IDialogSource, then leaves the
        // panel unbound.
        if (e.NewValue == _source) { return; }
        this.UnbindViewModel();
        this.BindViewModel(e.NewValue);
    }
    public object ContentSource
    {
        get { return this.GetValue(ContentSourceProperty); }
        set { this.SetValue(ContentSourceProperty, value); }
    }

    /// <summary>
    /// Stays true through the hide wait. It goes false only on abort, or when the delay ends
    /// without a new show.
    /// </summary>
    public static readonly DependencyProperty IsShownProperty =
        DependencyProperty.Register("IsShown",
                                    typeof(bool),
                                    typeof(DialogPanel),
                                    new PropertyMetadata(false));
    public bool IsShown
    {
        get { return (bool)this.GetValue(IsShownProperty); }
        private set { this.SetValue(IsShownProperty, value); }
    }

    public static readonly DependencyProperty ContentTemplateProperty =
        DependencyProperty.Register("ContentTemplate",
                                    typeof(DataTemplate),
                                    typeof(DialogPanel),
                                    new PropertyMetadata(null));
    public DataTemplate ContentTemplate
    {
        get { return (DataTemplate)this.GetValue(ContentTemplateProperty); }
        set { this.SetValue(ContentTemplateProperty, value); }
    }

    public static readonly DependencyProperty ContentTemplateSelectorProperty =
        DependencyProperty.Register("ContentTemplateSelector",
                                    typeof(DataTemplateSelector),
                                    typeof(DialogPanel),
                                    new PropertyMetadata(null));
    public DataTemplateSelector ContentTemplateSelector
    {
        get { return (DataTemplateSelector)this.GetValue(ContentTemplateSelectorProperty); }
        set { this.SetValue(ContentTemplateSelectorProperty, value); }
    }

    public static readonly DependencyProperty ContentRootProperty =
        DependencyProperty.Register("ContentRoot",
                                    typeof(FrameworkElement),
                                    typeof(DialogPanel),
                                    new PropertyMetadata(null));
    public FrameworkElement ContentRoot
    {
        get { return (FrameworkElement)this.GetValue(ContentRootProperty); }
        private set { this.SetValue(ContentRootProperty, value); }
    }

    /// <summary>
    /// Time between clearing IsVisibleDialog and tearing down the content on a hide. With the
    /// default of zero, Task.Delay returns a finished task and teardown follows at once.
    /// </summary>
    public static readonly DependencyProperty HideWaitTimeSpanProperty =
        DependencyProperty.Register("HideWaitTimeSpan",
                                    typeof(TimeSpan),
                                    typeof(DialogPanel),
                                    new PropertyMetadata(TimeSpan.Zero));
    public TimeSpan HideWaitTimeSpan
    {
        get { return (TimeSpan)this.GetValue(HideWaitTimeSpanProperty); }
        set { this.SetValue(HideWaitTimeSpanProperty, value); }
    }




    /// <summary>
    /// The source whose DialogEvent delegates currently point at this panel; null when the panel is
    /// unbound.
    /// </summary>
    private IDialogSource _source;


    public DialogPanel()
    {
        this.DefaultStyleKey = typeof(DialogPanel);
    }


    private void BindViewModel(object o)
    {
        var source = o as IDialogSource;
        if (source != null)
        {
            _source = source;
            // Assigning the delegates overwrites any earlier handlers, so if several panels bind
            // the same source, only the last one to bind receives its requests.
            _source.DialogEvent.ShowDialogRequest = this.OnShowDialog;
            _source.DialogEvent.HideDialogRequestAsync = this.OnHideDialogAsync;
            _source.DialogEvent.AbortDialogRequest = this.OnAbortDialog;
            // A source that is already showing when it is bound is shown right away, so a request
            // made before binding is not lost.
            if (_source.DialogEvent.IsShowing) { this.OnShowDialog(); }
        }
    }
    private void UnbindViewModel()
    {
        if (_source != null)
        {
            // The delegates are cleared before the abort so the old source can no longer call into
            // this panel; the abort then removes any content built for it.
            _source.DialogEvent.ShowDialogRequest = null;
            _source.DialogEvent.HideDialogRequestAsync = null;
            _source.DialogEvent.AbortDialogRequest = null;
            this.OnAbortDialog();
            _source = null;
        }
    }


    private void PrepareContentRoot()
    {
        // An existing root is reused. This happens when a show arrives while a hide is still
        // waiting.
        if (this.ContentRoot != null) { return; }
        var contentRoot = new ContentControl
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Background = null,
            BorderBrush = null,
            BorderThickness = new Thickness(0),
            Margin = new Thickness(0),
        };
        // The root's DataContext follows ContentSource, and its padding, content alignment,
        // template and selector follow the panel's own properties, so later changes on the panel
        // reach an open dialog.
        contentRoot.SetBinding(ContentControl.DataContextProperty, new Binding()
        {
            Source = this,
            Path = new PropertyPath("ContentSource")
        });
        contentRoot.SetBinding(ContentControl.PaddingProperty, new Binding()
        {
            Source = this,
            Path = new PropertyPath("Padding")
        });
        contentRoot.SetBinding(ContentControl.HorizontalContentAlignmentProperty, new Binding
        {
            Source = this,
            Path = new PropertyPath("HorizontalContentAlignment")
        });
        contentRoot.SetBinding(ContentControl.VerticalContentAlignmentProperty, new Binding
        {
            Source = this,
            Path = new PropertyPath("VerticalContentAlignment")
        });
        contentRoot.SetBinding(ContentControl.ContentTemplateProperty, new Binding
        {
            Source = this,
            Path = new PropertyPath("ContentTemplate")
        });
        contentRoot.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding
        {
            Source = this,
            Path = new PropertyPath("ContentTemplateSelector")
        });
        this.ContentRoot = contentRoot;
    }
    private void RemoveContentRoot()
    {
        if (this.ContentRoot != null)
        {
            // The root is collapsed, and its DataContext and ContentRoot are cleared, before the
            // bindings set in PrepareContentRoot are removed through SafeClearValue.
            var p = this.ContentRoot;
            p.Visibility = Visibility.Collapsed;
            p.DataContext = null;
            this.ContentRoot = null;
            p.SafeClearValue(ContentControl.ContentTemplateProperty);
            p.SafeClearValue(ContentControl.ContentTemplateSelectorProperty);
            p.SafeClearValue(ContentControl.PaddingProperty);
            p.SafeClearValue(ContentControl.HorizontalContentAlignmentProperty);
            p.SafeClearValue(ContentControl.VerticalContentAlignmentProperty);
        }
    }


    private async Task OnHideDialogAsync()
    {
        // A hide while nothing is visible does nothing. This includes a second hide during a
        // pending wait.
        if (this.IsVisibleDialog)
        {
            this.IsVisibleDialog = false;
            await Task.Delay(this.HideWaitTimeSpan);
            // Example: a show during the wait sets IsVisibleDialog true again and reuses the root
            // that is still present. When the delay ends this check returns, so IsShown and the
            // root survive.
            if (this.IsVisibleDialog) { return; }
            this.IsShown = false;
            this.RemoveContentRoot();
        }
    }
    private void OnShowDialog()
    {
        // During a pending hide IsVisibleDialog is already false, so a show goes through and
        // revives the dialog.
        if (this.IsVisibleDialog) { return; }
        this.PrepareContentRoot();
        this.IsVisibleDialog = true;
        this.IsShown = true;
    }
    private void OnAbortDialog()
    {
        // Does nothing while a hide is waiting, because IsVisibleDialog is already false. That
        // hide still tears the content down when its delay ends.
        if (!this.IsVisibleDialog) { return; }
        this.IsVisibleDialog = false;
        this.IsShown = false;
        this.RemoveContentRoot();
    }

    /// <summary>
    /// Each input override here calls the base handler and then marks the event handled, so these
    /// routed events stop at the dialog instead of bubbling to the panel's ancestors.
    /// </summary>
    protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e) { base.OnDoubleTapped(e); e.Handled = true; }
    protected override void OnHolding(HoldingRoutedEventArgs e) { base.OnHolding(e); e.Handled = true; }
    protected override void OnTapped(TappedRoutedEventArgs e) { base.OnTapped(e); e.Handled = true; }
    protected override void OnPointerWheelChanged(PointerRoutedEventArgs e) { base.OnPointerWheelChanged(e); e.Handled = true; }
    protected override void OnPointerReleased(PointerRoutedEventArgs e) { base.OnPointerReleased(e); e.Handled = true; }
    protected override void OnPointerPressed(PointerRoutedEventArgs e) { base.OnPointerPressed(e); e.Handled = true; }
    protected override void OnPointerMoved(PointerRoutedEventArgs e) { base.OnPointerMoved(e); e.Handled = true; }
    protected override void OnPointerExited(PointerRoutedEventArgs e) { base.OnPointerExited(e); e.Handled = true; }
    protected override void OnPointerEntered(PointerRoutedEventArgs e) { base.OnPointerEntered(e); e.Handled = true; }
    protected override void OnPointerCaptureLost(PointerRoutedEventArgs e) { base.OnPointerCaptureLost(e); e.Handled = true; }
    protected override void OnPointerCanceled(PointerRoutedEventArgs e) { base.OnPointerCanceled(e); e.Handled = true; }
    protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs e) { base.OnManipulationStarting(e); e.Handled = true; }
    protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs e) { base.OnManipulationStarted(e); e.Handled = true; }
    protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingRoutedEventArgs e) { base.OnManipulationInertiaStarting(e); e.Handled = true; }
    protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e) { base.OnManipulationDelta(e); e.Handled = true; }
    protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e) { base.OnManipulationCompleted(e); e.Handled = true; }
}
}
