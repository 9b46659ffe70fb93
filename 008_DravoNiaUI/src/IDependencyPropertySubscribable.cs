/*
 * Two-call contract: Subscribe takes a XAML BindingBase, and Unsubscribe takes nothing.
 */
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public interface IDependencyPropertySubscribable
    {
        void Subscribe(BindingBase binding);

        void Unsubscribe();
    }
}
