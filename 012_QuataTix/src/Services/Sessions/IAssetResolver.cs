/*
 * Resolves an Asset to a local StorageFile, either the whole asset or one thumbnail frame,
 * asynchronously with cancellation and download progress, and exposes the signed-in user through
 * ISignedInToken.
 */
namespace QuataTix.Services.Sessions
{
    using QuataTix.Models.Assets;
    using DravoNia.Foundation;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using DravoNia.UI;

    public interface IAssetResolver
        : ISignedInToken
    {
        Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// frameIndex is unsigned, so negative frames cannot be requested.
        /// </summary>
        Task<StorageFile> GetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
