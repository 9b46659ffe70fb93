/*
 * Command contract taking a TParameter, checked by CanExecute and awaited through ExecuteAsync.
 */
using System.Threading.Tasks;

namespace DravoNia.UI
{
    public interface IAsyncCommand<in TParameter> : IStatefulCommand
    {
        bool CanExecute(TParameter parameter);

        Task ExecuteAsync(TParameter parameter);
    }
}
