/*
 * Declares change notification shared by command contracts, and synchronous commands in
 * parameterless and typed forms that add typed CanExecute and Execute to ICommand.
 */
using System.Windows.Input;

namespace DravoNia.UI.Commands
{
    public interface IStatefulCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public interface ISyncCommand : IStatefulCommand, ICommand
    {
        bool CanExecute();

        void Execute();
    }

    public interface ISyncCommand<in TParameter> : IStatefulCommand, ICommand
    {
        bool CanExecute(TParameter parameter);

        void Execute(TParameter parameter);
    }
}
