/*
 * Picks a thumbnail routine for an asset file by matching its extension (the FileType value)
 * against the picture, PDF and video extension lists and two stroke extensions. It then awaits
 * that routine and returns the temporary file it produces. Size and the cancellation token go to
 * every routine, while the frame index goes only to the PDF one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext :
        DravoNia.Foundation.IAsyncDisposable,
        IUserContext,
        IUserTemporaryFileFactory,
        ISignedInToken,
        IResourceResolver,
        IAssetResolver,
        IDocumentResolver,
        IDocumentPublisher
    {
        #region Methods

        /// <summary>
        /// 指定したアセットのサムネイルを表す一時ファイルを作成します。
        /// </summary>
        /// <param name="assetFile">アセットを表すファイル。</param>
        /// <param name="size">取得するサムネイルの大きさ。</param>
        /// <param name="cancellationToken">取得操作を中断するのに使うトークン。</param>
        /// <returns>このメソッドの呼び出しで開始した非同期操作を表すタスク。</returns>
        /// <exception cref="QuataTix.Services.Remote.ServerResourceMissingException">
        /// アセットのサムネイルを作成できなかった場合にスローされます。
        /// </exception>
        internal async Task<DravoNia.Foundation.TemporaryFile> CreateAssetThumbnailFileAsync(
            Windows.Storage.StorageFile assetFile, DravoNia.UI.ThumbnailSize size,
            uint frameIndex, System.Threading.CancellationToken cancellationToken)
        {
            // The checks run in order, so an extension listed in more than one collection takes
            // the first matching branch. Both Contains and the stroke comparisons use default
            // case-sensitive string equality, so ".LNSTROKE" does not match ".lnstroke". Any
            // unmatched type throws ServerResourceMissingException.
            if (Enumerable.Contains(DravoNia.Foundation.FileExtensions.PictureFileExtensions, assetFile.FileType))
                return await CreatePictureAssetThumbnailFileAsync(assetFile, size, cancellationToken);
            else if (Enumerable.Contains(DravoNia.Foundation.FileExtensions.PdfFileExtensions, assetFile.FileType))
                return await CreatePdfAssetThumbnailFileAsync(assetFile, size, frameIndex, cancellationToken);
            else if (Enumerable.Contains(DravoNia.Foundation.FileExtensions.VideoFileExtensions, assetFile.FileType))
                return await CreateVideoAssetThumbnailFileAsync(assetFile, size, cancellationToken);
            else if (assetFile.FileType == ".lnstroke" ||
                     assetFile.FileType == ".instroke")
                return await CreateStrokeAssetThumbnailFileAsync(assetFile, size, cancellationToken);
            else
                throw new QuataTix.Services.Remote.ServerResourceMissingException();
        }

        #endregion

    }
}
