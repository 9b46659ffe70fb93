/*
 * Content is 0 and the default; LeftButton is 1, RightButton 2 and Fill 3.
 */
namespace QuataTix.UI.Controls
{
    public enum HeaderPart
    {
        Content = 0,
        LeftButton,
        RightButton,
        Fill
    }
}
