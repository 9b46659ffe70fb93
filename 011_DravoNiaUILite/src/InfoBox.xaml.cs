/*
 * A templated ContentControl that publishes its rendered width, height and half its width as
 * dependency properties, refreshed on every SizeChanged, for bindings to read. It picks its
 * default style by its own type and, when a template is applied, looks up the part named
 * ContentPresenter.
 */
using DravoNia.Foundation;
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    [TemplatePart(Name = "ContentPresenter", Type = typeof(ContentPresenter))]
    public sealed class InfoBox : ContentControl
    {
        public static readonly DependencyProperty EnsureWidthProperty =
            DependencyProperty.Register(nameof(EnsureWidth), typeof(double), typeof(InfoBox), new PropertyMetadata(0.0));
        public double EnsureWidth
        {
            get { return (double)GetValue(EnsureWidthProperty); }
            set { SetValue(EnsureWidthProperty, value); }
        }

        /// <summary>
        /// Kept equal to half of EnsureWidth; both stay 0.0 until the first size change. Example: a
        /// rendered width of 320 sets EnsureHalfWidth to 160.
        /// </summary>
        public static readonly DependencyProperty EnsureHalfWidthProperty =
            DependencyProperty.Register(nameof(EnsureHalfWidth), typeof(double), typeof(InfoBox), new PropertyMetadata(0.0));
        public double EnsureHalfWidth
        {
            get { return (double)GetValue(EnsureHalfWidthProperty); }
            set { SetValue(EnsureHalfWidthProperty, value); }
        }


        public static readonly DependencyProperty EnsureHeightProperty =
            DependencyProperty.Register(nameof(EnsureHeight), typeof(double), typeof(InfoBox), new PropertyMetadata(0.0));
        public double EnsureHeight
        {
            get { return (double)GetValue(EnsureHeightProperty); }
            set { SetValue(EnsureHeightProperty, value); }
        }

        public InfoBox()
        {
            DefaultStyleKey = typeof(InfoBox);
            SizeChanged += InfoBox_SizeChanged;
        }

        private void InfoBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            EnsureWidth = e.NewSize.Width;
            EnsureHeight = e.NewSize.Height;
            EnsureHalfWidth = e.NewSize.Width / 2.0;
        }

        /// <summary>
        /// Holds the template's ContentPresenter part, or null when the template has no element of
        /// that name or it is of another type, since the lookup uses an as cast.
        /// </summary>
        private ContentPresenter contentPresenter;

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.contentPresenter = this.GetTemplateChild("ContentPresenter") as ContentPresenter;
        }
    }
}
