using Windows.UI.Xaml.Controls;

namespace QuataTix
{
    /// <summary>
    /// Not in the first commit; the app's XAML type info creates it. Its plainest form: an empty page shown in place of the splash screen.
    /// </summary>
    public sealed class ExtendedSplashScreen : Page
    {
    }
}
