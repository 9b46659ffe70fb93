/*
 * Resolves an asset to a local StorageFile: either the asset itself, or a thumbnail of one frame
 * at a chosen size. Both calls are cancellable and report transfer amounts through an
 * AmountOfDataTransferred progress sink.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public interface IAssetResolver : ISignedInToken
    {
        Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        Task<StorageFile> GetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }

}
