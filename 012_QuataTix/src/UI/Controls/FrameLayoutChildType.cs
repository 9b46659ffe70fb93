/*
 * Two values: Content is 0 and the default, and Background is 1.
 */
namespace QuataTix.UI.Controls
{
    public enum FrameLayoutChildType
    {
        Content = 0,
        Background
    }
}
