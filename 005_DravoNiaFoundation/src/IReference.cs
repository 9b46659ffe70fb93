/*
 * A covariant, read-only holder that exposes one value of type TValue.
 */
#region
using Windows.UI.Xaml;
#endregion

namespace DravoNia.Foundation
{
    public interface IReference<out TValue>
    {
        TValue Value { get; }
    }
}
