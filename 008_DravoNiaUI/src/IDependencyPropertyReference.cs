/*
 * Exposes the IsSubsctibing flag and a DependencyPropertyChangedEventHandler event named
 * PropertyChanged.
 */
using Windows.UI.Xaml;

namespace DravoNia.UI
{
    public interface IDependencyPropertyReference
    {
        bool IsSubsctibing { get; }
        event DependencyPropertyChangedEventHandler PropertyChanged;
    }
}
