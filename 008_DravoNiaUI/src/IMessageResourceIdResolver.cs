/*
 * Exposes a message identifier string as a read-only property.
 */
namespace DravoNia.UI
{
    public interface IMessageResourceIdResolver
    {
        string MessageId { get; }
    }
}
