/*
 * Read-only bool contract for view models that expose one Value.
 */
namespace DravoNia.UI
{
    public interface IBooleanViewModel
    {
        bool Value { get; }
    }
}
