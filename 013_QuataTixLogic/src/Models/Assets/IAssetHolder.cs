using System.Collections.Generic;

namespace QuataTix.Logic.Models.Assets
{
  /// <summary>
  /// Represents a feature which has assets (Image, Video, PDF, Audio).
  /// </summary>
  public interface IAssetHolder
  {
    /// <summary>
    /// Gets the enumerable object of the asset files included in the entity.
    /// </summary>
    IEnumerable<AssetFile> Assets { get; }
  }
}
