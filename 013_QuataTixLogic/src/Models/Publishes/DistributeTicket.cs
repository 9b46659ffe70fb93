/*
 * A ticket that distributes a card clip to a remote course. On success it shows the Code_SentToAll
 * string, the same text ShareTicket shows when sending to "all".
 */
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Cards;

namespace QuataTix.Logic.Models.Publishes
{
    public sealed class DistributeTicket : Ticket
    {
        /// <summary>
        /// Both values are stored as given; the constructor checks neither of them.
        /// </summary>
        public DistributeTicket(long remoteCourseId, CardClip document)
        {
            RemoteCourseId = remoteCourseId;
            Document = document;
        }

        public override TicketType TicketType
        {
            get
            {
                return TicketType.Distribute;
            }
        }

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            return resourceLoader.GetString("Code_SentToAll");
        }

        public long RemoteCourseId { get; private set; }

        public CardClip Document { get; private set; }
    }
}
