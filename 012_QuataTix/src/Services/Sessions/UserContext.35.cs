using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using DravoNia.Compat;
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Submissions;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {

        public async Task<CardClip> DownloadDocumentAsync(SubmittedDocumentInfo document, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync<CardClip>(
                async () =>
                {
                    var syncToken = this.CreateDownloadSyncToken(downloadProgress);

                    // Unlike the overload above, the file is never detached here, so the temporary
                    // file is deleted on dispose once its stamps are in the database.
                    using (var target = await this._localDataRepository.CreateUserTemporaryFileAsync(document.Document.Extension, cancellationToken))
                    {
                        //Load
                        using (var response = await this._remoteClientService.DownloadDocumentAsync(_signedInUser, document.Id, target.Ref, cancellationToken, syncToken.Progress))
                        {
                        }

                        // Parsing starts after the response is disposed, because the downloaded
                        // body is read from the temporary file.
                        var stamps = await this.DecompressAndDeserializeStampListAsync(target.Ref, cancellationToken);

                        //Save
                        using (var dbHandle = await this._localDataRepository.OpenUserDatabaseAsync(cancellationToken))
                        using (var ldbTransaction = await dbHandle.BeginTransactionAsync(cancellationToken))
                        {
                            // Both saves share one transaction, so the stamp list and its question
                            // link are committed together or not at all.
                            await this._localDataRepository.SaveStampListAsync(dbHandle, stamps, cancellationToken);
                            await this._localDataRepository.SaveQuestionStampsAsync(dbHandle, document.Id, document.RelatedQuestion, cancellationToken);

                            ldbTransaction.Commit();
                        }

                        return stamps;
                    }
                }, 
                cancellationToken);
        }
    }
}
