/*
 * Presents one material-box asset as a list item, reading its name, extension, document id and
 * timestamp straight from the wrapped MaterialBoxAsset and writing renames back to it. A click
 * runs PreviewAsync, which hands the item to the rename callback while the shared selecting flag
 * is on and to the preview callback otherwise. Thumbnails and the asset file are both fetched
 * through the course session. The two timestamps record when the item was created and when it was
 * last validated.
 */
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class MaterialBoxUnsupportedItemViewModel : BindableBase, IMaterialBoxFileViewModel, IMaterialBoxUnsupportedItemViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ICourseSession _courseSession;
        private readonly MaterialBoxAsset _asset;
        private readonly Func<IMaterialBoxUnsupportedItemViewModel, Task> _previewFunc;
        private readonly Func<IMaterialBoxItemViewModel, Task> _renameFunc;
        private readonly BooleanViewModel _isSelecting;
        private readonly BooleanViewModel _isCheckMarkVisible;
        private Boolean _isSelected;
        private DateTime _contentTimestamp;
        private DateTime _validationTimestamp;

        public MaterialBoxUnsupportedItemViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ICourseSession courseSession, MaterialBoxAsset asset, Func<IMaterialBoxUnsupportedItemViewModel, Task> previewFunc, Func<IMaterialBoxItemViewModel, Task> renameFunc, BooleanViewModel isSelecting, BooleanViewModel isCheckMarkVisible)
        {
            _resourceLoader = resourceLoader;
            _courseSession = courseSession;
            _asset = asset;
            _previewFunc = previewFunc;
            _renameFunc = renameFunc;
            _isSelecting = isSelecting;
            _isCheckMarkVisible = isCheckMarkVisible;

            // Both timestamps start at construction; ContentTimestamp is never changed afterwards,
            // while Validate moves ValidationTimestamp forward.
            ContentTimestamp = DateTime.UtcNow;
            ValidationTimestamp = DateTime.UtcNow;

            // The command takes the clicked item's screen rectangle as its parameter and gets a
            // ProcessState of its own, created here for this one command.
            ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), this.PreviewAsync);
        }

        private async Task PreviewAsync(IKnownScreenRect knownScreenRect)
        {
            // The flag is read at click time, so toggling the shared selecting flag changes what
            // the next click does without rebuilding the command.
            if (this.IsSelecting.Value)
            {
                await _renameFunc(this);
            }
            else
            {
                await _previewFunc(this);
            }
        }

        #region Property

        /// <summary>
        /// IMaterialBoxItemViewModel
        /// </summary>
        public Boolean IsFolder
        {
            get { return false; }
        }
        public String MaterialName
        {
            get { return _asset.Name; }
            set
            {
                // Writes through to the asset; no local copy of the name is kept.
                _asset.Name = value;

                // MaterialNameWithExtension is derived from the name, so it is announced as
                // changed too; without the second call its bindings would keep showing the old
                // text.
                this.OnPropertyChanged();
                this.OnPropertyChanged("MaterialNameWithExtension");
            }
        }
        public String FileExtension
        {
            get { return _asset.Asset.Extension; }
        }
        public String MaterialNameWithExtension
        {
            // Joins the two parts with no separator, so any dot must come from FileExtension:
            // "report" and ".pdf" give "report.pdf".
            get { return String.Format("{0}{1}", MaterialName, FileExtension); }
        }
        public DateTimeOffset Timestamp
        {
            get { return _asset.Timestamp; }
        }
        public void Validate()
        {
            // Only ValidationTimestamp is refreshed; SetProperty raises PropertyChanged when the
            // new time differs from the stored one.
            ValidationTimestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// IMaterialBoxItemViewModel, IThumbnailSource, ISelectableViewModel
        /// </summary>
        public IBooleanViewModel IsSelecting
        {
            get { return _isSelecting; }
        }

        /// <summary>
        /// IMaterialBoxItemViewModel, IThumbnailSource
        /// </summary>
        public ICourseSession CourseSession
        {
            get { return _courseSession; }
        }

        /// <summary>
        /// IMaterialBoxItemViewModel, ISelectableViewModel
        /// </summary>
        public Int64 DocumentId
        {
            get { return _asset.DocumentId; }
        }
        /// <summary>
        /// ISelectableViewModel
        /// </summary>
        public Boolean CanSelecting
        {
            get { return true; }
        }
        public Boolean IsSelected
        {
            get { return _isSelected; }
            set { this.SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// IClickableViewModel
        /// </summary>
        public ICommand ClickCommand { get; private set; }

        /// <summary>
        /// IUpdateTrackable
        /// </summary>
        public DateTime ContentTimestamp
        {
            get { return _contentTimestamp; }
            private set { this.SetProperty(ref _contentTimestamp, value); }
        }
        public DateTime ValidationTimestamp
        {
            get { return _validationTimestamp; }
            private set { this.SetProperty(ref _validationTimestamp, value); }
        }
        
        /// <summary>
        /// IThumbnailSource
        /// </summary>
        public async Task<BitmapImage> GetThumbnailImageAsync(Windows.Foundation.Size renderSize, Boolean isFilling, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                // Without an underlying asset there is nothing to fetch, so the method returns
                // null even though HasThumbnailImage reports true.
                if (_asset.Asset == null) { return null; }

                // サムネイル付きファイルの Storage File オブジェクトを取得する。
                var file = await _courseSession.GetAssetThumbnailFileAsync(_asset.Asset, ThumbnailSize.Default, 0, cancellationToken, progress);

                // Stream を取得する
                using (var streamWithContentType = await file.OpenReadAsync().AsTask(cancellationToken))
                {
                    var image = new BitmapImage();

                    // IgnoreImageCache makes the image decode from this stream instead of reusing
                    // a cached copy.
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                    // This is awaited inside the using block so the stream stays open until the
                    // image has taken its source.
                    await image.SetSourceAsync(streamWithContentType);

                    return image;
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so callers can tell it apart from a failure.
                throw;
            }
            catch (Exception e)
            {
                // Any other error is wrapped with a localized message, keeping the original as the
                // inner exception.
                throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }
        public Boolean HasThumbnailImage
        {
            get { return true; }
        }

        /// <summary>
        /// IMaterialBoxFileViewModel
        /// </summary>
        public async Task<StorageFile> GetAssetFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The session fetches the file and receives both the cancellation token and the
            // download progress reporter.
            return await _courseSession.GetAssetFileAsync(_asset.Asset, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// IMaterialBoxItemViewModel
        /// </summary>
        public IBooleanViewModel IsCheckMarkVisible
        {
            get { return _isCheckMarkVisible; }
        }

        #endregion
    }
}
