/*
 * Declares creation of a TemporaryFile by extension, adding only that one method to
 * ISignedInToken.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Infrastructure;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Sessions
{
    public interface IUserTemporaryFileFactory : ISignedInToken
    {
        Task<TemporaryFile> CreateUserTemporaryFileAsync(
            string extension, 
            CancellationToken cancellationToken
            );
    }
}
