/*
 * Exposes a single read-only IsManipulationHandled flag.
 */
namespace DravoNia.UI
{
    public interface IManipulationOverride
    {
        bool IsManipulationHandled { get; }
    }
}
