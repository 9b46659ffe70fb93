/*
 * Fetches, for the signed-in user, the generation number of one document thumbnail frame from the
 * remote client service, turning any failure except cancellation into a logged warning and a null
 * result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Storage;
using Windows.UI.Notifications;
using Unity;
using QuataTix.Models.Remote;
using Prism;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {

        public async Task<long?> TryGetDocumentThumbnailGenerationAsync(long documentId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            try
            {
                var generation = await _remoteClientService.GetDocumentThumbnailGenerationAsync(_signedInUser, documentId, size, frameIndex, cancellationToken);
                return generation;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so that callers stop waiting; the general catch below
                // would otherwise swallow it and return null.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }

            // Reached only after a logged failure, so the caller gets null instead of an
            // exception.
            return null;
        }
    }
}
