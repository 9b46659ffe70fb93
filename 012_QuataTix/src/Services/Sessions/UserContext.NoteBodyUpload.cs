/*
 * Uploads one note to the remote service and records the outcome locally. The note's version and
 * serialized card clip are written into a temporary zip file, which is created through
 * Awaitables.Using and used only inside its callback. An upload package is then filled with the
 * course's remote id, the note's remote id and the distinct remote ids of the referenced assets. A
 * missing course cancels the upload locally without contacting the server. A version conflict
 * marks the note as conflicted and publishes an event; success stores the returned remote id and
 * then uploads any assets the server reports missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Serializing;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task UploadNoteBodyAsync(LocalNote localNote, CardClip cardClip, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            await Awaitables.Using(() => this._localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken)).ProcessAsync(async tempFile =>
            {
                #region 送信するファイルの作成
                // The zip is finished when this using block closes, because disposing the
                // ZipArchive writes its central directory; the upload below sends this same file,
                // so it must not start inside the block.
                using (var randomAccessStream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                using (var zipArchive = new ZipArchive(randomAccessStream.AsStreamForWrite(), ZipArchiveMode.Create))
                {
                    using (var versionStream = zipArchive.CreateEntry("version").Open())
                    {
                        using (var versionWriter = new DataWriter(versionStream.AsOutputStream()))
                        {
                            versionWriter.UnicodeEncoding = UnicodeEncoding.Utf8;
                            // The invariant culture keeps the version text free of locale-specific
                            // formatting.
                            versionWriter.WriteString(localNote.Version.ToString(CultureInfo.InvariantCulture));
                            await versionWriter.StoreAsync().AsTask(cancellationToken);
                            // Detaching keeps the DataWriter's disposal from closing the entry
                            // stream, which is still flushed and then disposed by its own using
                            // block.
                            versionWriter.DetachStream();
                        }

                        await versionStream.FlushAsync(cancellationToken);
                    }

                    using (var bodyStream = zipArchive.CreateEntry("body").Open())
                    {
                        await CardClipSerializer.SerializeNoteAsync(cardClip, bodyStream.AsOutputStream(), true, cancellationToken);
                        await bodyStream.FlushAsync(cancellationToken);
                    }
                }
                #endregion

                var package = new NoteUploadPackage
                {
                    Version = localNote.Version,
                    NoteName = localNote.Name
                };

                // An empty Guid means the note belongs to no course, so the lookup is skipped and
                // CourseId stays unset.
                if (localNote.LocalCourseId != Guid.Empty)
                {
                    // The connection lock is held for the course read and, when the course is
                    // missing, for the cancel transaction as well.
                    using (var sqliteConnection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        var localCourse = await sqliteConnection.Connection.GetAsync<LocalCourse>(localNote.LocalCourseId);
                        if (localCourse.IsMissing)
                        {
                            Log.WarnFormat(Log.Current(), "Course Missing {0}({1} / {2})", localNote.Name, localNote.LocalId, localNote.RemoteId);

                            // The note stays modified, and the method returns without contacting
                            // the server.
                            using (var transaction = await sqliteConnection.BeginTransactionAsync())
                            {
                                await sqliteConnection.Connection.CancelNoteUploadingAsync(localNote.LocalId);
                                await transaction.CommitAsync();
                            }

                            return;
                        }
                        else
                        {
                            package.CourseId = localCourse.RemoteId;
                        }
                    }
                }

                // A remote id of zero leaves NoteId unset in the package.
                if (localNote.RemoteId != 0)
                    package.NoteId = localNote.RemoteId;

                // Asset ids are flattened across all entries and de-duplicated; for example,
                // entries referencing remote ids 5, 5 and 7 give the list [5, 7].
                var assets = cardClip.SelectMany(entry => entry.Assets).Select(entry => entry.Asset.RemoteId).Distinct().ToList();
                package.AssetReference = assets;

                package.Content = tempFile.Ref;

                var result = await this._remoteClientService.UploadNoteAsync(this._signedInUser, package, cancellationToken, progress);

                // On conflict, neither the note's remote id nor its committed upload state is
                // changed; only the conflict flag is stored.
                if (result.IsConfricted)
                {
                    Log.InfoFormat(Log.Current(), "Note version conflicted.　{0}({1} / {2})", localNote.Name, localNote.LocalId, localNote.RemoteId);

                    using (var sqliteConnection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (var transaction = await sqliteConnection.BeginTransactionAsync())
                    {
                        await sqliteConnection.Connection.SetNoteConflictAsync(localNote.LocalId);
                        await transaction.CommitAsync();
                    }

                    this._backgroundTaskEvent.Publish(new NoteVersionConflictTaskEventData(new List<Guid> { localNote.LocalId }));
                    return;
                }

                // The server's id is copied onto the in-memory note first, so that the commit
                // below stores it.
                localNote.RemoteId = result.RemoteNoteId;

                using (var sqliteConnection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await sqliteConnection.BeginTransactionAsync())
                {
                    // ModifiedAt, Version and ForceUploadRequestAt are the values read from the
                    // note at the start of this method.
                    await sqliteConnection.Connection.CommitNoteUploadingAsync(localNote.LocalId, localNote.ModifiedAt, localNote.RemoteId, localNote.Version, localNote.ForceUploadRequestAt);
                    await transaction.CommitAsync();
                }

                // Missing assets are uploaded only after the note commit has been written, so a
                // failure here leaves that commit in place.
                await this.UploadMissingAssetsAsync(result.MissingAssets, cancellationToken);
            });
        }
    }
}
