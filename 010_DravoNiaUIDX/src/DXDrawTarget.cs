/*
 * Names the two ink layers that drawing operations can target: content and annotation.
 */
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.DX
{
    public enum DXDrawTarget
    {
        Content = 0,
        Annotation = 1,
    }
}
