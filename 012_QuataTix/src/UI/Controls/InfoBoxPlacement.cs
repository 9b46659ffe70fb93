/*
 * Chooses whether an info box sits at the top or bottom; Top is the default.
 */
using QuataTix.ViewModels.Common;
using Windows.UI.Xaml;

namespace QuataTix.UI.Controls
{
    public enum InfoBoxPlacement
    {
        Top,
        Bottom
    }
}
