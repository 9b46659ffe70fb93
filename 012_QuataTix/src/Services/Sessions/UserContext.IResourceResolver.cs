using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.WinApp.Mvvm;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Folders;
using QuataTix.Models.Items;
using QuataTix.Models.TranslatedText;
using QuataTix.Models.Users;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Asks the server for the layer's generation. Any failure other than cancellation is
        /// logged and returns null.
        /// </summary>
        async Task<long?> TryGetDocumentAttachmentLayerGenerationAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            try
            {
                return await _remoteClientService.GetDocumentAttachmentLayerGenerationAsync(_signedInUser, documentId, page, layerType, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller sees it, not a null generation.
                throw;
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
                return null;
            }
        }
    }
}
