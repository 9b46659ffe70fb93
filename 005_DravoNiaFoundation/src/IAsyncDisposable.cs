/*
 * Project-local asynchronous disposal contract whose DisposeAsync returns a Task for the caller to
 * await.
 */
#region

using System.Threading.Tasks;

#endregion

// ReSharper disable InconsistentNaming

namespace DravoNia.Foundation
{
    public interface IAsyncDisposable
    {
        Task DisposeAsync();
    }
}
