/*
 * Two thumbnail sizes, Small and Medium, valued 0 and 1.
 */
namespace DravoNia.UI
{
    public enum ThumbnailSize
    {
        Small,
        Medium
    }
}
