/*
 * Builds the XAML element that is printed or previewed for one page showing a single bitmap. A
 * Canvas the size of the whole page holds one Image, placed inside the imageable area in page
 * coordinates. With layout adjustment on, if the page and bitmap orientations disagree, the image
 * is sized against the swapped imageable bounds and turned a quarter turn about its centre. In
 * every other case it is placed unrotated, using the offsets of the rect that
 * Math2D.CreateUniformRect returns.
 */
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;


namespace QuataTix.Logic.Services.Print
{
    public static class PrintElementFactory
    {
        public static UIElement CreatePrintContent(PrintPageDescription desc, bool isContentLayoutAdjusting, BitmapImage bitmap)
        {
            var workspace = new Canvas
            {
                Width = desc.PageSize.Width,
                Height = desc.PageSize.Height
            };
            // Without layout adjustment the orientation check is skipped, so the unrotated path
            // below is always used.
            if (isContentLayoutAdjusting)
            {
                // True only for a landscape area with a portrait bitmap, or the reverse. A square
                // area or a square bitmap never rotates.
                var isRotationNeeded = (desc.ImageableRect.Width > desc.ImageableRect.Height && bitmap.PixelWidth < bitmap.PixelHeight)
                    || (desc.ImageableRect.Width < desc.ImageableRect.Height && bitmap.PixelWidth > bitmap.PixelHeight);
                if (isRotationNeeded)
                {
                    // Height and width are passed swapped because the image is laid out upright
                    // and then turned 90 degrees, so its laid-out height becomes its printed
                    // width.
                    var rotatedDrawableRect = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Height, desc.ImageableRect.Width);
                    var rotatedImage = new Image
                    {
                        Source = bitmap,
                        Width = rotatedDrawableRect.Width,
                        Height = rotatedDrawableRect.Height,
                        Stretch = Stretch.Uniform,
                        RenderTransform = new RotateTransform { Angle = 90 },
                        RenderTransformOrigin = new Point(0.5, 0.5)
                    };

                    // Centres the unrotated layout box in the imageable area, and rotating about
                    // the box centre keeps that centre in place. For an 800 by 600 area and a 450
                    // by 600 rect, dx is 400 - 225 = 175 and dy is 0. After the turn the image
                    // spans 100 to 700 across and 75 to 525 down.
                    var rotatedDrawableDX = desc.ImageableRect.Width * 0.5 - rotatedDrawableRect.Width * 0.5;
                    var rotatedDrawableDY = desc.ImageableRect.Height * 0.5 - rotatedDrawableRect.Height * 0.5;
                    Canvas.SetLeft(rotatedImage, desc.ImageableRect.X + rotatedDrawableDX);
                    Canvas.SetTop(rotatedImage, desc.ImageableRect.Y + rotatedDrawableDY);

                    workspace.Children.Add(rotatedImage);
                    return workspace;
                }
            }

            var drawableRect = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Width,
                desc.ImageableRect.Height);
            var image = new Image
            {
                Source = bitmap,
                Width = drawableRect.Width,
                Height = drawableRect.Height,
                Stretch = Stretch.Uniform
            };
            // Here the rect's own X and Y serve as offsets inside the imageable area. Adding the
            // area's origin converts them to page coordinates.
            Canvas.SetLeft(image, desc.ImageableRect.X + drawableRect.X);
            Canvas.SetTop(image, desc.ImageableRect.Y + drawableRect.Y);
            workspace.Children.Add(image);
            return workspace;
        }
    }
}
