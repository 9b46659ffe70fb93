/*
 * Parameterless command contract whose execution is awaited as a Task.
 */
using System.Threading.Tasks;

namespace DravoNia.UI
{
    public interface IAsyncCommand : IStatefulCommand
    {
        bool CanExecute();

        Task ExecuteAsync();
    }
}
