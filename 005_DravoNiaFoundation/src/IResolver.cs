/*
 * A covariant contract whose Resolve call returns an instance of T.
 */
#region


#endregion

namespace DravoNia.Foundation
{
    public interface IResolver<out T>
    {
        T Resolve();
    }
}
