/*
 * Supplies a caption and a flag for whether it is suppressed.
 */
namespace QuataTix.UI.ItemsControls
{
    public interface ICaptionHolder
    {
        bool IsCaptionSuppressed { get; }
        string Caption { get; }
    }
}
