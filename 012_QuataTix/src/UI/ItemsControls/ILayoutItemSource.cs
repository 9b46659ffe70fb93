/*
 * Layout source item carrying a settable integer order.
 */
namespace QuataTix.UI.ItemsControls
{
    public interface ILayoutItemSource
    {
        int Order { get; set; }
    }
}
