/*
 * None is explicitly 0 and the default; Stretch is 1 and Scaling 2.
 */
namespace QuataTix.UI.Controls
{
    public enum FlexViewboxMode
    {
        None = 0,
        Stretch,
        Scaling
    }
}
