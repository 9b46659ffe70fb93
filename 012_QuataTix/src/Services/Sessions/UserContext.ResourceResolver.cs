/*
 * Rewrites a note file by deserializing the source stream into a note and serializing it into a
 * user temporary zip file, which is then saved under the destination id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
	partial class UserContext : IResourceResolver, IDocumentResolver, IDocumentPublisher
	{

		private async Task ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(
			StorageFile srcFile, Guid dstNoteId, CancellationToken cancellationToken)
		{
			TemporaryFile tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
			try
			{
				using (var source = await srcFile.OpenReadAsync())
				using (var dest = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
				{
					// With compatibility checking off, the note is deserialized even where a check
					// would apply; the whole stream length is passed as the size.
					var note = await QuataTix.Serializing.CardClipDeserializer.DeserializeNoteAsync(
						source, (uint)source.Size, isDownloaded: false, checkCompatibility: false, cancellationToken: cancellationToken);
					await QuataTix.Serializing.CardClipSerializer.SerializeNoteAsync(note, dest, isUploading: false, cancellationToken: cancellationToken);
					// Flushing before the using blocks close means the saved file holds all
					// serialized content.
					await dest.FlushAsync().AsTask(cancellationToken);
				}

				await this._localDataRepository.SaveNoteFileAsync(dstNoteId, tempFile.Ref, cancellationToken);
				// Detach runs only after the save succeeds; if any step throws, the temp file is
				// disposed while still attached.
				tempFile.Detach();
			}
			finally
			{
				await tempFile.DisposeAsync();
			}
		}
	}
}
