/*
 * A Ticket of type Distribute that carries a card clip and a remote course id. On success it
 * reports the resource string under Code_SentToAll.
 */
using QuataTix.Models.Cards;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Publishes
{
    public sealed class DistributeTicket : Ticket
    {
        public DistributeTicket(long remoteCourseId, CardClip document)
        {
            RemoteCourseId = remoteCourseId;
            Document = document;
        }

        public override TicketType TicketType => TicketType.Distribute;

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            return resourceLoader.GetString("Code_SentToAll");
        }

        public long RemoteCourseId { get; }

        public CardClip Document { get; }
    }
}
