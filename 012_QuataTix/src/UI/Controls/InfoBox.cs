/*
 * A content control that republishes its rendered size as dependency properties on every
 * SizeChanged event, so other elements can read or bind to its width, half width and height.
 * InfoBoxAnchor reads EnsureWidth and EnsureHeight to position it. It also looks up a
 * ContentPresenter template part once the template is applied.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace QuataTix.UI.Controls
{
    [Windows.UI.Xaml.TemplatePart(Name = "ContentPresenter", Type = typeof(Windows.UI.Xaml.Controls.ContentPresenter))]
    public sealed class InfoBox
        : ContentControl
    {
        /// <summary>
        /// Holds 0 until the first SizeChanged event, then the last rendered width.
        /// </summary>
        public static readonly DependencyProperty EnsureWidthProperty
            = DependencyProperty.Register(
                "EnsureWidth",
                typeof(double),
                typeof(InfoBox),
                new PropertyMetadata(0.0)
            );
        /// <summary>
        /// Half of the last rendered width, or 0 before any SizeChanged event.
        /// </summary>
        public static readonly DependencyProperty EnsureHalfWidthProperty
            = DependencyProperty.Register(
                "EnsureHalfWidth",
                typeof(double),
                typeof(InfoBox),
                new PropertyMetadata(0.0)
            );
        public static readonly DependencyProperty EnsureHeightProperty
            = DependencyProperty.Register(
                "EnsureHeight",
                typeof(double),
                typeof(InfoBox),
                new PropertyMetadata(0.0)
            );

        private ContentPresenter ContentPresenter { get; set; }

        public InfoBox()
        {
            this.SizeChanged += InfoBox_SizeChanged;
        }

        public double EnsureWidth
        {
            get { return (double)GetValue(EnsureWidthProperty); }
            set { SetValue(EnsureWidthProperty, value); }
        }

        public double EnsureHalfWidth
        {
            get { return (double)GetValue(EnsureHalfWidthProperty); }
            set { SetValue(EnsureHalfWidthProperty, value); }
        }

        public double EnsureHeight
        {
            get { return (double)GetValue(EnsureHeightProperty); }
            set { SetValue(EnsureHeightProperty, value); }
        }

        private void InfoBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: a new size of 240x60 sets EnsureWidth to 240, EnsureHeight to 60 and
            // EnsureHalfWidth to 120.
            this.EnsureWidth = e.NewSize.Width;
            this.EnsureHeight = e.NewSize.Height;
            this.EnsureHalfWidth = e.NewSize.Width / 2.0;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast leaves the property null when the template has no ContentPresenter of
            // that name.
            this.ContentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;
        }
    }
}
