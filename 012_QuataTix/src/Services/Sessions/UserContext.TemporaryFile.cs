/*
 * Supplies UserContext with a private helper that asks the local data repository for a per-user
 * temporary file to hold a thumbnail, with cancellation support.
 */
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNia.Foundation;
using DravoNia.UI;

using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;


namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
	{
		#region Private Methods

		private async Task<TemporaryFile> CreateThumbnailTemporaryFileAsync( string thumbnailExtension, CancellationToken cancellationToken )
		{
			// The extension and token pass through unchanged, so any file naming or validation
			// happens in the repository call.
			return await _localDataRepository.CreateUserTemporaryFileAsync( thumbnailExtension, cancellationToken );
		}




		#endregion
	}
}
