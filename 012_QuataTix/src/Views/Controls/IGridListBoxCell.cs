/*
 * Grid placement of a list box cell: start row and column, each with its span.
 */
using Windows.UI.Xaml;

namespace QuataTix.Views.Controls
{
    public interface IGridListBoxCell
    {
        int Row { get; }

        int RowSpan { get; }

        int Column { get; }

        int ColumnSpan { get; }
    }
}
