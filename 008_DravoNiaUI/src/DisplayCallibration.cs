/*
 * Converts physical millimetres to pixels and reads the current view's display scale factor.
 */
using System;
using Windows.Graphics.Display;

namespace DravoNia.UI
{
    public static class DisplayCallibration
    {
        public static double MillimetersToPixels(uint millimeters, double dotPerInch)
        {
            // There are 25.4 mm per inch, so 254 mm at 96 dpi is 10 inches, which gives 960
            // pixels.
            var inch = millimeters / 25.4;
            return inch * dotPerInch;
        }

        public static double MillimetersToPixels(uint physicalMillimeters)
        {
            var displayInformation = DisplayInformation.GetForCurrentView();
            return MillimetersToPixels(physicalMillimeters, displayInformation.LogicalDpi);
        }

        #region Phisical Attribute

        public static double ResolutionScale
        {
            get
            {
                // 解像度と実表示の比。
                var displayInformation = DisplayInformation.GetForCurrentView();
                // The enum value is a percentage, so 150 becomes 1.5; anything below 100 is raised
                // to 1.0.
                return System.Math.Max(1.0, (int)displayInformation.ResolutionScale / 100.0);
            }
        }

        #endregion
    }
}
