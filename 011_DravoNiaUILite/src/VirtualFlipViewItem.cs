/*
 * Derives a read-only IsVisible flag from two inputs, IsSelected and IsSingleViewMode: the item
 * counts as visible unless single view mode is on and the item is not selected. Both inputs share
 * one static change callback that forwards to the instance, which recomputes IsVisible. The
 * constructor runs the same computation once, so the flag is right before either input changes.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace DravoNia.UI.Lite
{
    public sealed class VirtualFlipViewItem : ContentControl
    {
        #region Visible State (attached property)

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(Boolean), typeof(VirtualFlipViewItem), new PropertyMetadata(default(Boolean), OnVisibleSourcePropertyChanged));

        public Boolean IsSelected
        {
            get { return (Boolean)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsSingleViewModeProperty = DependencyProperty.Register(
            "IsSingleViewMode", typeof(Boolean), typeof(VirtualFlipViewItem), new PropertyMetadata(default(Boolean), OnVisibleSourcePropertyChanged));

        public Boolean IsSingleViewMode
        {
            get { return (Boolean)GetValue(IsSingleViewModeProperty); }
            set { SetValue(IsSingleViewModeProperty, value); }
        }

        /// <summary>
        /// No change callback here: IsVisible is an output only, written solely by
        /// OnVisibleSourceChanged through the private setter.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(Boolean), typeof(VirtualFlipViewItem), new PropertyMetadata(default(Boolean)));

        public Boolean IsVisible
        {
            get { return (Boolean)GetValue(IsVisibleProperty); }
            private set { SetValue(IsVisibleProperty, value); }
        }
        #endregion

        #region Method

        private static void OnVisibleSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualFlipViewItem item = d as VirtualFlipViewItem;
            if (item == null) { return; }
            item.OnVisibleSourceChanged();
        }

        private void OnVisibleSourceChanged()
        {
            // For example, IsSingleViewMode true and IsSelected false gives false; any other
            // combination, including both false, gives true.
            this.IsVisible = !this.IsSingleViewMode || this.IsSelected;
        }
        #endregion

        #region Constructor
        public VirtualFlipViewItem()
        {
            this.DefaultStyleKey = typeof(VirtualFlipViewItem);
            // Needed because both inputs default to false, which yields true, yet IsVisible's own
            // default is false and no change callback fires while the inputs keep their defaults.
            this.OnVisibleSourceChanged();
        }
        #endregion
    }
}
