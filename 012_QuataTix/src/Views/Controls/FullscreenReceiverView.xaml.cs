/*
 * Hosts the fullscreen receiver screen. Two padding properties push their values into named
 * elements of the markup. The constructor feeds drawing settings and the trajectory-pointer flag
 * from the DataContext into proxy resources. While loaded, the control listens to the window's
 * KeyDown so the Left and Right arrows page through the view model's document view, but only when
 * the receiver is presenting in fullscreen. Loaded subscribes to KeyDown, Unloaded unsubscribes,
 * and a flag keeps the subscription single.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.WindowsRuntime;
using QuataTix.ViewModels.ScreenSharing;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;
using DravoNia.UI.Lite;

namespace QuataTix.Views.Controls
{
    [SuppressMessage("ReSharper", "ArrangeThisQualifier")]
    public sealed partial class FullscreenReceiverView : UserControl
    {
        /// <summary>
        /// Height passed on to the bottom reserve panel's SlideLength; the default is 0.
        /// </summary>
        public static readonly DependencyProperty BottomPaddingProperty =
            DependencyProperty.Register(nameof(BottomPadding), typeof (double),
                typeof (FullscreenReceiverView), new PropertyMetadata((double) 0, OnBottomPaddingPropertyChanged));
        /// <summary>
        /// A change smaller than 1e-10, such as 48.0 to 48.0, returns early, so SlideLength is
        /// written only on a real change; a null new value also returns without action.
        /// </summary>
        private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            var bottomPadding = (double) e.NewValue;
            if (e.OldValue != null)
            {
                var previousBottomPadding = (double) e.OldValue;
                if (Math.Abs(bottomPadding - previousBottomPadding) < 1e-10)
                {
                    return;
                }
            }

            (d as FullscreenReceiverView)?.OnBottomPaddingChanged();
        }

        private void OnBottomPaddingChanged()
        {
            this.BottomPlaceResevePanel.SlideLength = this.BottomPadding;
        } 

        public double BottomPadding
        {
            get { return (double) this.GetValue(BottomPaddingProperty); }
            set { this.SetValue(BottomPaddingProperty, value); }
        }


        /// <summary>
        /// Passed on to BottomToolHeightMax.Value2, with the same change filter as BottomPadding.
        /// </summary>
        public static readonly DependencyProperty BottomPaddingForPlayerProperty =
            DependencyProperty.Register(nameof(BottomPaddingForPlayer), typeof (double),
                typeof (FullscreenReceiverView), new PropertyMetadata((double) 0, OnBottomPaddingForPlayerPropertyChanged));
        private static void OnBottomPaddingForPlayerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            var bottomPadding = (double) e.NewValue;
            if (e.OldValue != null)
            {
                var previousBottomPadding = (double) e.OldValue;
                if (Math.Abs(bottomPadding - previousBottomPadding) < 1e-10)
                {
                    return;
                }
            }

            (d as FullscreenReceiverView)?.OnBottomPaddingForPlayerChanged();
        }

        private void OnBottomPaddingForPlayerChanged()
        {
            this.BottomToolHeightMax.Value2 = this.BottomPaddingForPlayer;
        }

        public double BottomPaddingForPlayer
        {
            get { return (double) this.GetValue(BottomPaddingForPlayerProperty); }
            set { this.SetValue(BottomPaddingForPlayerProperty, value); }
        }


        public FullscreenReceiverView()
        {
            this.InitializeComponent();
            // The pages' template reads the presenter's pen settings and laser pointer through these resources,
            // which the DataContext does not reach.
            this.DataContextChanged += (sender, args) => this.DrawingSettingsProxy.DrawingSettings = this.ViewModel?.DrawingSettings;
            // The binding's source is the control itself and its path starts at DataContext, so
            // the proxy follows a new DataContext without being bound again.
            BindingOperations.SetBinding(this.IsTrajectoryPointerEnabled, BooleanProxy.ValueProperty,
                new Binding { Source = this, Path = new PropertyPath("DataContext.TrajectoryPointerSwitch.IsTrajectoryPointerEnabled") });
            // Only Unloaded is hooked here; the window KeyDown subscription is made in the Loaded
            // handler.
            this.Unloaded += this.FullscreenReceiverView_Unloaded;
        }

        /// <summary>
        /// Set on the first Loaded and cleared on Unloaded, so a repeated Loaded with no Unloaded
        /// in between does not add a second KeyDown handler.
        /// </summary>
        private bool _isLoaded;

        private void FullscreenReceiverView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._isLoaded)
            {
                return;
            }
            this._isLoaded = true;

            // Listens on the window rather than on this control, so the arrows reach this handler
            // without the control having focus.
            var window = Window.Current.CoreWindow;
            window.KeyDown += this.CoreWindow_KeyDown;
        }

        /// <summary>
        /// A view removed from the tree lets go of the window's KeyDown, so it no longer moves
        /// pages; a later Loaded subscribes again.
        /// </summary>
        private void FullscreenReceiverView_Unloaded(object sender, RoutedEventArgs e)
        {
            this._isLoaded = false;
            Window.Current.CoreWindow.KeyDown -= this.CoreWindow_KeyDown;
        }

        /// <summary>
        /// Null when there is no DataContext or it is of another type; every caller checks for
        /// that.
        /// </summary>
        private IFullscreenReceiverViewViewModel ViewModel
        {
            get { return this.DataContext as IFullscreenReceiverViewViewModel; }
        }

        private void DrawingSelectPenButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The attached flyout opens only while the view model allows the palette; otherwise
            // the click does nothing.
            if (this.ViewModel != null && this.ViewModel.ShouldDrawPaletteShowing)
            {
                FlyoutBase.ShowAttachedFlyout((FrameworkElement) sender);
            }
        }

        private void CoreWindow_KeyDown(CoreWindow sender, KeyEventArgs e)
        {
            // Only a receiver acting as presenter in fullscreen turns pages; a null view model or
            // state also leaves the key alone.
            var receiverState = this.ViewModel?.SyncState.ReceiverState;
            if (receiverState?.Behavior != ScreenReceiverBehavior.AsPresenterInFullscreen)
            {
                return;
            }

            var documentView = this.ViewModel?.DocumentView;
            if (documentView == null)
            {
                return;
            }

            if (e.VirtualKey == VirtualKey.Left)
            {
                // On the first page the key is ignored and left unhandled.
                if (documentView.CurrentPosition <= 0)
                {
                    return;
                }
                documentView.MoveCurrentToPrevious();
                e.Handled = true;
            }
            else if (e.VirtualKey == VirtualKey.Right)
            {
                // With 5 pages, position 4 is the last (Count - 1), so pressing Right there does
                // nothing and leaves the key unhandled.
                if (documentView.CurrentPosition >= documentView.Count - 1)
                {
                    return;
                }
                documentView.MoveCurrentToNext();
                e.Handled = true;
            }
        }
    }
}
