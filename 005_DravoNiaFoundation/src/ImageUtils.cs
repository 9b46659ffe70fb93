/*
 * Re-encodes images from a WinRT stream or from an in-memory ImageData into the format chosen by a
 * BitmapEncoder id, either unchanged or scaled. Every operation runs the same pipeline. A
 * BitmapDecoder (or the ImageData) supplies a pixel buffer, and a BitmapEncoder is created on the
 * destination stream, with the property set when one is given. SetPixelData then hands over the
 * pixels and FlushAsync writes them. Each public operation has an overload without a property set
 * that calls CreateDefaultPropertySet, so JPEG output gets quality 0.9 and other formats get the
 * encoder's own defaults. Target sizes for the aspect-preserving variants come from Math2D.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;

namespace DravoNia.Foundation
{
    public static class ImageUtils
    {
        /// <summary>
        /// Quality used for JPEG output whenever a caller does not pass its own property set; the
        /// JPEG encoder reads ImageQuality on a 0.0 to 1.0 scale.
        /// </summary>
        const float PreferredJpegQuality = 0.9f;

        public static BitmapPropertySet CreateJpegQualityPropertySet(float quality)
        {
            var propSet = new BitmapPropertySet();
            // The value must be typed as Single; the encoder option is a float, so the typed value
            // makes the type explicit rather than leaving it to boxing of the argument.
            propSet.Add("ImageQuality", new BitmapTypedValue(quality, Windows.Foundation.PropertyType.Single));

            return propSet;
        }

        /// <summary>
        /// 好ましいビットマップエンコーダーのプロパティセットを作る
        /// </summary>
        /// <param name="bitmapEncoderId"></param>
        /// <returns></returns>
        public static BitmapPropertySet CreateDefaultPropertySet(Guid bitmapEncoderId)
        {
            // Only the JPEG encoder gets options here. Every other encoder id yields null, which
            // each caller turns into the BitmapEncoder.CreateAsync overload that takes no property
            // set.
            if (bitmapEncoderId == BitmapEncoder.JpegEncoderId)
            {
                return CreateJpegQualityPropertySet(PreferredJpegQuality);
            }

            return null;
        }
        /// <summary>
        /// ビットマップをデコードして、ピクセルにアクセスしてそのままエンコード
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static async Task<Size> EncodeAsync(IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, BitmapPropertySet propSet, CancellationToken cancellationToken)
        {
            var decoder = await BitmapDecoder.CreateAsync(source).AsTask(cancellationToken);
            {
                // An empty transform means no scaling, cropping or rotation beyond what the
                // orientation mode adds.
                var t = new BitmapTransform();

                // The pixels keep the source's own pixel format and alpha mode. Because EXIF
                // orientation is respected, the buffer arrives already rotated, so its layout is
                // OrientedPixelWidth by OrientedPixelHeight rather than the stored PixelWidth by
                // PixelHeight.
                var provider = await decoder.GetPixelDataAsync(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, t, ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage).AsTask(cancellationToken);

                // A null propSet selects the two-argument CreateAsync, so the encoder runs with
                // its defaults instead of receiving a null option set.
                var encoder = propSet == null ? (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination).AsTask(cancellationToken)) : (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination, propSet).AsTask(cancellationToken));
                // The dimensions passed here must match the buffer's layout, which is why the
                // oriented size is used. Passing the stored size for a rotated picture would
                // describe the rows with the wrong width.
                encoder.SetPixelData(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, decoder.OrientedPixelWidth, decoder.OrientedPixelHeight, decoder.DpiX, decoder.DpiY, provider.DetachPixelData());
                await encoder.FlushAsync().AsTask(cancellationToken);

                // This returns the oriented size, matching the image as written. For a picture
                // tagged as rotated 90 degrees, a stored 4000x3000 image is written and reported
                // as 3000x4000.
                return new Size(decoder.OrientedPixelWidth, decoder.OrientedPixelHeight);
            }
        }

        /// <summary>
        /// ビットマップをデコードして、ピクセルにアクセスしてそのままエンコード
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static Task<Size> EncodeAsync(IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, CancellationToken cancellationToken)
        {
            // Fills in the default options for the chosen encoder, so JPEG gets quality 0.9 and
            // any other format gets null.
            return EncodeAsync(source, bitmapEncoderId, destination, CreateDefaultPropertySet(bitmapEncoderId), cancellationToken);
        }

        /// <summary>
        /// Writes ImageData pixels as they are; no decoder is involved and no scaling is applied.
        /// </summary>
        public static async Task EncodeAsync(ImageData imageData, Guid bitmapEncoderId, IRandomAccessStream destination, BitmapPropertySet propSet, CancellationToken cancellationToken)
        {
            var encoder = propSet == null ? (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination).AsTask(cancellationToken)) : (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination, propSet).AsTask(cancellationToken));
            // PixelFormat, AlphaMode, Width and Height must together describe the layout of
            // Pixels, since the encoder takes the byte array as Width rows of that format repeated
            // Height times.
            encoder.SetPixelData(imageData.PixelFormat, imageData.AlphaMode, imageData.Width, imageData.Height, imageData.DpiX, imageData.DpiY, imageData.Pixels.ToArray());
            await encoder.FlushAsync().AsTask(cancellationToken);
        }

        public static Task EncodeAsync(ImageData imageData, Guid bitmapEncoderId, IRandomAccessStream destination, CancellationToken cancellationToken)
        {
            // Same default-option handling as the stream-based EncodeAsync overload.
            return EncodeAsync(imageData, bitmapEncoderId, destination, CreateDefaultPropertySet(bitmapEncoderId), cancellationToken);
        }

        /// <summary>
        /// リサイズ
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="propSet"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task<Size> ResizeAsync(int width, int height, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, BitmapPropertySet propSet, CancellationToken cancellationToken)
        {
            // Scales the stream to exactly width by height. The aspect ratio is not preserved, so
            // a 4000x3000 image resized to 800x800 is stretched.
            var decoder = await BitmapDecoder.CreateAsync(source).AsTask(cancellationToken);

            {
                var t = new BitmapTransform();
                t.ScaledHeight = (uint)height;
                t.ScaledWidth = (uint)width;
                // Fant interpolation is a WIC scaling mode suited to reducing image size.
                t.InterpolationMode = BitmapInterpolationMode.Fant;

                // Unlike EncodeAsync, this forces Bgra8 with premultiplied alpha and ignores EXIF
                // orientation, so the buffer is in stored orientation and exactly width by height.
                // That is why SetPixelData below can use the requested size directly.
                var provider = await decoder.GetPixelDataAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, t, ExifOrientationMode.IgnoreExifOrientation, ColorManagementMode.DoNotColorManage).AsTask(cancellationToken);

                var encoder = propSet == null ? (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination).AsTask(cancellationToken)) : (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination, propSet).AsTask(cancellationToken));
                // The format and alpha mode given to the encoder repeat the ones requested from
                // the decoder; changing one without the other would misread the buffer.
                encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, (uint)width, (uint)height, decoder.DpiX, decoder.DpiY, provider.DetachPixelData());
                await encoder.FlushAsync().AsTask(cancellationToken);

                // The value returned is the source's stored size, not the output size. Resizing a
                // 4000x3000 source to 800x600 returns 4000x3000.
                return new Size(decoder.PixelWidth, decoder.PixelHeight);
            }
        }

        /// <summary>
        /// リサイズ
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static Task<Size> ResizeAsync(int width, int height, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, CancellationToken cancellationToken)
        {
            // Adds the default options for the chosen encoder and resizes without orientation
            // handling, like the full overload.
            return ResizeAsync(width, height, source, bitmapEncoderId, destination, CreateDefaultPropertySet(bitmapEncoderId), cancellationToken);
        }

        /// <summary>
        /// リサイズ
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageData"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="propSet"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task<Size> ResizeAsync(int width, int height, ImageData imageData, Guid bitmapEncoderId, IRandomAccessStream destination, BitmapPropertySet propSet, CancellationToken cancellationToken)
        {
            // Here scaling is done by the encoder rather than a decoder, since the pixels are
            // already in memory.
            var encoder = propSet == null ? (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination).AsTask(cancellationToken)) : (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination, propSet).AsTask(cancellationToken));
            
            // The encoder's transform must be set before FlushAsync writes the frame; SetPixelData
            // still receives the unscaled ImageData size, and the encoder scales from that to
            // width by height.
            encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Fant;
            encoder.BitmapTransform.ScaledWidth = (uint)width;
            encoder.BitmapTransform.ScaledHeight = (uint)height;
            encoder.SetPixelData(imageData.PixelFormat, imageData.AlphaMode, imageData.Width, imageData.Height, imageData.DpiX, imageData.DpiY, imageData.Pixels.ToArray());
            await encoder.FlushAsync().AsTask(cancellationToken);

            // Returns the requested size, whereas the stream-based ResizeAsync returns the
            // source's stored size.
            return new Size(width, height);
        }

        /// <summary>
        /// リサイズ
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageData"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static Task<Size> ResizeAsync(int width, int height, ImageData imageData, Guid bitmapEncoderId, IRandomAccessStream destination, CancellationToken cancellationToken)
        {
            // Supplies the default options and otherwise behaves exactly like the full ImageData
            // ResizeAsync.
            return ResizeAsync(width, height, imageData, bitmapEncoderId, destination, CreateDefaultPropertySet(bitmapEncoderId), cancellationToken);
        }


        /// <summary>
        /// 画面比をそのままにして、長辺の長きを長さに持つ画像にリサイズ
        /// </summary>
        /// <param name="longLength"></param>
        /// <param name="source"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="propSet"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task UniformSizeAsync(int longLength, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, BitmapPropertySet propSet, CancellationToken cancellationToken)
        {
            // Aspect-preserving resize driven by a single length; unlike EncodeAsync and
            // ResizeAsync, it returns no size.
            var decoder = await BitmapDecoder.CreateAsync(source).AsTask(cancellationToken);

            {
                // The scale for the transform is computed from the stored PixelWidth and
                // PixelHeight, which are the dimensions the transform is given for the source.
                var scaledSize = Math2D.ToPixelSize(Math2D.Resize(decoder.PixelWidth, decoder.PixelHeight, longLength));

                var t = new BitmapTransform();
                t.ScaledWidth = scaledSize.Width;
                t.ScaledHeight = scaledSize.Height;
                t.InterpolationMode = BitmapInterpolationMode.Fant;

                // EXIF orientation is respected, so the scaled buffer comes back rotated when the
                // picture carries a rotation tag.
                var provider = await decoder.GetPixelDataAsync(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, t, ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage).AsTask(cancellationToken);

                // The encoder size is recomputed from the oriented dimensions so that it follows
                // the rotated layout of the buffer; using scaledSize here would give swapped width
                // and height for a picture tagged as rotated.
                var size = Math2D.ToPixelSize(Math2D.Resize(decoder.OrientedPixelWidth, decoder.OrientedPixelHeight, longLength));

                var encoder = propSet == null ? (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination).AsTask(cancellationToken)) : (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination, propSet).AsTask(cancellationToken));
                // The source's DPI values are passed through unchanged, even though the pixel size
                // changes.
                encoder.SetPixelData(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, size.Width, size.Height, decoder.DpiX, decoder.DpiY, provider.DetachPixelData());
                await encoder.FlushAsync().AsTask(cancellationToken);
            }
        }

        /// <summary>
        /// 画面比をそのままにして、長辺の長きを長さに持つ画像にリサイズ
        /// </summary>
        /// <param name="longLength"></param>
        /// <param name="source"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static Task UniformSizeAsync(int longLength, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, CancellationToken cancellationToken)
        {
            // Adds the default options for the chosen encoder to the single-length
            // UniformSizeAsync.
            return UniformSizeAsync(longLength, source, bitmapEncoderId, destination, CreateDefaultPropertySet(bitmapEncoderId), cancellationToken);
        }


        /// <summary>
        /// 画面比をそのままにして、長辺の長きを長さに持つ画像にリサイズ
        /// </summary>
        /// <param name="longLength"></param>
        /// <param name="source"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="propSet"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task UniformSizeAsync(int longLength, int shortLength, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, BitmapPropertySet propSet, CancellationToken cancellationToken)
        {
            // Same two-step size calculation as the single-length UniformSizeAsync; shortLength is
            // passed to Math2D.Resize alongside longLength, and how it constrains the result is
            // decided there.
            var decoder = await BitmapDecoder.CreateAsync(source).AsTask(cancellationToken);

            {
                // Stored dimensions set the transform's scale, as in the other aspect-preserving
                // methods.
                var scaledSize = Math2D.ToPixelSize(Math2D.Resize((int)decoder.PixelWidth, (int)decoder.PixelHeight, longLength, shortLength));

                var t = new BitmapTransform();
                t.ScaledWidth = scaledSize.Width;
                t.ScaledHeight = scaledSize.Height;
                t.InterpolationMode = BitmapInterpolationMode.Fant;

                var provider = await decoder.GetPixelDataAsync(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, t, ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage).AsTask(cancellationToken);

                // Oriented dimensions give the size that matches the rotated buffer handed to the
                // encoder.
                var size = Math2D.ToPixelSize(Math2D.Resize(decoder.OrientedPixelWidth, decoder.OrientedPixelHeight, longLength, shortLength));

                var encoder = propSet == null ? (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination).AsTask(cancellationToken)) : (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination, propSet).AsTask(cancellationToken));
                encoder.SetPixelData(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, size.Width, size.Height, decoder.DpiX, decoder.DpiY, provider.DetachPixelData());
                await encoder.FlushAsync().AsTask(cancellationToken);
            }
        }

        /// <summary>
        /// 画面比をそのままにして、長辺の長きを長さに持つ画像にリサイズ
        /// </summary>
        /// <param name="longLength"></param>
        /// <param name="source"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static Task UniformSizeAsync(int longLength, int shortLength, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, CancellationToken cancellationToken)
        {
            // Adds the default options for the chosen encoder to the two-length UniformSizeAsync.
            return UniformSizeAsync(longLength,  shortLength, source, bitmapEncoderId, destination, CreateDefaultPropertySet(bitmapEncoderId), cancellationToken);
        }

        /// <summary>
        /// 指定した面積以内にフィットするようにリサイズ
        /// </summary>
        /// <param name="area"></param>
        /// <param name="source"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="propSet"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task FitWithinAreaAsync(double area, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, BitmapPropertySet propSet, CancellationToken cancellationToken)
        {
            // Scales the image so that its size fits the given area according to
            // Math2D.FitWithinArea, using the same stored-then-oriented size calculation as
            // UniformSizeAsync.
            var decoder = await BitmapDecoder.CreateAsync(source).AsTask(cancellationToken);

            {
                // The area fit is computed on the stored size to set the transform's scaled
                // dimensions.
                var scaledSize = Math2D.ToPixelSize(Math2D.FitWithinArea(area, new Size(decoder.PixelWidth, decoder.PixelHeight)));

                var t = new BitmapTransform();
                t.ScaledWidth = scaledSize.Width;
                t.ScaledHeight = scaledSize.Height;
                t.InterpolationMode = BitmapInterpolationMode.Fant;

                var provider = await decoder.GetPixelDataAsync(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, t, ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage).AsTask(cancellationToken);

                // The fit is computed again on the oriented size, so that the dimensions passed to
                // SetPixelData match the buffer produced with EXIF orientation respected.
                var size = Math2D.ToPixelSize(Math2D.FitWithinArea(area, new Size(decoder.OrientedPixelWidth, decoder.OrientedPixelHeight)));

                var encoder = propSet == null ? (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination).AsTask(cancellationToken)) : (await BitmapEncoder.CreateAsync(bitmapEncoderId, destination, propSet).AsTask(cancellationToken));
                encoder.SetPixelData(decoder.BitmapPixelFormat, decoder.BitmapAlphaMode, size.Width, size.Height, decoder.DpiX, decoder.DpiY, provider.DetachPixelData());
                await encoder.FlushAsync().AsTask(cancellationToken);
            }
        }

        /// <summary>
        /// 指定した面積以内にフィットするようにリサイズ
        /// </summary>
        /// <param name="area"></param>
        /// <param name="source"></param>
        /// <param name="bitmapEncoderId"></param>
        /// <param name="destination"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static Task FitWithinAreaAsync(double area, IRandomAccessStream source, Guid bitmapEncoderId, IRandomAccessStream destination, CancellationToken cancellationToken)
        {
            // Adds the default options for the chosen encoder, so JPEG output gets quality 0.9.
            return FitWithinAreaAsync(area, source, bitmapEncoderId, destination,CreateDefaultPropertySet(bitmapEncoderId), cancellationToken);
        }
        
    }
}
