#if NETFX_CORE
using System.Runtime.WindowsRuntime;
using Windows.Storage;
using DWriteTextAlignment = Windows.UI.Xaml.TextAlignment;
using DWriteFontStyle = Windows.UI.Text.FontStyle;
#else
using System.Windows;
using DravoNiaDX;
using DravoNiaDX.Text;
#endif
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Pens;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.Tags;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Caching;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using DravoNiaPdf;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CardComposition = QuataTix.Logic.Services.Local.CardRepository.CardComposition;
using ComponentAction = QuataTix.Logic.Services.Local.CardRepository.ComponentAction;
using VersionMismatchException = QuataTix.Logic.Models.Cards.VersionMismatchException;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        public async Task<CardClip> DownloadAndStoreDocumentBodyAsync(SubmittedDocumentInfo document, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            //  ドキュメント本体の取得してドキュメントを返却
            return await RunDownloadAsync(async () =>
            {
                using (var tempFile = new TemporaryFile(Path.GetTemporaryFileName()))
                {
                    using (var response = await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.Document.RemoteId, tempFile.Ref, cancellationToken, downloadProgress))
                    {
                        string extension;
                        if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                        {
                            document.Document.Extension = extension;
                        }

                        var clip = await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);

                        using (var sqlite = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await sqlite.BeginTransactionAsync())
                        {
                            //  ドキュメントが存在しなかったら作成する
                            await EnsureLocalDocumentAsync(sqlite.Connection, document.Document);

                            await _localDataRepository.MoveToDocumentFolderAsync(document.Document, tempFile.Ref, cancellationToken);

                            await transaction.CommitAsync();

                            tempFile.Detach();

                            return clip;
                        }
                    }
                }
            }, cancellationToken);
        }

        public async Task<CardClip> GetDocumentBodyAsync(Document document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress, long authorId, DocumentAttachment attachment)
        {
            var body = await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);

            SetDocumentTag(document.RemoteId, authorId, attachment, body);

            return body;
        }

        public async Task<CardClip> GetDocumentBodyAsync(long documentRemoteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress, long authorId, DocumentAttachment attachment)
        {
            var body = await GetDocumentBodyAsync(documentRemoteId, cancellationToken, downloadProgress);

            SetDocumentTag(documentRemoteId, authorId, attachment, body);

            return body;
        }

        async Task<CardClip> IDocumentResolver.GetDocumentBodyAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var body = await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);

            SetDocumentTag(document.Document.RemoteId, document.AuthorId, DocumentAttachment.Latest, body);

            return body;
        }

        public async Task<ICard> GetDocumentPageAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress, int page)
        {
            var body = await GetDocumentBodyAsync(documentId, cancellationToken, downloadProgress);

            ICard frame = (from entry in body.Where(entry => entry.Prev == null).ToList()
                           where entry.Prev == null
                           select entry).FirstOrDefault();
            if (frame == null)
            {
                Log.Error("Unexpected format.");
                throw new NotSupportedException();
            }

            var element = frame.EnumerateUntilEndOfSeries().ElementAtOrDefault(page);
            if (element == null)
            {
                throw new ArgumentOutOfRangeException();
            }

            return element;
        }
    }
}
