using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using DravoNia.Compat;
using DravoNia.Foundation;
using QuataTix.Models.Applications;
using QuataTix.Models.Authentications;
using QuataTix.Models.Cards;
using QuataTix.Models.Questions;
using QuataTix.Models.Shiori;
using QuataTix.Models.Stamps;
using QuataTix.Models.Submissions;
using QuataTix.Models.Users;
using QuataTix.Services.Lmio;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<CardClip> DownloadDocumentAsync(long documentRemoteId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // Zero is rejected as a remote id before any temporary file or request is made.
            if (documentRemoteId == 0)
            {
                throw new ArgumentException();
            }

            return await RunDownloadAsync<CardClip>(
                async () =>
                {
                    var syncToken = this.CreateDownloadSyncToken(downloadProgress);
                    var documentlExtension = ApplicationDefinition.UserStampExtension;

                    using (var target = await this._localDataRepository.CreateUserTemporaryFileAsync(documentlExtension, cancellationToken))
                    {
                        //Load
                        using (var response = await this._remoteClientService.DownloadDocumentAsync(this._signedInUser, documentRemoteId, target.Ref, cancellationToken, syncToken.Progress))
                        {
                            string extension;
                            // The Content-Disposition extension, when present, replaces the
                            // stamp-extension default used to create the temporary file; it only
                            // affects the extension recorded on store.
                            if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                            {
                                documentlExtension = extension;
                            }

                            // The body is read from the temporary file while the response is still
                            // open, after the download has written it to that file.
                            var document = await this.DeserializeDocumentBodyAsync(target.Ref, cancellationToken);

                            //Save
                            await this.StoreDocumentFileAsync(documentRemoteId, documentlExtension, document.Count, target.Ref, cancellationToken);

                            // Detach keeps the temporary file from being deleted when the using
                            // block disposes it, since it is now the stored document file. It runs
                            // only after the store succeeds, so a failed download, parse or store
                            // leaves the file to be removed on dispose.
                            target.Detach();

                            return document;
                        }
                    }

                },
                cancellationToken);
        }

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
