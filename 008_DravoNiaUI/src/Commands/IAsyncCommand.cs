/*
 * Command contracts whose execution returns a Task, in parameterless and typed forms, adding typed
 * CanExecute and ExecuteAsync to ICommand.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace DravoNia.UI.Commands
{
    public interface IAsyncCommand : IStatefulCommand, ICommand
    {
        bool CanExecute();

        Task ExecuteAsync();
    }

    public interface IAsyncCommand<in TParameter> : IStatefulCommand, ICommand
    {
        bool CanExecute(TParameter parameter);

        Task ExecuteAsync(TParameter parameter);
    }
}
