/*
 * Records in the local SQLite store which file extension a thumbnail has for one frame of an asset
 * at one size, adding a row the first time and updating it afterwards.
 */
namespace QuataTix.Services.Sessions
{
    using System;
    using IAsyncDisposable = DravoNia.Foundation.IAsyncDisposable;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Models;
    using QuataTix.Models.Assets;
    using QuataTix.Models.Documents;
    using QuataTix.Models.Local.Entities;
    using QuataTix.Services.Local;
    using QuataTix.Services.Remote;
    using SQLite;
    using Windows.Storage;
    using Windows.Storage.Streams;

    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken,
        IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region IAssetResolver Implementation


        #endregion

        #region IResourceResolver Implementation

        private static async Task EnsureThumbnailCoreAsync(
            SQLiteConnection connection, Asset asset, uint frameIndex, ThumbnailSize size, string newExtension)
        {
            // The lookup and any new row both use the int form of frameIndex, so a later call with
            // the same asset, frame and size finds this row.
            var localAssetThumbnail = await connection.FindAssetThumbnailAsync(asset.LocalId, (int)frameIndex, size);

            if (localAssetThumbnail == null)
            {
                // A fresh Guid becomes the row's own id, and the remaining fields repeat the
                // lookup key.
                localAssetThumbnail = new LocalAssetThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalAssetId = asset.LocalId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                };

                await connection.InsertAsync(localAssetThumbnail);
            }
            else
            {
                // On an existing row only the extension changes, while its id and key fields stay
                // as found.
                localAssetThumbnail.Extension = newExtension;

                await connection.UpdateAsync(localAssetThumbnail);
            }
        }

        #endregion
    }
}
