/*
 * Computes the on-screen keyboard height from an input pane visibility event. When the OS version
 * is known and is 10 or later, it adds a fixed 75 to the occluded height; otherwise it returns
 * that height unchanged.
 */
using Windows.UI.ViewManagement;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public static class InputPaneUtils
    {
        public static double GetInputPaneHeight(InputPaneVisibilityEventArgs args)
        {
            var systemVersion = OSVersion.TryGetOSVersion();
            if (systemVersion != null && systemVersion.Major >= 10)
            {
                return args.OccludedRect.Height + 75;
            }
            return args.OccludedRect.Height;
        }
    }
}
