/*
 * Holds a background color, an icon path markup string, a DXPathLayout, and the icon's fill color,
 * stroke color and IconStrokeTchikness float, each copied by the constructor into a get-only
 * property.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Media = Windows.UI.Xaml.Media;
using Composition = Windows.UI.Composition;
using M = System.Runtime.InteropServices;
using D3D = Windows.Graphics.DirectX.Direct3D11;
using DravoNia.UI;
using DravoNia.Logging;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    public sealed class PlaceholderIcon
    {
        /// <summary>
        /// Nothing is validated or parsed here: the markup is kept as plain text, and the
        /// ionPathLayout argument is stored in IonPathLayout.
        /// </summary>
        public PlaceholderIcon(Windows.UI.Color backgroundColor, string iconPathMarkup, DXPathLayout ionPathLayout, Windows.UI.Color iconFillColor, Windows.UI.Color iconStrokeColor, float iconStrokeTchikness)
        {
            BackgroundColor = backgroundColor;
            IconPathMarkup = iconPathMarkup;
            IonPathLayout = ionPathLayout;
            IconFillColor = iconFillColor;
            IconStrokeColor = iconStrokeColor;
            IconStrokeTchikness = iconStrokeTchikness;
        }

        public Windows.UI.Color BackgroundColor { get; }
        public string IconPathMarkup { get; }
        public DXPathLayout IonPathLayout { get; }
        public Windows.UI.Color IconFillColor { get; }
        public Windows.UI.Color IconStrokeColor { get; }
        public float IconStrokeTchikness { get; }
    }
}
