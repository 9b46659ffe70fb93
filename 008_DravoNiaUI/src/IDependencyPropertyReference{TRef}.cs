/*
 * Adds a covariant typed Ref getter to IDependencyPropertyReference.
 */
namespace DravoNia.UI
{
    public interface IDependencyPropertyReference<out TRef> : IDependencyPropertyReference
    {
        TRef Ref { get; }
    }
}
