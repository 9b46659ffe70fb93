using QuataTix.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Models.Cards.Contents
{
    /// <summary>
    /// Represents content to display.
    /// </summary>
    public interface IContent : IAssetHolder 
    {
        /// <summary>
        /// Gets assumeable content size in accordance with current parameter values.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Makes duplicated content.
        /// </summary>
        /// <returns>Cloned content.</returns>
        IContent Clone();
    }
}
