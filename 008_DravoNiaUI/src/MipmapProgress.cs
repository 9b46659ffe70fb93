/*
 * Immutable progress report for loading a mipmap. It records which level is wanted and which level
 * is being worked on. It also carries either the image for that level or the amount downloaded so
 * far. The private constructor holds all four values. The public ones fill in the rest, with a
 * null image when only download progress is known and AmountOfDataTransferred.Empty when an image
 * is given.
 */
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    /// <summary>
    /// ミップマップの読み込み進行状態を報告
    /// </summary>
    public sealed class MipmapProgress
    {
        private readonly MipmapLevel _targetLevel;

        private readonly MipmapLevel _processingLevel;

        private readonly BitmapImage _image;

        private readonly AmountOfDataTransferred _downloadProgress;

        private MipmapProgress(MipmapLevel targetLevel, MipmapLevel processingLevel, BitmapImage image, AmountOfDataTransferred downloadProgress)
        {
            _targetLevel = targetLevel;
            _processingLevel = processingLevel;
            _image = image;
            _downloadProgress = downloadProgress;
        }

        public MipmapProgress(MipmapLevel targetLevel, MipmapLevel processingLevel, BitmapImage image)
            : this(targetLevel, processingLevel, image, AmountOfDataTransferred.Empty)
        {
        }

        public MipmapProgress(MipmapLevel targetLevel, MipmapLevel processingLevel, AmountOfDataTransferred downloadProgress)
            : this(targetLevel, processingLevel, null, downloadProgress)
        {
        }

        /// <summary>
        /// Target-only form: the processing level equals the target, with no image and empty
        /// progress.
        /// </summary>
        public MipmapProgress(MipmapLevel targetLevel)
            : this(targetLevel, targetLevel, null, AmountOfDataTransferred.Empty)
        {
        }

        public MipmapLevel TargetLevel { get { return _targetLevel; } }
        public MipmapLevel ProcessingLevel { get { return _processingLevel; } }

        public BitmapImage Image { get { return _image; } }
        public AmountOfDataTransferred DownloadProgress { get { return _downloadProgress; } }
    }
}
