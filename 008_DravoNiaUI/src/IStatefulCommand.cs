/*
 * Extends ICommand with one parameterless RaiseCanExecuteChanged method.
 */
using System.Windows.Input;

namespace DravoNia.UI
{
    public interface IStatefulCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
