/*
 * Maps items to integer order positions and back, raising OrderChanged for ordering changes.
 */
using System;

namespace QuataTix.UI.ItemsControls
{
    public interface IGridLayoutViewOrderResolver
    {
        int GetItemOrder(object item);
        object GetItemAt(int order);

        event EventHandler OrderChanged;
    }
}
