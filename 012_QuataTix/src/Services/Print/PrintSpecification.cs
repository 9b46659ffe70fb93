/*
 * Computes pixel dimensions for rendering a printed page's imageable area at the printer's DPI,
 * capped at 300, and passes them to Math2D.Resize with 2048.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.Graphics.Printing;
using DravoNia.Foundation;

namespace QuataTix.Services.Print
{
    public static class PrintSpecification
    {
        public static Size GetImageRenderSize(PrintPageDescription desc)
        {
            // Dividing by 96 turns the imageable size into inches.
            double pageWidth = desc.ImageableRect.Width / 96d;
            double pageHeight = desc.ImageableRect.Height / 96d;

            uint dpi = Math.Max(desc.DpiX, desc.DpiY);
            if (300d > dpi)
            {
                return Math2D.Resize(pageWidth * dpi, pageHeight * dpi,
                    2048d);
            }
            else
            {
                return Math2D.Resize(pageWidth * 300d, pageHeight * 300d,
                    2048d);
            }
        }
    }
}
