/*
 * Runs one document synchronization for the signed-in user by delegating to SynchronizeEngine,
 * logs the outcome by its status, and returns the version the engine reported.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging.Extensions;
using QuataTix.Logic.Services.Documents.Synchronizing;
using QuataTix.Logic.Services.Files;
using QuataTix.Logic.Services.Sessions.SignedInSessions;
using QuataTix.Logic.Services.Sessions.Synchronizing;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        private async Task<int?> SynchronizeAsync(string localBaseDocumentId, ICancellationToken cancellationToken)
        {
            var result = await SynchronizeEngine.SynchronizeAsync(localBaseDocumentId, cancellationToken).AsIgnoreContext();
            // Completed and Conflicted are logged at Info and Blocked at Warn; any other status is
            // returned without a log entry.
            if (result.Status == SynchronizeResultStatus.Completed)
                Logger.Info("User synchronize was completed (DocumentID: {0}).", localBaseDocumentId);
            else if (result.Status == SynchronizeResultStatus.Blocked)
                Logger.Warn("User synchronize was blocked (DocumentID: {0}).", localBaseDocumentId);
            else if (result.Status == SynchronizeResultStatus.Conflicted)
                Logger.Info("User synchronize was conflicted (DocumentID: {0}).", localBaseDocumentId);
            // The version is returned whatever the status, so callers get null or a value exactly
            // as the engine set it.
            return result.Version;
        }
    }
}
