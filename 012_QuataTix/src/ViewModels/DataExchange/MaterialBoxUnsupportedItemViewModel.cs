/*
 * Wraps a MaterialBoxAsset as a bindable list item for assets outside data exchange support,
 * reading name, extension, timestamp and document id straight from the asset. The course session
 * passed in does the real work: GetAssetFileAsync and GetThumbnailImageAsync hand the asset to it
 * to get the file or a small thumbnail. ContentTimestamp and ValidationTimestamp both start at
 * construction time in UTC, and Validate moves only ValidationTimestamp. The item is fixed as a
 * non-folder, enabled in every list mode, with no next item.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Materials;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// 資料入出力サポートの外の素材を表示するためのViewModelです。
    /// </summary>
    public sealed class MaterialBoxUnsupportedItemViewModel : BindableBase, IMaterialBoxFileViewModel, IMaterialBoxUnsupportedItemViewModel
    {
        #region フィールド

        private readonly IResourceLoader _resourceLoader;
        /// <summary>
        /// Name, extension and id are read from and written to this asset, so changes made to it
        /// elsewhere show up here without any change notification.
        /// </summary>
        private readonly MaterialBoxAsset _asset;

        private bool _isSelected;
        private DateTime _contentTimestamp;
        private DateTime _validationTimestamp;

        #endregion フィールド

        #region ライフサイクルメソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="resourceLoader">当該クラスのリソースローダー</param>
        /// <param name="courseSession">授業セッション</param>
        /// <param name="asset">保持する素材ボックス素材</param>
        public MaterialBoxUnsupportedItemViewModel(IResourceLoader resourceLoader, ICourseSession courseSession, MaterialBoxAsset asset)
        {
            // リソースローダーを格納
            _resourceLoader = resourceLoader;

            // 授業セッション
            CourseSession = courseSession;

            // 保持する素材ボックス素材
            _asset = asset;

            // タイムスタンプを更新
            ContentTimestamp = DateTime.UtcNow;

            // タイムスタンプを更新
            ValidationTimestamp = DateTime.UtcNow;
        }

        #endregion ライフサイクルメソッド

        #region パブリックメソッド

        /// <summary>
        /// フォルダであるかを判定します。
        /// </summary>
        /// <returns>フォルダである場合はtrueを、そうでない場合はfalseを返します。</returns>
        public bool IsFolder
        {
            get { return false; }
        }

        /// <summary>
        /// 素材名を取得または設定します。
        /// </summary>
        public string MaterialName
        {
            get { return _asset.Name; }
            set
            {
                // The new name goes straight to the asset, and both name properties are announced
                // because MaterialNameWithExtension is built from it.
                _asset.Name = value;
                OnPropertyChanged(nameof(MaterialName));
                OnPropertyChanged(nameof(MaterialNameWithExtension));
            }
        }

        /// <summary>
        /// ファイル拡張子を取得します。
        /// </summary>
        public string FileExtension
        {
            get { return _asset.Asset.Extension; }
        }

        /// <summary>
        /// 拡張子付き素材名を取得します。
        /// </summary>
        public string MaterialNameWithExtension
        {
            // Plain concatenation with no separator: a name of notes and an extension of .dat give
            // notes.dat, so any dot must already be part of FileExtension.
            get { return $"{MaterialName}{FileExtension}"; }
        }

        /// <summary>
        /// タイムスタンプを取得します。
        /// </summary>
        public DateTimeOffset Timestamp
        {
            get { return _asset.Timestamp; }
        }

        /// <summary>
        /// エラーチェックしてタイムスタンプを更新します。
        /// </summary>
        public void Validate()
        {
            // タイムスタンプを更新
            ValidationTimestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// 授業セッションを取得します。
        /// </summary>
        public ICourseSession CourseSession { get; }

        /// <summary>
        /// ドキュメントIDを取得します。
        /// </summary>
        public long DocumentId
        {
            get { return _asset.DocumentId; }
        }

        /// <summary>
        /// 指定したモードにおいて、利用できる状態かどうかを取得します。
        /// </summary>
        /// <param name="mode"><see cref="CompatListViewMode"/>を指定します。</param>
        /// <returns>利用できる（有効）場合はtrueを、そうでない場合はfalseを返します。</returns>
        public bool IsEnabled(CompatListViewMode mode)
        {
            // Every CompatListViewMode is accepted; the mode argument is not consulted.
            return true;
        }

        /// <summary>
        /// 選択状態を取得します。
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // SetProperty raises change notification only when the value differs.
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// コンテンツのタイムスタンプを取得します。
        /// </summary>
        public DateTime ContentTimestamp
        {
            get { return _contentTimestamp; }
            // Set only in the constructor, so it records when this view model was created.
            private set { SetProperty(ref _contentTimestamp, value); }
        }

        /// <summary>
        /// 最終のエラーチェックのタイムスタンプを取得します。
        /// </summary>
        public DateTime ValidationTimestamp
        {
            get { return _validationTimestamp; }
            // Updated by the constructor and by Validate, each time to DateTime.UtcNow.
            private set { SetProperty(ref _validationTimestamp, value); }
        }

        /// <summary>
        /// サムネイル画像を非同期で取得します。
        /// </summary>
        /// <param name="renderSize">サムネイル画像のサイズを指定します。</param>
        /// <param name="isFilling">サムネイルの表示範囲を指定します。trueの場合は指定したサイズに内接するように取り出して、falseの場合は指定したサイズに外接するように取り出します。</param>
        /// <param name="cancellationToken">キャンセル制御用の<see cref="CancellationToken"/></param>
        /// <param name="progress">進捗情報を格納する<see cref="IProgress{T}"/>オブジェクト</param>
        /// <returns>サムネイル画像が指定されたサイズにおさまるように拡大縮小した<see cref="BitmapImage"/></returns>
        public async Task<BitmapImage> GetThumbnailImageAsync(Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // プレビュー画像が取得できる場合
            if (_asset.Asset != null)
            {
                // Cancellation passes through unchanged, while any other failure from the session,
                // opening the stream or decoding is rewrapped with a localized message and the
                // original as inner exception.
                try
                {
                    // プレビュー用のファイルを取得
                    var file = await CourseSession.GetAssetThumbnailFileAsync(_asset.Asset, ThumbnailSize.Small, 0, cancellationToken, progress);
                    // AsTask lets the caller's token cancel the stream open as well as the
                    // thumbnail fetch.
                    var stream = await file.OpenReadAsync().AsTask(cancellationToken);
                    using (stream)
                    {
                        // プレビュー用のビットマップ画像を生成
                        var previewImage = new BitmapImage { CreateOptions = BitmapCreateOptions.IgnoreImageCache };

                        // プレビュー用ストリームを読み込み
                        await previewImage.SetSourceAsync(stream);

                        // 生成したビットマップイメージを返却
                        return previewImage;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Rethrown as is so callers can tell a cancellation from a failure.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), ex);
                }
            }

            // With no underlying asset there is no preview, so null is returned rather than an
            // exception.
            return null;
        }

        /// <summary>
        /// サムネイル画像が有るかを判定します。
        /// </summary>
        public bool HasThumbnailImage
        {
            get { return false; }
        }

        /// <summary>
        /// 素材の実体ファイルを取得します。
        /// </summary>
        /// <param name="cancellationToken">キャンセル制御用の<see cref="CancellationToken"/></param>
        /// <param name="downloadProgress">ダウンロードの進捗情報を格納する<see cref="IProgress{T}"/>オブジェクト</param>
        /// <returns>素材の実体ファイル</returns>
        public async Task<StorageFile> GetAssetFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The session fetches the asset file; the dialog view model passes its waiting
            // dialog's token and a progress callback here.
            return await CourseSession.GetAssetFileAsync(_asset.Asset, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// 次の項目を持っているかを判定します。
        /// </summary>
        public bool HasNext
        {
            // This item never links to a following item.
            get { return false; }
        }

        #endregion パブリックメソッド
    }
}
