/*
 * Stores a CardClip as a zip archive with a single entry named "body" that holds the serialized
 * clip, and reads such an archive back. RecreateClipToTempFromStorageFile writes the clip into a
 * new user temporary file from the local data repository. ReadClipAsync opens a storage file,
 * deserializes its body entry and then runs asset synchronization on the clip before returning it.
 * Both methods use the same entry name, so a file written by one can be read by the other.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Serializing;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Globalization.Fonts;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using DravoNiaDX;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IDocumentResolver, IDocumentPublisher, IResourceResolver, IAssetResolver, ISignedInToken, IUserTemporaryFileFactory, IUserContext, IAsyncDisposable
    {
        private async Task<TemporaryFile> RecreateClipToTempFromStorageFile(CardClip clip, CancellationToken cancellationToken)
        {
            return await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(".lnfrompub", cancellationToken))
                .ProcessWithDetachableAsync(async tempDocument =>
                {
                    // The archive is created over the temp file's stream, and disposing it at the
                    // end of this block finishes the zip file, so the body entry has to be
                    // complete and closed before then.
                    using (var documentStream = await tempDocument.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    using (var documentArchive = new ZipArchive(documentStream.AsStreamForWrite(), ZipArchiveMode.Create))
                    {
                        var documentEntry = documentArchive.CreateEntry("body");
                        using (var documentBodyStream = documentEntry.Open())
                        {
                            await CardClipSerializer.SerializeDocumentAsync(clip, documentBodyStream.AsOutputStream(),
                                cancellationToken);
                            // Flushing before the entry stream is disposed pushes any bytes still
                            // held in the stream wrappers into the entry.
                            await documentBodyStream.FlushAsync(cancellationToken);
                        }
                    }

                    return tempDocument.Detach();
                });
        }

        private async Task<CardClip> ReadClipAsync(IStorageFile documentFile, CancellationToken cancellationToken)
        {
            using (var documentStream = await documentFile.OpenReadAsync())
            using (var documentArchive = new ZipArchive(documentStream.AsStreamForRead(), ZipArchiveMode.Read, true))
            {
                var documentEntry = documentArchive.GetEntry("body");
                using (var documentBodyStream = documentEntry.Open())
                {
                    // The entry's uncompressed length is passed to the deserializer as the body
                    // size.
                    var clip = await CardClipDeserializer.DeserializeDocumentAsync(
                        documentBodyStream.AsInputStream(),
                        (uint)documentEntry.Length,
                        true,
                        cancellationToken);
                    await this.SynchronizeAssetInClipAsync(clip, cancellationToken);
                    return clip;
                }
            }
        }
    }
}
