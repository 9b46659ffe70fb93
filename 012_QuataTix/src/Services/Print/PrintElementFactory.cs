/*
 * Builds one print page as a Canvas the size of the paper, holding a single Image of the bitmap
 * fitted into the printable area. When layout adjustment is on and the printable area and the
 * bitmap lie in opposite orientations, the image is fitted against the area with width and height
 * swapped, turned 90 degrees about its centre and centred. In every other case it is fitted as is
 * and placed at the offset that Math2D.CreateUniformRect returns.
 */
namespace QuataTix.Services.Print
{
    using Windows.Foundation;
    using DravoNia.Foundation;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Media.Imaging;
    using Windows.Graphics.Printing;

    public static class PrintElementFactory
    {
        public static UIElement CreatePrintContent(PrintPageDescription desc, bool isContentLayoutAdjusting, BitmapImage bitmap)
        {
            var root = new Canvas()
            {
                Width = desc.PageSize.Width,
                Height = desc.PageSize.Height,
            };
            if (isContentLayoutAdjusting)
            {
                // 注釈部分が縦画面か横画面かを判定
                // 画面を縦か横に太らせたとき、画像ファイルの形状がそれに近い場合は、画像ファイルを90度回転して印刷用紙に合わせる。
                var judgeVertical = desc.ImageableRect.Width > desc.ImageableRect.Height && bitmap.PixelWidth < bitmap.PixelHeight;
                var judgeHorizontal = desc.ImageableRect.Width < desc.ImageableRect.Height && bitmap.PixelWidth > bitmap.PixelHeight;
                if (judgeVertical || judgeHorizontal)
                {
                    // 印刷用紙に注釈部分を収めたいので、画像ファイルは比が維持される形で最大化する。
                    // DrawingRectの高さを印刷用紙の幅にして、DrawingRectの横幅を印刷用紙の高さに合わせて最大化。
                    // ImageableRectに収まらないならDrawingRect内でImageableRectからはみ出せる部分は垂直成分だけ。
                    var drawingRect = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Height, desc.ImageableRect.Width);
                    var image = new Image()
                    {
                        Source = bitmap,
                        Width = drawingRect.Width,
                        Height = drawingRect.Height,
                        Stretch = Stretch.Uniform,
                        RenderTransform = new RotateTransform() { Angle = 90d },
                        RenderTransformOrigin = new Point(0.5, 0.5),
                    };

                    // Centring uses the unrotated box because the turn is about its centre; with a
                    // 700x500 area and a 500x600 drawingRect the margins are 100 and -50, and the
                    // turned 600x500 image then spans 50 to 650 across and 0 to 500 down inside
                    // the area.
                    var fromMarginX = desc.ImageableRect.Width * 0.5 - drawingRect.Width * 0.5;
                    var fromMarginY = desc.ImageableRect.Height * 0.5 - drawingRect.Height * 0.5;
                    Canvas.SetLeft(image, desc.ImageableRect.X + fromMarginX);
                    Canvas.SetTop(image, desc.ImageableRect.Y + fromMarginY);
                    root.Children.Add(image);
                    return root;
                }
            }
            {
                // 印刷用紙にそのまま収まるなら、印刷用紙に合わせて画像ファイルを最大化。
                // ImageableRectに収まらないならDrawingRect内でImageableRectからはみ出せる部分は水平成分だけ。
                var drawingRect = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Width, desc.ImageableRect.Height);
                var image = new Image()
                {
                    Source = bitmap,
                    Width = drawingRect.Width,
                    Height = drawingRect.Height,
                    Stretch = Stretch.Uniform,
                };
                // Here drawingRect's X and Y act as offsets inside the printable area, so the
                // area's own origin is added to reach page coordinates.
                Canvas.SetLeft(image, desc.ImageableRect.X + drawingRect.X);
                Canvas.SetTop(image, desc.ImageableRect.Y + drawingRect.Y);
                root.Children.Add(image);
                return root;
            }
        }
    }
}
