/*
 * A single-method contract that creates a user TemporaryFile for an extension, and it also
 * requires ISignedInToken.
 */
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.Services.Sessions
{
    public interface IUserTemporaryFileFactory : ISignedInToken
    {
        Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken);
    }
}
