// Stands in for Microsoft.Xaml.Interactivity.IBehavior (XAML Behaviors SDK, not served).
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    /// <summary>
    /// Something that attaches to one element and can be detached from it again.
    /// </summary>
    public interface IBehavior
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject associatedObject);

        void Detach();
    }
}
