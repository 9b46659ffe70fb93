// Stands in for Microsoft.Xaml.Interactivity.ActionCollection (XAML Behaviors SDK, not served).
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    /// <summary>
    /// The actions a trigger behavior runs; a plain collection of them.
    /// </summary>
    public sealed class ActionCollection : DependencyObjectCollection
    {
    }
}
