/*
 * Code-behind for a dialog that previews a document. It copies a BottomPadding dependency property
 * onto BottomPlaceResevePanel's SlideLength, binds resource proxies to the view model when loaded,
 * and turns Left and Right key presses on the window into moves through the view model's
 * PreviewView. Loaded binds the proxies and subscribes to CoreWindow.KeyDown, and Unloaded removes
 * that subscription, so keys are acted on only while the dialog is in the tree. Taps, the pen
 * palette button and zoom visibility changes are passed to the DataContext, which is read as
 * IDocumentPreviewDialogViewModel or IZoomInOutDialogSource.
 */
using System;
using System.CodeDom.Compiler;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.DataExchange;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Views.Controls
{
    public sealed partial class DocumentPreviewDialog : UserControl
    {
        /// <summary>
        /// Defaults to 0.0, and every change goes through OnBottomPaddingPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty BottomPaddingProperty =
            DependencyProperty.Register("BottomPadding", typeof(double), typeof(DocumentPreviewDialog),
                                        new PropertyMetadata(0.0, OnBottomPaddingPropertyChanged));

        /// <summary>
        /// Guards Loaded so the bindings and the key subscription are made once per load; Unloaded
        /// clears it.
        /// </summary>
        private bool _isLoaded;

        public double BottomPadding
        {
            get { return (double)GetValue(BottomPaddingProperty); }
            set { SetValue(BottomPaddingProperty, value); }
        }

        /// <summary>
        /// Forwards a change to the instance only when the value really moved: 0.0 to 48.0 passes,
        /// while 48.0 to 48.0 (a difference under 1e-10) returns early. A null new value or a
        /// sender of another type is ignored.
        /// </summary>
        private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            var newValue = (double)e.NewValue;

            if (e.OldValue != null)
            {
                var oldValue = (double)e.OldValue;

                if (Math.Abs(newValue - oldValue) < 1e-10)
                {
                    return;
                }
            }

            var control = d as DocumentPreviewDialog;

            if (control == null)
            {
                return;
            }

            control.OnBottomPaddingChanged();
        }

        private void OnBottomPaddingChanged()
        {
            // Copies the padding straight across, so SlideLength follows BottomPadding one to one.
            BottomPlaceResevePanel.SlideLength = BottomPadding;
        }

        private void DocumentPreviewDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // If Loaded fires again before Unloaded, returning here keeps a second KeyDown handler
            // and duplicate bindings from being added.
            if (_isLoaded)
            {
                return;
            }

            _isLoaded = true;

            // The pages' pinch-out reads the dialog's command through this resource, which the DataContext does not reach,
            // and so their pen settings (annotating) and the laser pointer switch.
            BindingOperations.SetBinding(HideForPinchOutCommandProxy, CommandProxy.CommandProperty,
                new Binding { Source = this, Path = new PropertyPath("DataContext.HideForPinchOutCommand") });
            BindingOperations.SetBinding(DrawingSettingsProxy, DrawingSettingsProxy.DrawingSettingsProperty,
                new Binding { Source = this, Path = new PropertyPath("DataContext.DrawingSettings") });
            BindingOperations.SetBinding(IsTrajectoryPointerEnabled, BooleanProxy.ValueProperty,
                new Binding { Source = this, Path = new PropertyPath("DataContext.TrajectoryPointerSwitch.IsTrajectoryPointerEnabled") });

            // Keys are taken at window level, so the arrows work without the dialog holding focus.
            // The handler must be removed in Unloaded, or the window would keep calling it after
            // the dialog leaves the tree.
            var activeWindow = Window.Current.CoreWindow;

            activeWindow.KeyDown += CoreWindow_KeyDown;
            this.Unloaded += DocumentPreviewDialog_Unloaded;
        }

        private void DocumentPreviewDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching both handlers and clearing _isLoaded lets the next Loaded attach them
            // afresh, once.
            this.Unloaded -= DocumentPreviewDialog_Unloaded;
            Window.Current.CoreWindow.KeyDown -= CoreWindow_KeyDown;
            _isLoaded = false;
        }

        private IDocumentPreviewDialogViewModel ViewModel
        {
            // Null whenever DataContext is not an IDocumentPreviewDialogViewModel.
            get { return DataContext as IDocumentPreviewDialogViewModel; }
        }

        private void DrawingSelectPenButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The palette opens only when the view model allows it (the pen is the tool).
            if (ViewModel?.ShouldDrawPaletteShowing == true)
            {
                // Opens the flyout attached to the pressed button itself.
                FlyoutBase.ShowAttachedFlyout((FrameworkElement)sender);
            }
        }

        private void ContentRoot_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Marks the tap handled so it stops routing up to Tapped handlers above it, such as
            // the one that hides the preview.
            e.Handled = true;
        }

        private void PreviewRoot_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            e.Handled = true;
            // A tap that reaches this element closes the preview through the view model's command.
            ViewModel.HidePreviewCommand.Execute(null);
        }

        private void ZoomInOutContent_OnVisibleStateChanged(object sender, VisibleStateChangedEventArgs e)
        {
            // Only a DataContext implementing IZoomInOutDialogSource is told, and with any other
            // context the change is dropped.
            var dialogSource = DataContext as IZoomInOutDialogSource;

            if (dialogSource != null)
            {
                var state = ZoomInOutContent.VisibleState;
                dialogSource.NotifyVisibleState(state, e.IsClipped);
            }
        }

        private void CoreWindow_KeyDown(CoreWindow sender, KeyEventArgs e)
        {
            var viewModel = ViewModel;

            if (viewModel == null)
            {
                return;
            }

            // While the screen is being received in any of the three listed behaviours, the arrow
            // keys do not change pages.
            var receiverState = viewModel.ScreenSharingSyncState.ReceiverState;

            switch (receiverState.Behavior)
            {
                case QuataTix.ViewModels.ScreenSharing.ScreenReceiverBehavior.AsObserverInFullscreen:
                case QuataTix.ViewModels.ScreenSharing.ScreenReceiverBehavior.AsReceiverInComparison:
                case QuataTix.ViewModels.ScreenSharing.ScreenReceiverBehavior.AsReceiverInFullscreen:
                    return;
            }

            // Keys are also ignored while the web card browser is enabled or an export progress
            // dialog exists.
            if (viewModel.WebCardBrowserDialogViewModel.IsEnabled || viewModel.ExportProgressDialog != null)
            {
                return;
            }

            var cv = viewModel.PreviewView;

            if (cv == null)
                return;

            if (e.VirtualKey == Windows.System.VirtualKey.Left)
            {
                // Navigation stops at the ends instead of wrapping. With Count 5, Left at position
                // 0 and Right at position 4 do nothing and leave the key unhandled.
                if (cv.CurrentPosition <= 0)
                {
                    return;
                }

                cv.MoveCurrentToPrevious();
                e.Handled = true;
                return;
            }

            if (e.VirtualKey == Windows.System.VirtualKey.Right)
            {
                if (cv.CurrentPosition >= cv.Count - 1)
                {
                    return;
                }

                cv.MoveCurrentToNext();
                e.Handled = true;
                return;
            }
        }
    }
}
