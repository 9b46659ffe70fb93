using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Gadgets
{
    /// <summary>
    /// Represents a part added to a card, such as its title, drawing or sound.
    /// </summary>
    public interface IGadget : IAssetHolder
    {
    }
}
