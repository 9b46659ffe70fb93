/*
 * Accepts a background either as a plain color or as a solid brush.
 */
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.ViewModels.Cards
{
    public interface IBackgroundHolder
    {
        void SetBackcolor(Color color);
        void SetBackground(SolidColorBrush brush);
    }
}
