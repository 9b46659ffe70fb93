/*
 * Copies one stored note file onto another note id: the source file is fetched from the local data
 * repository and handed to the shared rewrite helper, which saves the result under the destination
 * id.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Local.Entities;
using QuataTix.Serializing;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Services.Sessions
{
	partial class UserContext
	{
		public async Task PullBackupAndSaveNoteAsync(
			Guid srcNoteId, Guid dstNoteId, CancellationToken cancellationToken)
		{
			var srcFile = await this._localDataRepository.GetNoteFileAsync(srcNoteId, cancellationToken);
			// Compatibility is not checked on this path, and completion means the destination note
			// file has been saved.
			await this.ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(srcFile, dstNoteId, cancellationToken);
		}
	}
}
