using System.Collections.Generic;

namespace QuataTix.Models.Assets
{
    /// <summary>
    /// Represents context with global assets.
    /// </summary>
    public interface IAssetHolder
    {
        /// <summary>
        /// Gets all assets.
        /// </summary>
        IEnumerable<AssetFile> Assets { get; }
    }
}
