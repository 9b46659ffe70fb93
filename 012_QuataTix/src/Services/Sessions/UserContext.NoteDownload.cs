/*
 * Decides whether the server holds a newer copy of a local note, and reads a downloaded note
 * archive into a card clip paired with its version. CanDownloadNoteAsync compares the local note's
 * stored version with the one reported remotely, holding the local database lock throughout. The
 * private reader opens the file as a zip, takes the version from its version entry when present,
 * and then deserializes the body entry.
 */
namespace QuataTix.Services.Sessions
{
    using QuataTix.Models.Cards;
    using QuataTix.Models.Local.Entities;
    using QuataTix.Serializing;
    using QuataTix.Services.Local;
    using QuataTix.Services.Remote;
    using DravoNia.Foundation;
    using System;
    using IAsyncDisposable = DravoNia.Foundation.IAsyncDisposable;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using Windows.System;

    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<bool> CanDownloadNoteAsync(Guid noteId, CancellationToken cancellationToken)
        {
            // The lock stays held across the remote version query, until a result is returned.
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var localEntity = await connection.Connection.GetAsync<LocalNote>(noteId);
                // A zero RemoteId or a missing flag means there is nothing remote to fetch.
                if (localEntity.RemoteId == 0L || localEntity.IsMissing)
                {
                    return false;
                }
                var version = await _remoteClientService.TryGetNoteVersionAsync(_signedInUser, localEntity.RemoteId, cancellationToken);
                if (version.HasValue == false)
                {
                    return false;
                }
                // Only a strictly newer remote version allows a download: remote 5 against local 5
                // returns false, and remote 6 returns true.
                if (version.Value <= localEntity.Version)
                {
                    return false;
                }
                return true;
            }
        }

        private async Task<Tuple<long, CardClip>> _DownloadCardClipAsync(IStorageFile downloadedFile, long headVersion, bool checkCompatibility, CancellationToken cancellationToken)
        {
            using (var fileStream = await downloadedFile.OpenStreamForReadAsync())
            using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Read, true))
            {
                // If the version entry is absent or its text does not parse as an integer, the
                // caller's headVersion is kept.
                long version = headVersion;
                if (archive.Entries.Any(entry => String.Equals(entry.FullName, "version", StringComparison.OrdinalIgnoreCase)))
                {
                    var verionEntry = archive.GetEntry("version");
                    using (var verionStream = verionEntry.Open())
                    {
                        using (var reader = new DataReader(verionStream.AsInputStream()))
                        {
                            // The whole entry is loaded, sized by its uncompressed Length, before
                            // being read as one string.
                            var verionLength = await reader.LoadAsync((uint)verionEntry.Length).AsTask(cancellationToken);
                            long v;
                            if (long.TryParse(reader.ReadString(verionLength), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                            {
                                version = v;
                            }
                        }
                    }
                }
                var entry = archive.GetEntry("body");
                using (var bodyStream = entry.Open())
                {
                    CardClip cardClip = await CardClipDeserializer.DeserializeNoteAsync(bodyStream.AsInputStream(), (uint)entry.Length, true, checkCompatibility, cancellationToken);
                    return new Tuple<long, CardClip>(version, cardClip);
                }
            }
        }
    }
}
