using Windows.Foundation;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// One source item of a GridLayoutView: its data, its grid order, the cell and content rects
    /// of its last layout, whether it is in the viewport, and its container while it has one.
    /// </summary>
    public sealed class GridLayoutItem
    {
        public GridLayoutItem(object data)
        {
            Data = data;
        }

        public object Data { get; }

        public int Order { get; set; }

        public Rect CellRect { get; set; }

        public Rect ContentRect { get; set; }

        public bool IsVisible { get; set; }

        public GridLayoutViewItem Container { get; set; }
    }
}
