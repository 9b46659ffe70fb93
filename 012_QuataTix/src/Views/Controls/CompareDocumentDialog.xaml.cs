using System;
using System.CodeDom.Compiler;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Interop;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using DravoNia.Foundation;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
namespace QuataTix.Views.Controls
{
    public sealed class CompareDocumentDialog : UserControl, IComponentConnector
{
/// <summary>
        /// BottomPadding 依存関係プロパティの識別子を表します。
        /// </summary>
        public static readonly DependencyProperty BottomPaddingProperty =
            DependencyProperty.Register(
            nameof(BottomPadding),
            typeof(double),
            typeof(CompareDocumentDialog),
            new PropertyMetadata(default(double), OnBottomPaddingPropertyChanged));

        /// <summary>
        /// プロパティの値が変更された場合に、この依存関係プロパティを持つすべての System.Windows.DependencyObject に対して呼び出されます。
        /// </summary>
        /// <param name="d">
        /// プロパティが変更された System.Windows.DependencyObject。
        /// </param>
        /// <param name="e">
        /// プロパティの変更日による、発生イベントの説明
        /// </param>
        private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;
            var newValue = (double)e.NewValue;
            if (e.OldValue != null)
            {
                var oldValue = (double)e.OldValue;
                if (Math.Abs(newValue - oldValue) < 1e-10) return;
            }
            (d as CompareDocumentDialog)?.OnBottomPaddingChanged();
        }

        private void OnBottomPaddingChanged()
        {
            this.BottomPaddingProxy.Value = this.BottomPadding;
        }
        /// <summary>
        /// BottomPaddingForPlayer 依存関係プロパティの識別子を表します。
        /// </summary>
        public static readonly DependencyProperty BottomPaddingForPlayerProperty =
            DependencyProperty.Register(
            nameof(BottomPaddingForPlayer),
            typeof(double),
            typeof(CompareDocumentDialog),
            new PropertyMetadata(default(double), OnBottomPaddingForPlayerPropertyChanged));
        /// <summary>
        /// プロパティの値が変更された場合に、この依存関係プロパティを持つすべての System.Windows.DependencyObject に対して呼び出されます。
        /// </summary>
        /// <param name="d">
        /// プロパティが変更された System.Windows.DependencyObject。
        /// </param>
        /// <param name="e">
        /// プロパティの変更日による、発生イベントの説明
        /// </param>
        // ReSharper disable once InconsistentNaming
        private static void OnBottomPaddingForPlayerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;
            var newValue = (double)e.NewValue;
            if (e.OldValue != null)
            {
                var oldValue = (double)e.OldValue;
                if (Math.Abs(newValue - oldValue) < 1e-10) return;
            }
            (d as CompareDocumentDialog)?.OnBottomPaddingForPlayerChanged();
        }
        private void OnBottomPaddingForPlayerChanged()
        {
            this.BottomPaddingForPlayerProxy.Value = this.BottomPaddingForPlayer;
        }

        public double BottomPadding
        {
            get { return (double)GetValue(BottomPaddingProperty); }
            set { SetValue(BottomPaddingProperty, value); }
        }
        public double BottomPaddingForPlayer
        {
            get { return (double)GetValue(BottomPaddingForPlayerProperty); }
            set { SetValue(BottomPaddingForPlayerProperty, value); }
        }

        private ICompareDocumentDialogViewModel _viewModel;

        public CompareDocumentDialog()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.CompareDocumentDialog_DataContextChanged;
        }
        private void CompareDocumentDialog_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (this._viewModel != null)
            {
                this._viewModel.CaptureViewAsync = null;
                this._viewModel = null;
            }
            this._viewModel = args.NewValue as ICompareDocumentDialogViewModel;
            if (this._viewModel != null)
            {
                this._viewModel.CaptureViewAsync = this.CaptureViewAsync;
            }
        }

        private async Task<BitmapImage> CaptureViewAsync(Size renderSize, bool rotatable, CancellationToken cancellationToken)
        {
            var original = new RenderTargetBitmap();
            await original.RenderAsync(this.PrintTarget);
            this.DummyImage.Source = original;
            this.DummyImageContainer.Visibility = Visibility.Visible;
            try
            {
                this.PrintTarget.Background = new SolidColorBrush(Colors.White);
                try
                {
                    var viewSize = new Size(this.PrintTarget.ActualWidth, this.PrintTarget.ActualHeight);
                    var imageSize = renderSize;
                    if (rotatable)
                    {
                        if (((viewSize.Width > viewSize.Height) && (renderSize.Width < renderSize.Height)) ||
                            ((viewSize.Width < viewSize.Height) && (renderSize.Width > renderSize.Height)))
                        {
                            imageSize = new Size(renderSize.Height, renderSize.Width);
                        }
                    }
                    Size dstSize;
                    if ((viewSize.Width < imageSize.Width) && (viewSize.Height < imageSize.Height))
                    {
                        dstSize = viewSize;
                    }
                    else
                    {
                        dstSize = Math2D.CreateUniformSize(viewSize, imageSize);
                    }

                    var renderPixelSize = dstSize.ToPixelSize();
                    var target = new RenderTargetBitmap();
                    await target.RenderAsync(this.PrintTarget, (int)renderPixelSize.Width, (int)renderPixelSize.Height);

                    var targetPixels = await target.GetPixelsAsync().AsTask(cancellationToken);
                    var targetImage = new ImageData(
                        BitmapPixelFormat.Bgra8,
                        BitmapAlphaMode.Premultiplied,
                        (uint)target.PixelWidth,
                        (uint)target.PixelHeight,
                        96d,
                        96d,
                        targetPixels);

                    using (var ras = new InMemoryRandomAccessStream())
                    {
                        await ImageUtils.EncodeAsync(targetImage, BitmapEncoder.BmpEncoderId, ras, cancellationToken);
                        await ras.FlushAsync();

                        ras.Seek(0);
                        var result = new BitmapImage();
                        result.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        result.DecodePixelType = DecodePixelType.Physical;
                        result.DecodePixelHeight = target.PixelHeight;
                        await result.SetSourceAsync(ras);
                        return result;
                    }
                }
                finally
                {
                    this.PrintTarget.Background = null;
                }
            }
            finally
            {
                this.DummyImageContainer.Visibility = Visibility.Collapsed;
                this.DummyImage.Source = null;
            }
        }

        #region InitializeComponent

        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.DoubleProxy BottomPaddingProxy;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.DoubleProxy BottomPaddingForPlayerProxy;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.BooleanAnd CanScreenSharing;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.BooleanAnd IsNotLayoutModeAndInNotTrajectoryPointerEnabled;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.BooleanProxy IsTrajectoryPointerEnabled;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.BooleanAnd IsVisibleScreenSharingStatus;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.RealTimeLayoutView PrintTarget;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::Windows.UI.Xaml.Controls.Border DummyImageContainer;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::DravoNia.UI.Lite.LiteFlyout MoreFlyout;
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private global::Windows.UI.Xaml.Controls.Image DummyImage;

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent()
        /// </summary>
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/CompareDocumentDialog.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
 
            BottomPaddingProxy = (global::DravoNia.UI.Lite.DoubleProxy)this.FindName("BottomPaddingProxy");
            BottomPaddingForPlayerProxy = (global::DravoNia.UI.Lite.DoubleProxy)this.FindName("BottomPaddingForPlayerProxy");
            CanScreenSharing = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("CanScreenSharing");
            IsNotLayoutModeAndInNotTrajectoryPointerEnabled = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsNotLayoutModeAndInNotTrajectoryPointerEnabled");
            IsTrajectoryPointerEnabled = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsTrajectoryPointerEnabled");
            IsVisibleScreenSharingStatus = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsVisibleScreenSharingStatus");
            PrintTarget = (global::DravoNia.UI.Lite.RealTimeLayoutView)this.FindName("PrintTarget");
            DummyImageContainer = (global::Windows.UI.Xaml.Controls.Border)this.FindName("DummyImageContainer");
            MoreFlyout = (global::DravoNia.UI.Lite.LiteFlyout)this.FindName("MoreFlyout");
            DummyImage = (global::Windows.UI.Xaml.Controls.Image)this.FindName("DummyImage");
        }

        /// <summary>
        /// Connect()
        /// </summary>
        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }

        #endregion
    }
}
