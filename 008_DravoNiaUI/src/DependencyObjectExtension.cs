/*
 * Clears a dependency property's local value on any DependencyObject, logging any exception as a
 * warning instead of letting it propagate.
 */
using DravoNia.Logging;
using Windows.UI.Xaml;

namespace DravoNia.UI
{
    public static class DependencyObjectExtension
    {
        public static void SafeClearValue(this DependencyObject d, DependencyProperty p)
        {
            try
            {
                d.ClearValue(p);
            }
            catch (System.Exception ex)
            {
                Log.Warn(ex);
            }
        }
    }
}
