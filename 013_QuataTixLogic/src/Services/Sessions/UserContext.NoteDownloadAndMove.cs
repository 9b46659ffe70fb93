/*
 * Re-creates local note data in two ways. One downloads a note's remote archive into a temporary
 * zip file, reads its version and head card, and writes both into the local database and the
 * note's file. The other reads a stored note file, writes it out again as JSON into a temporary
 * file, and moves that file into another note's folder. Temporary files are disposed in finally
 * blocks, so they are released on success and on failure.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNiaDX.Serialization;
using QuataTix.Logic.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        private async Task<LocalCourseNoteView> DownloadNoteAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The view is read before the connection handle is taken, and this same object is
            // returned unchanged once the download finishes.
            var noteCourseView = await this._localDatabaseService.GetNoteCourseViewAsync(this._localUserId, noteId, cancellationToken);
            // The handle stays open through the whole download, so the version reset and the file
            // save both run on the same connection.
            using (var handle = await this._localDatabaseService.Connection) // await必須！
            {
                // Only the LocalId of this copy is used. It picks the local row and file to
                // update.
                var copy = noteCourseView.ToLocalNote();
                // This stays 0 and is passed as the version argument to the deserializer.
                var headVersion = 0L;
                Func<Task> downloadAsync = async () =>
                {
                    var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
                    try
                    {
                        IResponseInformation info = await this._remoteClientService.DownloadNoteAsync(this._signedInUser, noteCourseView.RemoteNoteId, tempFile.Ref, cancellationToken, downloadProgress);
                        try
                        {
                            // メモの定義と履歴ファイルを取得する
                            long noteVersion;
                            CardClip headCard;
                            // The first tuple item becomes the version stored in the database, and
                            // the second becomes the card saved as the note file.
                            var tuple = await this.DeserializeDownloadedNoteAsync(tempFile.Ref, headVersion, false, cancellationToken);
                            noteVersion = tuple.Item1;
                            headCard = tuple.Item2;

                            // DBを解析履歴ファイルはキャッシュに保存する
                            await handle.Connection.ResetNoteVersionAsync(copy.LocalId, noteVersion);
                            await this.SaveNoteFileAsync(handle.Connection, copy.LocalId, headCard, cancellationToken);
                        }
                        finally
                        {
                            // The response may be null, so it is disposed only when the download
                            // returned one.
                            if (info != null)
                            {
                                info.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        await tempFile.DisposeAsync();
                    }
                };
                // Runs the download at once, while the connection handle is still in scope.
                await downloadAsync();
            }
            return noteCourseView;
        }

        private async Task MoveNoteDataToNoteFolderAsync(Guid srcNoteId, Guid dstNoteId, CancellationToken cancellationToken)
        {
            var srcFile = await this._localDataRepository.GetNoteFileAsync(srcNoteId, cancellationToken);
            // The source file is passed on as it is, and only dstNoteId decides where the result
            // goes.
            await this.ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(srcFile, dstNoteId, cancellationToken);
        }

        private async Task ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(StorageFile srcFile, Guid dstNoteId, CancellationToken cancellationToken)
        {
            var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(".json", cancellationToken);
            try
            {
                using (var reader = await srcFile.OpenReadAsync())
                using (var writer = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                {
                    // The stream's size is cast to uint and passed as the number of bytes to read.
                    var clip = await CardClipDeserializer.DeserializeNoteAsync(reader, (uint)reader.Size, false, false, cancellationToken);
                    await CardClipSerializer.SerializeNoteAsync(clip, writer, false, cancellationToken);
                    // Flushes before the writer is disposed and the file is moved, so the moved
                    // file holds every serialized byte.
                    await writer.FlushAsync().AsTask(cancellationToken);
                }
                await this._localDataRepository.MoveToNoteFolderAsync(dstNoteId, tempFile.Ref, cancellationToken);
                // Detach runs only after a successful move. If an earlier step throws,
                // DisposeAsync runs on the temp file while it is still attached.
                tempFile.Detach();
            }
            finally
            {
                await tempFile.DisposeAsync();
            }
        }
    }
}
