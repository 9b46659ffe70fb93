/*
 * Packs a local note into a zip archive in a temporary file and uploads it with its version, name,
 * course, remote note id and the distinct remote ids of the assets its cards reference. The
 * archive holds a "version" entry with the version as UTF-8 text and a "body" entry with the
 * serialized card clip. It is disposed before the upload, which writes its central directory into
 * the file the package then points at. Each local database change runs under a locked connection
 * inside a transaction. A missing course cancels the upload before sending, a version conflict
 * marks the note conflicted and publishes an event, and success commits the server's note id
 * before missing assets are uploaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking;
using Windows.Networking.BackgroundTransfer;
using Windows.Networking.Connectivity;
using Windows.Networking.NetworkOperators;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Events.Notifications;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Assets.Info;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Projection;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Serializing.AssetsMigrations;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Logging;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Work;
using DravoNia.Logging;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext: IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        private async Task UploadNotePackageAsync(TemporaryFile tempFile, LocalNote localNote, IEnumerable<ICard> cardClip, CancellationToken cancellationToken, IProgress<double> progress)
        {
            using (var fileStream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
            using (var zip = new ZipArchive(((IOutputStream)fileStream).AsStreamForWrite(), ZipArchiveMode.Create))
            {
                var versionEntry = zip.CreateEntry("version");
                using (var stream = versionEntry.Open())
                {
                    using (var writer = new DataWriter(stream.AsOutputStream()))
                    {
                        writer.UnicodeEncoding = UnicodeEncoding.Utf8;
                        // Invariant culture keeps the version text the same whatever the user's
                        // culture settings are.
                        writer.WriteString(localNote.Version.ToString(CultureInfo.InvariantCulture));
                        await writer.StoreAsync().AsTask(cancellationToken);
                        // Detaching lets the writer be disposed without closing the entry stream,
                        // which is still flushed and then closed by its own using block.
                        writer.DetachStream();
                    }
                    await stream.FlushAsync(cancellationToken);
                }

                var bodyEntry = zip.CreateEntry("body");
                using (var stream2 = bodyEntry.Open())
                {
                    await CardClipSerializer.SerializeNoteAsync(cardClip, stream2.AsOutputStream(), true, cancellationToken);
                    await stream2.FlushAsync(cancellationToken);
                }
            }

            var package = new NoteUploadPackage();
            package.Version = localNote.Version;
            package.NoteName = localNote.Name;

            // An empty course id skips the lookup, so CourseId is left unset in the package.
            if (localNote.LocalCourseId != Guid.Empty)
            {
                using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    var course = await handle.Connection.GetAsync<LocalCourse>(localNote.LocalCourseId);
                    // A course flagged missing stops the upload before anything is sent, and the
                    // note's uploading state is cancelled against its ModifiedAt.
                    if (course.IsMissing)
                    {
                        Log.WarnFormat(Log.Current(), "Course Missing {0}({1} / {2})", localNote.Name, localNote.LocalId, localNote.RemoteId);
                        using (var transaction = await handle.BeginTransactionAsync())
                        {
                            await LocalDatabaseQueryExtension.CancelNoteUploadingAsync(handle.Connection, localNote.LocalId, localNote.ModifiedAt);
                            await transaction.CommitAsync();
                        }
                        return;
                    }
                    package.CourseId = course.RemoteId;
                }
            }

            // A RemoteId of 0 is not copied, so NoteId keeps its default in the package.
            if (localNote.RemoteId != 0L)
                package.NoteId = localNote.RemoteId;

            package.AssetReference = cardClip
                .SelectMany(entry => ((IAssetHolder)entry).Assets)
                .Select(entry => entry.Asset.RemoteId)
                .Distinct()
                .ToList();
            package.Content = tempFile.Ref;

            var uploadResult = await _remoteClientService.UploadNoteAsync(_signedInUser, package, cancellationToken, progress);
            // On a conflict the note's remote id and upload state are not committed; the note is
            // marked conflicted and a one-item list with its local id is published.
            if (uploadResult.IsConfricted)
            {
                Log.InfoFormat(Log.Current(), "Note version conflicted.\u3000{0}({1} / {2})", localNote.Name, localNote.LocalId, localNote.RemoteId);
                using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await handle.BeginTransactionAsync())
                {
                    await LocalDatabaseQueryExtension.SetNoteConflictAsync(handle.Connection, localNote.LocalId);
                    await transaction.CommitAsync();
                }
                _backgroundTaskEvent.Publish(new NoteVersionConflictTaskEventData(new List<Guid> { localNote.LocalId }));
                return;
            }

            // The id is set on the note before the commit so the server's id is what the database
            // records alongside version, ModifiedAt and ForceUploadRequestAt.
            localNote.RemoteId = uploadResult.RemoteNoteId;
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await handle.BeginTransactionAsync())
            {
                await LocalDatabaseQueryExtension.CommitNoteUploadingAsync(handle.Connection, localNote.LocalId, localNote.RemoteId, localNote.Version, localNote.ModifiedAt, localNote.ForceUploadRequestAt);
                await transaction.CommitAsync();
            }

            // Missing assets are uploaded only after the note's upload has been committed locally.
            await UploadMissingAssetsAsync(uploadResult.MissingAssets, cancellationToken);
        }
    }
}
