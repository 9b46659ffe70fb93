/*
 * Picks which drawn layer an operation applies to: content or annotation.
 */
namespace QuataTix.UI.DX
{
    public enum DXDrawTarget
    {
        Content,
        Annotation
    }
}
