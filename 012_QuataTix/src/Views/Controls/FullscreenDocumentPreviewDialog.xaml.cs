/*
 * Code-behind for a full-screen document preview dialog that copies two bottom padding values into
 * named child elements, binds view-model state onto XAML resource objects, and turns the Left and
 * Right keys into previous and next page commands. Loaded sets up the bindings and subscribes to
 * the window's KeyDown, and Unloaded removes that subscription. The key handler looks up the view
 * model on every press and runs a chain of early returns before it executes a command.
 */
using System;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.ScreenSharing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Core;

namespace QuataTix.Views.Controls
{
    public sealed partial class FullscreenDocumentPreviewDialog
    {
        #region 描画の下に予約するスペース表示用の DependencyProperty BottomPadding

        /// <summary>
        /// Defaults to 0.0, and each change is copied into BottomPlaceResevePanel.SlideLength
        /// through the static callback below.
        /// </summary>
        public static readonly DependencyProperty BottomPaddingProperty
            = DependencyProperty.Register(
                "BottomPadding",
                typeof(double),
                typeof(FullscreenDocumentPreviewDialog),
                new PropertyMetadata(0.0, OnBottomPaddingPropertyChanged)
                );

        public double BottomPadding
        {
            get { return (double)GetValue(BottomPaddingProperty); }
            set { SetValue(BottomPaddingProperty, value); }
        }

        private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;

            var v1 = (double)e.NewValue;

            if (e.OldValue != null)
            {
                var v0 = (double)e.OldValue;
                // Differences below 1e-10 are ignored, so a change from 48.0 to 48.00000000001
                // leaves SlideLength untouched.
                if (Math.Abs(v1 - v0) < 0.0000000001) return;
            }

            (d as FullscreenDocumentPreviewDialog)?.OnBottomPaddingChanged();
        }

        /// <summary>
        /// Reads the current property value instead of e.NewValue.
        /// </summary>
        private void OnBottomPaddingChanged()
        {
            BottomPlaceResevePanel.SlideLength = this.BottomPadding;
        }

        #endregion

        #region プレイヤー表示中のみ有効が設定できる、描画の下に予約するスペース表示用の DependencyProperty BottomPaddingForPlayer

        /// <summary>
        /// Follows the same pattern as BottomPadding, but the value goes to
        /// BottomToolHeightMax.Value2.
        /// </summary>
        public static readonly DependencyProperty BottomPaddingForPlayerProperty
            = DependencyProperty.Register(
                "BottomPaddingForPlayer",
                typeof(double),
                typeof(FullscreenDocumentPreviewDialog),
                new PropertyMetadata(0.0, OnBottomPaddingForPlayerPropertyChanged)
                );

        public double BottomPaddingForPlayer
        {
            get { return (double)GetValue(BottomPaddingForPlayerProperty); }
            set { SetValue(BottomPaddingForPlayerProperty, value); }
        }

        private static void OnBottomPaddingForPlayerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;

            var v1 = (double)e.NewValue;

            if (e.OldValue != null)
            {
                var v0 = (double)e.OldValue;
                if (Math.Abs(v1 - v0) < 0.0000000001) return;
            }

            (d as FullscreenDocumentPreviewDialog)?.OnBottomPaddingForPlayerChanged();
        }

        private void OnBottomPaddingForPlayerChanged()
        {
            BottomToolHeightMax.Value2 = this.BottomPaddingForPlayer;
        }

        #endregion

        /// <summary>
        /// Stops a repeated Loaded event without an Unloaded in between from adding a second
        /// KeyDown handler, which would run the page command twice for one key press.
        /// </summary>
        private bool _isLoaded;

        private void FullscreenDocumentPreviewDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            // The pages read the pen settings (annotating) and the laser pointer switch through these resources, which the
            // DataContext does not reach. The arrow keys page only while the dialog is open and no command of it runs.
            Feed(DrawingSettingsProxy, DrawingSettingsProxy.DrawingSettingsProperty, "DataContext.DrawingSettings");
            Feed(IsTrajectoryPointerEnabled, BooleanProxy.ValueProperty, "DataContext.TrajectoryPointerSwitch.IsTrajectoryPointerEnabled");
            Feed(IsControlEnabled, BooleanAnd.Value1Property, "DataContext.IsEnabled");
            // IsProcessing passes through a BooleanInverter before it reaches Value2, and
            // CoreWindow_KeyDown reads IsControlEnabled.Result, which is built from these two
            // inputs.
            Feed(IsControlEnabled, BooleanAnd.Value2Property, "DataContext.ProcessState.IsProcessing", new BooleanInverter());

            // Listening on the CoreWindow means arrow keys arrive no matter which element has
            // focus.
            var coreWindow = Window.Current.CoreWindow;
            coreWindow.KeyDown += CoreWindow_KeyDown;
            this.Unloaded += FullscreenDocumentPreviewDialog_Unloaded;
        }

        private void FullscreenDocumentPreviewDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= FullscreenDocumentPreviewDialog_Unloaded;
            Window.Current.CoreWindow.KeyDown -= CoreWindow_KeyDown;
            // Clearing the flag lets the next Loaded rebind and subscribe again when the dialog is
            // shown again.
            _isLoaded = false;
        }

        /// <summary>
        /// The binding source is the dialog itself and the path starts at DataContext, so the
        /// target follows any replacement of the DataContext, and a null converter passes the raw
        /// value through.
        /// </summary>
        private void Feed(DependencyObject target, DependencyProperty property, string path, IValueConverter converter = null)
        {
            BindingOperations.SetBinding(target, property, new Binding { Source = this, Path = new PropertyPath(path), Converter = converter });
        }

        /// <summary>
        /// Null when no DataContext is set or it is another type, and both callers check for this.
        /// </summary>
        private IDocumentPreviewDialogViewModel ViewModel => this.DataContext as IDocumentPreviewDialogViewModel;

        private void DrawingSelectPenButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null && this.ViewModel.ShouldDrawPaletteShowing)
            {
                // The cast throws if this handler is wired to an element that is not a
                // FrameworkElement, and the flyout must be attached to the clicked element in
                // XAML.
                FlyoutBase.ShowAttachedFlyout((FrameworkElement)sender);
            }
        }

        private void CoreWindow_KeyDown(CoreWindow sender, KeyEventArgs e)
        {
            if (!this.IsControlEnabled.Result)
            {
                // 入力の抑制が働いていて数秒間コントロールがロックされているため、ここでは処理しない。
                return;
            }

            var vm = this.ViewModel;
            if (vm == null) return;

            var actualState = vm.ScreenSharingSyncState.ReceiverState;
            if (actualState.Behavior == ScreenReceiverBehavior.AsObserverInFullscreen
                || actualState.Behavior == ScreenReceiverBehavior.AsReceiverInComparison
                || actualState.Behavior == ScreenReceiverBehavior.AsReceiverInFullscreen)
            {
                // 観戦ブラウザ表示、比較プレビュー表示、全画面プレビューで参加で
                // キー操作による「前後のページへ」の操作を抑止する。
                return;
            }

            var webDlg = vm.WebCardBrowserDialogViewModel;
            if (webDlg.IsEnabled || vm.ExportProgressDialog != null)
            {
                // 別ダイアログが表示されているため、ここでは状態を更新しない。
                return;
            }

            // With no preview there is no page to move to, so the key is left unhandled.
            bool b = (vm.PreviewView != null);
            if (!b) return;

            if (e.VirtualKey == Windows.System.VirtualKey.Left)
            {
                var cmd = vm.MovePrevCommand;
                if (cmd != null && cmd.CanExecute(null))
                {
                    cmd.Execute(null);
                    // Handled is set only after a command runs, so other keys and arrows whose
                    // command is null or cannot execute reach later handlers.
                    e.Handled = true;
                }
            }
            else if (e.VirtualKey == Windows.System.VirtualKey.Right)
            {
                var cmd = vm.MoveNextCommand;
                if (cmd != null && cmd.CanExecute(null))
                {
                    cmd.Execute(null);
                    e.Handled = true;
                }
            }
        }
    }
}
