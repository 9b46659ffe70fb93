/*
 * Maps a card view model to its frame view and exposes the panel that hosts the desktop.
 */
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Desktop
{
    public interface IDesktopView
    {
        CardFrameView CardFrameViewFromItem(ICardViewModel item);
        Panel DesktopPanel { get; }
    }
}
