/*
 * Read-only view of a string and whether it has a value.
 */
namespace DravoNia.UI
{
    public interface IStringViewModel
    {
        bool HasValue { get; }

        string Value { get; }
    }
}
