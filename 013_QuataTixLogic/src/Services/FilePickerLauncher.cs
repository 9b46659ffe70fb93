/*
 * Shows a list-view file open picker starting in the Pictures library, limited to picture, media
 * and PDF extensions, and returns the file the user picks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using static DravoNia.Foundation.FileExtensions;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace QuataTix.Logic.Services
{
    /// <summary>
    /// ファイルピッカーを起動するユーティリティクラスです。
    /// </summary>
    public static class FilePickerLauncher
    {
        /// <summary>
        /// ユーザーにファイルの指定を促し、そのファイルを表す単一の Windows.Storage.StorageFile オブジェクトを返します。
        /// </summary>
        /// <param name="cancellationToken">操作のキャンセル要求を受け取るキャンセル トークンです。</param>
        /// <returns>ファイルを表す Windows.Storage.StorageFile オブジェクトを返す、非同期操作。</returns>
        public static async Task<StorageFile> PickSingleFileAsync(CancellationToken cancellationToken)
        {
            var picker = new FileOpenPicker
            {
                ViewMode = PickerViewMode.List,
                SuggestedStartLocation = PickerLocationId.PicturesLibrary
            };

            // The three extension sets are added in turn, which sets only the order of the filter
            // list; the picker needs at least one entry here before it can be shown.
            foreach (string fileType in PictureFileExtensions)
            {
                picker.FileTypeFilter.Add(fileType);
            }
            foreach (string fileType in MediaFileExtensions)
            {
                picker.FileTypeFilter.Add(fileType);
            }
            foreach (string fileType in PdfFileExtensions)
            {
                picker.FileTypeFilter.Add(fileType);
            }

            // AsTask ties the token to the picker call; the result is null when the user dismisses
            // the picker without choosing a file.
            return await picker.PickSingleFileAsync().AsTask(cancellationToken);
        }
    }
}
