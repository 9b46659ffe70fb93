/*
 * Describes a card as a node whose generic argument is this same interface, exposing its node
 * state, entrance effect and spot, position, content and view sizes, desktop area and label.
 * Position has a setter and also a separate method, SetPositionWithoutNotification, for changing
 * it.
 */
using Windows.Foundation;
using DravoNia.Series;

namespace DravoNia.UI.Desktop
{
    public interface ICardViewModel : INode<ICardViewModel>
    {
        NodeState State { get; }

        CardEntranceTransition EntranceTransition { get; set; }
        string EntranceSpot { get; set; }
        Point EntrancePoint { get; set; }
        Point Position { get; set; }
        void SetPositionWithoutNotification(Point position);

        Size ContentSize { get; }

        double DesktopArea { get; }
        bool DisplayLabel { get; }
        string Label { get; }

        bool SuspendViewportAdjusting { get; }

        Size ViewSize { get; set; }
    }
}
