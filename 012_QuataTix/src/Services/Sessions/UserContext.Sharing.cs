/*
 * Explicitly implements the temporary file factory by forwarding each request to the local data
 * repository, so callers through the interface get files from the same source that the note
 * rewrite helper uses.
 */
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
	partial class UserContext : ISignedInToken, IUserContext, IUserTemporaryFileFactory
	{
		Task<TemporaryFile> IUserTemporaryFileFactory.CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
		{
			return this._localDataRepository.CreateUserTemporaryFileAsync(extension, cancellationToken);
		}
	}
}
