/*
 * Positions the hosted InfoBox relative to this control's origin by setting Canvas.Left and
 * Canvas.Top on the "ContentPresenter" template part. The offsets come from InfoBox.EnsureWidth
 * and EnsureHeight. UpdateAnchor does nothing until OnApplyTemplate has found that part and an
 * InfoBox is set. It is re-run when Placement changes and by both size-changed handlers.
 */
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;

namespace DravoNia.UI.Lite
{
    [ContentProperty(Name = "InfoBox")]
    public sealed partial class InfoBoxAnchor : ContentControl
    {
        /// <summary>
        /// Defaults to Top, and changing it re-runs UpdateAnchor so the vertical offset follows the
        /// new placement.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register(
                "Placement",
                typeof(InfoBoxPlacement),
                typeof(InfoBoxAnchor),
                new PropertyMetadata(InfoBoxPlacement.Top, OnPlacementPropertyChanged));

        private static void OnPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as InfoBoxAnchor;
            if (_this == null)
            {
                return;
            }
            _this.UpdateAnchor();
        }

        public InfoBoxPlacement Placement
        {
            get { return (InfoBoxPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        public static readonly DependencyProperty InfoBoxProperty =
            DependencyProperty.Register(
                "InfoBox",
                typeof(InfoBox),
                typeof(InfoBoxAnchor),
                new PropertyMetadata(null, OnInfoBoxPropertyChanged));

        private static void OnInfoBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as InfoBoxAnchor;
            if (_this == null)
            {
                return;
            }
            // Instance-level handling of a new or cleared InfoBox is delegated to OnInfoBoxChanged
            // with the original event arguments.
            _this.OnInfoBoxChanged(e);
        }

        private void infoBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAnchor();
        }

        public InfoBox InfoBox
        {
            get { return (InfoBox)GetValue(InfoBoxProperty); }
            set { SetValue(InfoBoxProperty, value); }
        }

        private ContentPresenter ContentPresenter { get; set; }

        private void InfoBoxAnchor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAnchor();
        }

        private void UpdateAnchor()
        {
            if (ContentPresenter != null && InfoBox != null)
            {
                // Shifting left by half the width centres the box on the anchor: an EnsureWidth of
                // 120 gives Canvas.Left of -60.
                Canvas.SetLeft(ContentPresenter, -InfoBox.EnsureWidth / 2.0);
                // Only Top sets a vertical offset, lifting the box by its full height so its
                // bottom edge meets the anchor; an EnsureHeight of 40 gives Canvas.Top of -40.
                // Other placements leave Canvas.Top as it was.
                if (Placement == InfoBoxPlacement.Top)
                {
                    Canvas.SetTop(ContentPresenter, -InfoBox.EnsureHeight);
                }
            }
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast yields null if the template has no matching part, and UpdateAnchor then
            // stays a no-op.
            ContentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;
            UpdateAnchor();
        }
    }
}
