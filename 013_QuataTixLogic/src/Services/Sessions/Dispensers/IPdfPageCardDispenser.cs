/*
 * Declares an asynchronously disposable source that hands out one PdfPageCard per uint page index,
 * with a page count and two commit calls.
 */
using QuataTix.Logic.Models.Cards;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public interface IPdfPageCardDispenser : IAsyncDisposable
    {
        uint PageCount { get; }

        Task<PdfPageCard> PayoutAsync(uint pageIndex, CancellationToken cancellationToken);

        Task CommitAsync();

        Task CommitAndNewTransactionAsync(CancellationToken cancellationToken);
    }
}
