/*
 * Read-only contract for anything that exposes a string Text.
 */
namespace DravoNia.UI
{
    public interface ITextHolder
    {
        string Text { get; }
    }
}
