/*
 * Yields a PdfPageCard for a uint page index and reports a uint PageCount. Of its two commits,
 * only the one that also starts a new transaction takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Cards;

namespace QuataTix.Services.Sessions.Dispensers
{
    public interface IPdfPageCardDispenser : IAsyncDisposable
    {
        uint PageCount { get; }

        Task<PdfPageCard> PayoutAsync(uint pageIndex, CancellationToken cancellationToken);

        Task CommitAsync();

        Task CommitAndNewTransactionAsync(CancellationToken cancellationToken);
    }
}
