/*
 * Reads a document page's ink attachment layer only from the local repository, deserializing the
 * stored file if one exists and never contacting the remote service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Documents;
using Windows.Storage;
using DravoNiaDX;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// ユーザー情報を保持します。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns null when no local layer file exists; otherwise the result comes from
        /// TryDeserializeInkObjectDataSetAsync, the same deserializer the downloading path uses.
        /// </summary>
        async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerWithoutDownloadAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            var file = await _localDataRepository.TryGetDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);
            if (file is null)
            {
                return null;
            }
            return await TryDeserializeInkObjectDataSetAsync(file, cancellationToken);
        }
    }
}
