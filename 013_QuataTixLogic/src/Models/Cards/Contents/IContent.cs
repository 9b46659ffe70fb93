using QuataTix.Logic.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Contents
{
  /// <summary>
  /// Represents a feature of the Content containd in a Card.
  /// </summary>
  public interface IContent : IAssetHolder
  {
    /// <summary>
    /// Gets the size of the Content.
    /// </summary>
    Size Size { get; }

    /// <summary>
    /// Create a deep clone of the Content.
    /// </summary>
    /// <returns>A deep clone of the Content.</returns>
    IContent Clone();
  }
}
