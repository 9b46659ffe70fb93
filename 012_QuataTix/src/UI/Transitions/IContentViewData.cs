/*
 * Exposes the content size used by transitions.
 */
using Windows.Foundation;

namespace QuataTix.UI.Transitions
{
    public interface IContentViewData
    {
        Size ContentSize { get; }
    }
}
