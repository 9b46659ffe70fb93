using Windows.UI.Xaml;

namespace DravoNia.UI
{
    /// <summary>
    ///     Can add nothing else to ResouceDictionary.  You must addin DummyObject.
    /// </summary>
    public sealed class DummyObject : DependencyObject
    {
    }
}
