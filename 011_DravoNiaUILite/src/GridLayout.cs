/*
 * An immutable value holder: the constructor stores a GridSize, a panel Size and a visible-bounds
 * Rect in readonly fields, and each is exposed through a get-only property.
 */
using Windows.Foundation;

namespace DravoNia.UI.Lite
{
    public sealed class GridLayout
    {
        readonly Size _panelSize;
        public Size PanelSize { get { return _panelSize; } }
        readonly GridSize _gridSize;
        public GridSize GridSize { get { return _gridSize; } }
        readonly Rect _visibleBounds;
        public Rect VisibleBounds { get { return _visibleBounds; } }


        public GridLayout(GridSize gridSize, Size panelSize, Rect visibleBounds)
        {
            _gridSize = gridSize;
            _panelSize = panelSize;
            _visibleBounds = visibleBounds;
        }
    }
}
