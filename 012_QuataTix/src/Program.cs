using Windows.UI.Xaml;

namespace QuataTix
{
    /// <summary>
    /// The app's entry point: Windows starts the XAML application with App.
    /// </summary>
    public static class Program
    {
        static void Main(string[] args)
        {
            Application.Start(_ => new App());
        }
    }
}
