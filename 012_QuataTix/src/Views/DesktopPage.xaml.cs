/*
 * Code-behind for the desktop page. It does four jobs: gives the view model a delegate that
 * captures the page as an image, renders DesktopView into a BitmapImage scaled to a requested
 * size, sends dropped cards to the first send button or trash box whose on-screen bounds they
 * overlap, and sizes the submission message panel from the page and profile panel sizes.
 * OnNavigatedTo installs the capture delegate and OnNavigatedFrom removes it on new navigations.
 * Dragging sets TrashBox.IsDragOver and the drop handler always clears it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using DravoNia.Foundation;
using DravoNia.UI.Desktop;
using QuataTix.Views.Controls;
using Prism.Windows.Mvvm;
using QuataTix.ViewModels;
using QuataTix.ViewModels.Desktop;
using Windows.UI.Xaml.Controls.Primitives;

namespace QuataTix.Views
{
    public sealed partial class DesktopPage : SessionStateAwarePage
    {
        /// <summary>
        /// This is DataContext cast to IDesktopPageViewModel, so it is null for any other
        /// DataContext. The navigation handlers use it without a check, so the DataContext must be
        /// set before navigation.
        /// </summary>
        private IDesktopPageViewModel ViewModel
        {
            get { return this.DataContext as IDesktopPageViewModel; }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The delegate is cleared only when leaving by a New navigation. Back, Forward and
            // Refresh leave it assigned.
            if (e.NavigationMode == NavigationMode.New)
            {
                this.ViewModel.CaptureDesktopAsync = null;
            }
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The view model gets the capture delegate after the base navigation handling has run.
            this.ViewModel.CaptureDesktopAsync = CaptureDesktopAsync;
        }

        /// <summary>
        /// Renders DesktopView to a BMP-encoded BitmapImage no larger than renderSize. When
        /// rotatable is set, renderSize's orientation is first matched to the view's. The token is
        /// passed only to the pixel read and the encode, not to RenderAsync.
        /// </summary>
        private async Task<BitmapImage> CaptureDesktopAsync(Size renderSize, bool rotatable, CancellationToken cancellationToken)
        {
            var actualSize = new Size(this.DesktopView.ActualWidth, this.DesktopView.ActualHeight);
            var targetSize = renderSize;
            if (rotatable)
            {
                // Width and height are swapped only when the view and renderSize have opposite
                // orientations. For example, a 1200x800 view with a 600x900 renderSize gets a
                // 900x600 target. Square sizes never swap.
                if ((actualSize.Width > actualSize.Height && renderSize.Width < renderSize.Height)
                    || (actualSize.Width < actualSize.Height && renderSize.Width > renderSize.Height))
                {
                    targetSize = new Size(renderSize.Height, renderSize.Width);
                }
            }
            // When the view is smaller than the target in both dimensions, it keeps its own size
            // instead of being scaled up. For example, 400x300 against 900x600 stays 400x300.
            // Otherwise the size comes from Math2D.CreateUniformSize of the view size against the
            // target.
            var size = (actualSize.Width < targetSize.Width && actualSize.Height < targetSize.Height)
                ? actualSize
                : Math2D.CreateUniformSize(actualSize, targetSize);
            var pixelSize = Math2D.ToPixelSize(size);
            var renderTargetBitmap = new RenderTargetBitmap();
            // The pixel size is truncated to int here. Later steps read the bitmap's own
            // PixelWidth and PixelHeight rather than reusing the requested size.
            await renderTargetBitmap.RenderAsync(this.DesktopView, (int)pixelSize.Width, (int)pixelSize.Height);

            var pixelBuffer = await renderTargetBitmap.GetPixelsAsync().AsTask(cancellationToken);
            var pixels = pixelBuffer;
            // The pixels from GetPixelsAsync are BGRA8 with premultiplied alpha, and they are
            // tagged here with 96 DPI in both directions.
            var pixelData = new ImageData(Windows.Graphics.Imaging.BitmapPixelFormat.Bgra8
                , Windows.Graphics.Imaging.BitmapAlphaMode.Premultiplied
                , (uint)renderTargetBitmap.PixelWidth
                , (uint)renderTargetBitmap.PixelHeight
                , 96
                , 96
                , pixels);
            using (var accessStream = new InMemoryRandomAccessStream())
            {
                await ImageUtils.EncodeAsync(pixelData
                    , Windows.Graphics.Imaging.BitmapEncoder.BmpEncoderId
                    , accessStream
                    , cancellationToken);
                // The stream is flushed and rewound to position 0 so SetSourceAsync reads the
                // encoded BMP from its start rather than its end.
                await accessStream.FlushAsync();
                accessStream.Seek(0);

                // The image skips the image cache and decodes at the rendered bitmap's physical
                // pixel height.
                var bitmapImage = new BitmapImage
                {
                    CreateOptions = BitmapCreateOptions.IgnoreImageCache,
                    DecodePixelType = DecodePixelType.Physical,
                    DecodePixelHeight = renderTargetBitmap.PixelHeight
                };
                await bitmapImage.SetSourceAsync(accessStream);
                return bitmapImage;
            }
        }

        private void DesktopView_CardDragging(object sender, CardDraggingEventArgs e)
        {
            // While a card is dragged, the trash box is highlighted whenever the card's bounds
            // overlap it.
            this.TrashBox.IsDragOver = this.TestCardHit(this.TrashBox, e.Bounds);
        }

        private void TextCardTemplatesView_OnSelected(object sender, EventArgs e)
        {
            // A null check keeps the handler from failing when TextCardTemplateFlyout is not set.
            if (this.TextCardTemplateFlyout == null)
            {
                return;
            }
            this.TextCardTemplateFlyout.Hide();
        }

        /// <summary>
        /// Maps the element's own rectangle into root coordinates via TransformToVisual(null), then
        /// tests it for overlap with testBounds. testBounds must be in that same root space. A null
        /// or collapsed element never counts as a hit.
        /// </summary>
        private bool TestCardHit(FrameworkElement element, Rect testBounds)
        {
            if (element == null || element.Visibility == Visibility.Collapsed)
            {
                return false;
            }
            var transform = element.TransformToVisual(null);
            var bounds = transform.TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            // Rect.Intersect changes bounds in place and leaves it empty when the rectangles do
            // not overlap. Rectangles that only touch at an edge can still give a non-empty,
            // zero-area result.
            bounds.Intersect(testBounds);
            return !bounds.IsEmpty;
        }

        /// <summary>
        /// Targets are checked in a fixed order: material, students, teacher, teachers-submit,
        /// students-submit, share, then trash. The first hit target with AllowSending set runs its
        /// command and returns. A hit on a target that disallows sending only marks the drop as
        /// cancelled and moves on to the next target.
        /// </summary>
        private async Task DesktopView_OnCardDrop(object sender, CardDropEventArgs e)
        {
            try
            {
                // Set when any send button was hit. It makes a drop that no target handled end as
                // Cancelled rather than keep its incoming Result.
                var isCanceled = false;

                //資料ボタン
                if (this.TestCardHit(this.MaterialButton.HitTestElement, e.Bounds))
                {
                    isCanceled = true;
                    if (this.MaterialButton.AllowSending)
                    {
                        // The command receives the chained items and can veto the drop by setting
                        // IsCanceled on the args. That flag is read after the awaited command
                        // finishes.
                        var cardsUploadingArgs = new CardsUploadingArgs(e.ChainItems);
                        await this.ViewModel.UploadMaterialCommand.ExecuteAsync(cardsUploadingArgs);
                        if (cardsUploadingArgs.IsCanceled)
                        {
                            e.Result = CardDropHandleResult.Cancelled;
                        }
                        else
                        {
                            // EntranceSpot names the target that took the cards, and it is set
                            // only when the drop is not cancelled.
                            e.EntranceSpot = "Material";
                            e.Result = CardDropHandleResult.Handled;
                        }
                        return;
                    }
                }
                //生徒にですよボタン
                if (this.TestCardHit(this.StudentsButton.HitTestElement, e.Bounds))
                {
                    isCanceled = true;
                    if (this.StudentsButton.AllowSending)
                    {
                        var cardsUploadingArgs = new CardsUploadingArgs(e.ChainItems);
                        await this.ViewModel.DistributeCommand.ExecuteAsync(cardsUploadingArgs);
                        if (cardsUploadingArgs.IsCanceled)
                        {
                            e.Result = CardDropHandleResult.Cancelled;
                        }
                        else
                        {
                            e.EntranceSpot = "Students";
                            e.Result = CardDropHandleResult.Handled;
                        }
                        return;
                    }
                }
                //Teacherですよシートボタン
                if (this.TestCardHit(this.TeacherButton.HitTestElement, e.Bounds))
                {
                    isCanceled = true;
                    if (this.TeacherButton.AllowSending)
                    {
                        // Result is set to Handled before the command runs, then overwritten by
                        // the outcome. SubmitCommand runs through the synchronous Execute, so
                        // IsCanceled is read as soon as Execute returns.
                        e.Result = CardDropHandleResult.Handled;
                        if (this.TeacherButton.AllowSending)
                        {
                            var cardsUploadingArgs = new CardsUploadingArgs(e.ChainItems);
                            this.ViewModel.SubmitCommand.Execute(cardsUploadingArgs);
                            if (cardsUploadingArgs.IsCanceled)
                            {
                                e.Result = CardDropHandleResult.Cancelled;
                            }
                            else
                            {
                                e.EntranceSpot = "Teacher";
                                e.Result = CardDropHandleResult.Handled;
                            }
                        }
                        return;
                    }
                }
                //提出ボタン
                if (this.TestCardHit(this.TeachersSubmitButton.HitTestElement, e.Bounds))
                {
                    isCanceled = true;
                    if (this.TeachersSubmitButton.AllowSending)
                    {
                        var cardsUploadingArgs = new CardsUploadingArgs(e.ChainItems);
                        // Both submission buttons run ShowSelectSubmissionDialogCommand. The two
                        // branches differ only in the EntranceSpot they report.
                        await this.ViewModel.ShowSelectSubmissionDialogCommand.ExecuteAsync(cardsUploadingArgs);
                        if (cardsUploadingArgs.IsCanceled)
                        {
                            e.Result = CardDropHandleResult.Cancelled;
                        }
                        else
                        {
                            e.EntranceSpot = "TeachersSubmit";
                            e.Result = CardDropHandleResult.Handled;
                        }
                        return;
                    }
                }
                //追加提出ボタン
                if (this.TestCardHit(this.StudentsSubmitButton.HitTestElement, e.Bounds))
                {
                    isCanceled = true;
                    if (this.StudentsSubmitButton.AllowSending)
                    {
                        var cardsUploadingArgs = new CardsUploadingArgs(e.ChainItems);
                        await this.ViewModel.ShowSelectSubmissionDialogCommand.ExecuteAsync(cardsUploadingArgs);
                        if (cardsUploadingArgs.IsCanceled)
                        {
                            e.Result = CardDropHandleResult.Cancelled;
                        }
                        else
                        {
                            e.EntranceSpot = "StudentsSubmit";
                            e.Result = CardDropHandleResult.Handled;
                        }
                        return;
                    }
                }
                //共有ボタン
                if (this.TestCardHit(this.ShareButton.HitTestElement, e.Bounds))
                {
                    isCanceled = true;
                    if (this.ShareButton.AllowSending)
                    {
                        var cardsUploadingArgs = new CardsUploadingArgs(e.ChainItems);
                        await this.ViewModel.ShareCommand.ExecuteAsync(cardsUploadingArgs);
                        if (cardsUploadingArgs.IsCanceled)
                        {
                            e.Result = CardDropHandleResult.Cancelled;
                        }
                        else
                        {
                            e.EntranceSpot = "Share";
                            e.Result = CardDropHandleResult.Handled;
                        }
                        return;
                    }
                }
                //ゴミ箱
                if (this.TestCardHit(this.TrashBox, e.Bounds))
                {
                    // The trash box has no AllowSending gate. It passes DraggingItems rather than
                    // ChainItems, and a confirmed removal reports Removed instead of Handled.
                    var removeCardArgs = new RemoveCardArgs(e.DraggingItems);
                    await this.ViewModel.RemoveCommand.ExecuteAsync(removeCardArgs);
                    if (removeCardArgs.IsCanceled)
                    {
                        e.Result = CardDropHandleResult.Cancelled;
                    }
                    else
                    {
                        e.Result = CardDropHandleResult.Removed;
                    }
                    return;
                }
                // This is reached only when no target handled the drop. If nothing was hit at all,
                // e.Result keeps whatever value it arrived with.
                if (isCanceled)
                {
                    e.Result = CardDropHandleResult.Cancelled;
                }
            }
            finally
            {
                // Runs on every exit path, including early returns and exceptions, so the trash
                // highlight set during dragging never stays on.
                this.TrashBox.IsDragOver = false;
            }
        }

        private void ShowAppBarButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The DummyAppBar is opened and closed only through these two button handlers.
            this.DummyAppBar.IsOpen = true;
        }

        private void HideAppBarButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DummyAppBar.IsOpen = false;
        }

        private void DesktopPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both the page and the profile panel resizing trigger a layout recalculation, since
            // the margins depend on both sizes.
            this.UpdateSubmissionMessageLayout();
        }

        private void UserProfile_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateSubmissionMessageLayout();
        }

        /// <summary>
        /// Falls back to the default margins when Math2D.IsNaNOrInfinityOrZero flags the page width
        /// or the profile panel's width or height. If the profile panel is wider than a third of
        /// the page, the message panel moves below it with 100 side margins. Otherwise the panel is
        /// inset by the profile width on both sides.
        /// </summary>
        private void UpdateSubmissionMessageLayout()
        {
            var actualWidth = this.ActualWidth;
            if (Math2D.IsNaNOrInfinityOrZero(actualWidth))
            {
                this.SetDefaultSubmissionMessageLayout();
                return;
            }
            var userProfileWidth = this.UserProfilePanel.ActualWidth;
            if (Math2D.IsNaNOrInfinityOrZero(userProfileWidth))
            {
                this.SetDefaultSubmissionMessageLayout();
                return;
            }
            var userProfileHeight = this.UserProfilePanel.ActualHeight;
            if (Math2D.IsNaNOrInfinityOrZero(userProfileHeight))
            {
                this.SetDefaultSubmissionMessageLayout();
                return;
            }
            // For example, a 1200-wide page with a 500-wide, 80-high profile panel gives 400 < 500
            // and a margin of (100, 80, 100, 0). A 300-wide panel gives (300, 30, 300, 0).
            if (actualWidth / 3 < userProfileWidth)
            {
                this.SubmissionMessagePanel.Margin = new Thickness(100, userProfileHeight, 100, 0);
                return;
            }
            this.SubmissionMessagePanel.Margin = new Thickness(userProfileWidth, 30, userProfileWidth, 0);
        }

        private void SetDefaultSubmissionMessageLayout()
        {
            // These default margins match the narrow-profile case's top offset of 30, with fixed
            // 100 side insets.
            this.SubmissionMessagePanel.Margin = new Thickness(100, 30, 100, 0);
        }
    }
}
