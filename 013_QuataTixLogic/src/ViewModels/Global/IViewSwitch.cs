/*
 * Pairs a progress ProcessState with a visibility BooleanViewModel, both exposed read-only.
 */
using DravoNia.Foundation;
using DravoNia.UI;
 
namespace QuataTix.Logic.ViewModels.Global
{
    public interface IViewSwitch
    {
        ProcessState ShowProgressState { get; }
 
        BooleanViewModel IsVisibleControl { get; }
    }
}
