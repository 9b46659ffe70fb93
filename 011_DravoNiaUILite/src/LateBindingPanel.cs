/*
 * A templated control that creates and discards an inner ContentControl on demand, controlled by
 * IsVisibleContent. Setting IsVisibleContent to true builds the root once and binds its Padding,
 * content alignments, ContentTemplate and ContentTemplateSelector back to this control. Setting it
 * to false collapses the root, removes it from ContentRoot and clears those bindings. The root is
 * exposed only through the ContentRoot dependency property, so whatever consumes that property
 * decides where it appears. Because IsVisibleContent defaults to false, no root exists until it is
 * first set to true.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    public sealed class LateBindingPanel : Control
    {
        public static readonly DependencyProperty IsVisibleContentProperty =
            DependencyProperty.Register(
                "IsVisibleContent",
                typeof(bool),
                typeof(LateBindingPanel),
                new PropertyMetadata(false, OnIsVisibleContentPropertyChanged));

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register(
                "ContentTemplate",
                typeof(DataTemplate),
                typeof(LateBindingPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Forwarded to the generated root through a binding rather than used by this control
        /// directly.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty =
           DependencyProperty.Register(
               "ContentTemplateSelector",
               typeof(DataTemplateSelector),
               typeof(LateBindingPanel),
               new PropertyMetadata(null));

        /// <summary>
        /// Holds the generated root while IsVisibleContent is true and null otherwise. Setting it
        /// from outside also stops PrepareContentRoot from building a new one.
        /// </summary>
        public static readonly DependencyProperty ContentRootProperty =
           DependencyProperty.Register(
               "ContentRoot",
               typeof(FrameworkElement),
               typeof(LateBindingPanel),
               new PropertyMetadata(null));

        private static void OnIsVisibleContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as LateBindingPanel;
            // The null-conditional call skips the update if the callback is raised for a different
            // object type.
            _this?.OnIsVisibleContentChanged();
        }

        /// <summary>
        /// コンテンツルートを項目に依存して生成するか.
        /// </summary>
        public bool IsVisibleContent
        {
            get { return (bool)GetValue(IsVisibleContentProperty); }
            set { SetValue(IsVisibleContentProperty, value); }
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

        public FrameworkElement ContentRoot
        {
            get { return (FrameworkElement)GetValue(ContentRootProperty); }
            set { SetValue(ContentRootProperty, value); }
        }

        public LateBindingPanel()
        {
            // Tells the framework to look up this control's default style by its own type.
            DefaultStyleKey = typeof(LateBindingPanel);
        }

        private void PrepareContentRoot()
        {
            // Returns early so that turning IsVisibleContent on twice keeps the existing root and
            // its bindings instead of replacing them.
            if (ContentRoot != null)
            {
                return;
            }

            // The root is transparent, borderless and stretched, with no margin, so only the bound
            // padding and alignments affect where its content sits.
            var newRoot = new ContentControl
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = null,
                BorderBrush = null,
                BorderThickness = new Thickness(0.0),
                Margin = new Thickness(0.0),
            };

            // Each binding uses this control as its Source, so later changes to these properties
            // on the panel flow through to the root while it exists.
            newRoot.SetBinding(
                Control.PaddingProperty,
                new Binding { Source = this, Path = new PropertyPath("Padding") });
            newRoot.SetBinding(
                Control.HorizontalContentAlignmentProperty,
                new Binding { Source = this, Path = new PropertyPath("HorizontalContentAlignment") });
            newRoot.SetBinding(
                Control.VerticalContentAlignmentProperty,
                new Binding { Source = this, Path = new PropertyPath("VerticalContentAlignment") });
            newRoot.SetBinding(
                ContentControl.ContentTemplateProperty,
                new Binding { Source = this, Path = new PropertyPath("ContentTemplate") });
            newRoot.SetBinding(
                ContentControl.ContentTemplateSelectorProperty,
                new Binding { Source = this, Path = new PropertyPath("ContentTemplateSelector") });

            ContentRoot = newRoot;
        }

        private void RemoveContentRoot()
        {
            if (ContentRoot != null)
            {
                var oldRoot = ContentRoot;
                // The old root is collapsed and unpublished from ContentRoot before its bindings
                // are cleared, so it is already hidden and detached from this control when its
                // templates are removed.
                oldRoot.Visibility = Visibility.Collapsed;
                ContentRoot = null;
                // Clearing the five properties set in PrepareContentRoot removes the bindings back
                // to this control and drops the template from the discarded root.
                oldRoot.SafeClearValue(ContentControl.ContentTemplateProperty);
                oldRoot.SafeClearValue(ContentControl.ContentTemplateSelectorProperty);
                oldRoot.SafeClearValue(Control.PaddingProperty);
                oldRoot.SafeClearValue(Control.HorizontalContentAlignmentProperty);
                oldRoot.SafeClearValue(Control.VerticalContentAlignmentProperty);
            }
        }

        private void OnIsVisibleContentChanged()
        {
            if (IsVisibleContent)
            {
                PrepareContentRoot();
            }
            else
            {
                RemoveContentRoot();
            }
        }
    }
}
