using Windows.UI.Xaml.Controls;

namespace QuataTix
{
    /// <summary>
    /// The app's XAML type info creates it. Its plainest form: an empty page shown in place of the splash screen.
    /// </summary>
    public sealed class ExtendedSplashScreen : Page
    {
    }
}
