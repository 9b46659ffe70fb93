/*
 * Hosts a dialog view model's content inside a ZoomInOutPanel template part and runs its show,
 * hide and abort transitions. Setting ContentSource unbinds any previous source. If the new object
 * implements both IDialogSource and IZoomInOutDialogSource, the control installs three delegates
 * on its DialogEvent so the view model can request show, async hide or abort. Showing builds a
 * ContentControl in ContentRoot with the transition templates and switches it to the content
 * templates once the panel reports Shown. Hiding waits on an async reset event, which the panel's
 * Hidden state sets, before the content root is torn down. While a dialog is shown, the control
 * consumes pointer, tap and manipulation input.
 */
namespace DravoNia.UI.Lite
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.Storage.Streams;
    using Windows.UI.Input;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Automation.Peers;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Data;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Markup;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Shapes;
    using Windows.UI.Xaml.Media.Animation;
    using DravoNia.Foundation;

    /// <summary>
    /// Content written directly inside the element in XAML is assigned to ContentTemplate.
    /// </summary>
    [ContentProperty(Name = "ContentTemplate")]
    public sealed class QuickZoomInOutDialogPanel : Control
    {
        #region DependencyProperty
        //--------------------------------
        // DependencyProperty...
        //
        public static readonly DependencyProperty ContentSourceProperty = 
            DependencyProperty.Register(
                "ContentSource",
                typeof(Object),
                typeof(QuickZoomInOutDialogPanel),
                new PropertyMetadata(
                    null,
                    (d, e) => (d as QuickZoomInOutDialogPanel)?.OnContentSourceChanged(e)));

        /// <summary>
        /// Holds the ContentControl built by PrepareContentRoot, or null when no dialog content
        /// exists. In this class it is set only by PrepareContentRoot and RemoveContentRoot.
        /// </summary>
        public static readonly DependencyProperty ContentRootProperty =
            DependencyProperty.Register(
                "ContentRoot",
                typeof(FrameworkElement),
                typeof(QuickZoomInOutDialogPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Template for the dialog content once the panel has reached Shown;
        /// PrepareContentRoot(false) binds it onto ContentRoot.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register(
                "ContentTemplate",
                typeof(DataTemplate),
                typeof(QuickZoomInOutDialogPanel),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ContentTemplateSelectorProperty =
            DependencyProperty.Register(
                "ContentTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(QuickZoomInOutDialogPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Template for the dialog content while the show transition runs; PrepareContentRoot(true)
        /// binds it onto ContentRoot.
        /// </summary>
        public static readonly DependencyProperty TransitionTemplateProperty =
            DependencyProperty.Register(
                "TransitionTemplate",
                typeof(DataTemplate),
                typeof(QuickZoomInOutDialogPanel),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TransitionTemplateSelectorProperty = 
            DependencyProperty.Register(
                "TransitionTemplateSelector", 
                typeof(DataTemplateSelector), 
                typeof(QuickZoomInOutDialogPanel), 
                new PropertyMetadata(null));

        #endregion



        #region DependencyProperties...
        //--------------------------------
        // Public Properties...
        //
        private void OnContentSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Reference comparison, so setting the object that is already bound does nothing and
            // an open dialog is not aborted. An object that BindViewModel rejected leaves _source
            // null, so it never matches here.
            if (e.NewValue == _source)
                return;

            // Unbinding first aborts any dialog still shown for the old source, so its content
            // does not remain on screen under the new one.
            UnbindViewModel();
            BindViewModel(e.NewValue);
        }

        public Object ContentSource
        {
            get { return GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        public FrameworkElement ContentRoot
        {
            get { return (FrameworkElement)GetValue(ContentRootProperty); }
            set { SetValue(ContentRootProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        public DataTemplate TransitionTemplate
        {
            get { return (DataTemplate)GetValue(TransitionTemplateProperty); }
            set { SetValue(TransitionTemplateProperty, value); }
        }

        public DataTemplateSelector TransitionTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(TransitionTemplateSelectorProperty); }
            set { SetValue(TransitionTemplateSelectorProperty, value); }
        }
        #endregion



        #region Method
        //--------------------------------
        // Method...
        //
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _transitionPanel = (ZoomInOutPanel)GetTemplateChild("TransitionPanel");
            // The subscription passes each panel state change to the source and to _hiddenEvent.
            _transitionPanel.VisibleStateChanged += _transitionPanel_VisibleStateChanged;

            // Seeds _hiddenEvent from the panel's current state, because the handler only runs on
            // later changes.
            switch (_transitionPanel.VisibleState)
            {
                case VisibleState.Hidden:
                    _hiddenEvent.Set();
                    break;

                default:
                    _hiddenEvent.Reset();
                    break;
            }
        }

        void _transitionPanel_VisibleStateChanged(Object sender, VisibleStateChangedEventArgs e)
        {
            if (_transitionPanel == null)
                return;

            var state = _transitionPanel.VisibleState;

            // _source is null while no view model is bound; the panel state is then only mirrored
            // into _hiddenEvent.
            var source = _source as IZoomInOutDialogSource;
            source?.NotifyVisibleState(state, e.IsClipped);

            switch (state)
            {
                case VisibleState.Hidden:
                    _hiddenEvent.Set();
                    break;

                default:
                    _hiddenEvent.Reset();
                    // On reaching Shown, the existing ContentRoot is kept and only its template
                    // bindings move from the transition templates to ContentTemplate and
                    // ContentTemplateSelector.
                    if (state == VisibleState.Shown)
                        PrepareContentRoot(false);
                    break;
            }
        }



        /// <summary>
        /// Accepts the object only when it implements both interfaces, because the show, hide and
        /// abort handlers cast _source to IZoomInOutDialogSource. Any other object, including null,
        /// leaves the control unbound.
        /// </summary>
        private void BindViewModel(Object o)
        {
            var source = o as IDialogSource;
            if (source != null && o is IZoomInOutDialogSource)
            {
                _source = source;
                _source.DialogEvent.ShowDialogRequest = OnShowDialog;
                _source.DialogEvent.HideDialogRequestAsync = OnHideDialogAsync;
                _source.DialogEvent.AbortDialogRequest = OnAbortDialog;

                // A source that is already showing when bound gets its content shown at once,
                // without waiting for a new request.
                if (_source.DialogEvent.IsShowing)
                    OnShowDialog();
            }
        }

        /// <summary>
        /// Clears the delegates before aborting so the old source can no longer call into this
        /// control, then drops its content without animation.
        /// </summary>
        private void UnbindViewModel()
        {
            if (_source != null)
            {
                _source.DialogEvent.ShowDialogRequest = null;
                _source.DialogEvent.HideDialogRequestAsync = null;
                _source.DialogEvent.AbortDialogRequest = null;

                OnAbortDialog();
                _source = null;
            }
        }

        /// <summary>
        /// Show requests are ignored before the template panel exists or while content is already
        /// visible. Otherwise ContentRoot is created or rebound with the transition templates, the
        /// source gets the panel state, and the source's ContentSize is copied to the panel before
        /// IsVisibleContent is set, so the size is in place when visibility changes.
        /// </summary>
        private void OnShowDialog()
        {
            if (_transitionPanel == null || _transitionPanel.IsVisibleContent)
                return;

            PrepareContentRoot(true);

            var source = (IZoomInOutDialogSource)_source;

            source.NotifyVisibleState(_transitionPanel.VisibleState, _transitionPanel.IsClipped);
            _transitionPanel.ContentSize = source.ContentSize;
            _transitionPanel.IsVisibleContent = true;
            // Turning hit testing on lets the input overrides below receive and consume input
            // while the dialog is shown.
            IsHitTestVisible = true;
        }

        /// <summary>
        /// Does nothing when no content is visible. Hit testing goes off first, so input is no
        /// longer consumed while the close transition runs.
        /// </summary>
        private async Task OnHideDialogAsync()
        {
            if (_transitionPanel != null && _transitionPanel.IsVisibleContent)
            {
                IsHitTestVisible = false;

                var source = (IZoomInOutDialogSource)_source;

                source.NotifyVisibleState(_transitionPanel.VisibleState, _transitionPanel.IsClipped);
                _transitionPanel.ContentSize = source.ContentSize;
                _transitionPanel.IsVisibleContent = false;

                // Completes once the VisibleStateChanged handler sees Hidden and sets the event.
                // If a show request arrives during the wait, IsVisibleContent is true again and
                // the content root is kept for that dialog.
                await _hiddenEvent.WaitAsync();

                if (!_transitionPanel.IsVisibleContent)
                    RemoveContentRoot();
            }
        }

        /// <summary>
        /// Hides at once. Animations are suspended around the visibility change, and the content
        /// root is removed in the same call with no wait on _hiddenEvent. The finally block turns
        /// animations back on even if a step throws.
        /// </summary>
        private void OnAbortDialog()
        {
            if (_transitionPanel == null || _transitionPanel.IsVisibleContent == false)
                return;

            IsHitTestVisible = false;

            _transitionPanel.IsAnimationSuspended = true;
            try
            {
                var source = (IZoomInOutDialogSource)_source;

                source.NotifyVisibleState(_transitionPanel.VisibleState, _transitionPanel.IsClipped);
                _transitionPanel.ContentSize = source.ContentSize;
                _transitionPanel.IsVisibleContent = false;

                RemoveContentRoot();
            }
            finally
            {
                _transitionPanel.IsAnimationSuspended = false;
            }
        }

        /// <summary>
        /// Collapses the content and detaches its DataContext before dropping ContentRoot. It then
        /// clears the template and layout bindings so the orphaned ContentControl keeps no link to
        /// this control.
        /// </summary>
        private void RemoveContentRoot()
        {
            if (ContentRoot != null)
            {
                var content = ContentRoot;

                content.Visibility = Visibility.Collapsed;
                content.DataContext = null;
                ContentRoot = null;

                content.SafeClearValue(ContentControl.ContentTemplateProperty);
                content.SafeClearValue(ContentControl.ContentTemplateSelectorProperty);

                // 
                // if "State"s are binded the PADDING and so on... , Binding starts quietly to ClipRect.
                //              
                content.SafeClearValue(PaddingProperty);
                content.SafeClearValue(HorizontalContentAlignmentProperty);
                content.SafeClearValue(VerticalContentAlignmentProperty);
            }

            // The OriginRect binding set up in PrepareContentRoot is cleared here too, even when
            // ContentRoot was already null.
            var panel = _transitionPanel;
            if (panel != null)
                panel.SafeClearValue(ZoomInOutPanel.OriginRectProperty);
        }

        /// <summary>
        /// When transitioning is true, it binds TransitionTemplate and TransitionTemplateSelector
        /// (used on show); when false, it binds ContentTemplate and ContentTemplateSelector (used
        /// once Shown). A new ContentControl is built only when ContentRoot is null; otherwise only
        /// its two template bindings are replaced.
        /// </summary>
        private void PrepareContentRoot(Boolean transitioning)
        {
            if (ContentRoot == null)
            {
                // A Binding with a Source and no Path supplies the source object itself as the
                // panel's OriginRect.
                if (_transitionPanel != null)
                    _transitionPanel.SetBinding(ZoomInOutPanel.OriginRectProperty, new Binding() { Source = _source });

                // Stretched, with no background, border or margin, so its look comes from the
                // templates and from the bindings set below.
                var content = new ContentControl()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Background = null,
                    BorderBrush = null,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(0),
                };

                // DataContext follows ContentSource through a binding, so the templates always see
                // the currently bound view model.
                content.SetBinding(DataContextProperty, new Binding() { Source = this, Path = new PropertyPath("ContentSource") });
                content.SetBinding(ContentControl.PaddingProperty, new Binding() { Source = this, Path = new PropertyPath("Padding") });
                content.SetBinding(ContentControl.HorizontalContentAlignmentProperty, new Binding() { Source = this, Path = new PropertyPath("HorizontalContentAlignment") });
                content.SetBinding(ContentControl.VerticalContentAlignmentProperty, new Binding() { Source = this, Path = new PropertyPath("VerticalContentAlignment") });

                if (transitioning)
                {
                    content.SetBinding(ContentControl.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath("TransitionTemplate") });
                    content.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding() { Source = this, Path = new PropertyPath("TransitionTemplateSelector") });
                }
                else
                {
                    content.SetBinding(ContentControl.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath("ContentTemplate") });
                    content.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding() { Source = this, Path = new PropertyPath("ContentTemplateSelector") });
                }

                ContentRoot = content;
            }
            else
            {
                if (transitioning)
                {
                    ContentRoot.SetBinding(ContentControl.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath("TransitionTemplate") });
                    ContentRoot.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding() { Source = this, Path = new PropertyPath("TransitionTemplateSelector") });
                }
                else
                {
                    ContentRoot.SetBinding(ContentControl.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath("ContentTemplate") });
                    ContentRoot.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding() { Source = this, Path = new PropertyPath("ContentTemplateSelector") });
                }
            }
        }
        #endregion



        #region Event handling...
        //--------------------------------
        // Event handling...
        //
        protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e)
        {
            // Each input override marks the event handled after the base call so it does not route
            // further up the tree. Hit testing is only on while a dialog is shown, so input is
            // blocked only then.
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
        #endregion



        public QuickZoomInOutDialogPanel()
        {
            // The default style must supply a ZoomInOutPanel part named "TransitionPanel".
            DefaultStyleKey = typeof(QuickZoomInOutDialogPanel);
            // Takes hit testing only while a dialog is shown.
            IsHitTestVisible = false;
            _hiddenEvent = new AsyncManualResetEvent();
        }

        #region Private member
        //--------------------------------
        // Private member...
        //
        private IDialogSource _source;
        /// <summary>
        /// Set in OnApplyTemplate. While it is null, show, hide and abort requests return without
        /// effect.
        /// </summary>
        private ZoomInOutPanel _transitionPanel = null;

        /// <summary>
        /// Set while the panel is Hidden and reset otherwise; OnHideDialogAsync awaits it to learn
        /// that the close transition has ended.
        /// </summary>
        private readonly AsyncManualResetEvent _hiddenEvent;
        #endregion
    }
}
