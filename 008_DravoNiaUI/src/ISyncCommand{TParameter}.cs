/*
 * Synchronous command contract whose CanExecute and Execute take a contravariant TParameter.
 */
namespace DravoNia.UI
{
    public interface ISyncCommand<in TParameter> : IStatefulCommand
    {
        bool CanExecute(TParameter parameter);

        void Execute(TParameter parameter);
    }
}
