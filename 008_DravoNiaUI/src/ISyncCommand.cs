/*
 * Parameterless synchronous command contract with its own CanExecute and Execute overloads.
 */
namespace DravoNia.UI
{
    public interface ISyncCommand : IStatefulCommand
    {
        bool CanExecute();

        void Execute();
    }
}
