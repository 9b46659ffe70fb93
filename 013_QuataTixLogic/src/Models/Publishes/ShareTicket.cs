/*
 * A ticket that shares a card clip within a remote course with the recipient named by SendTo, and
 * picks its success text from that recipient.
 */
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Cards;
using System;

namespace QuataTix.Logic.Models.Publishes
{
    public sealed class ShareTicket : Ticket
    {
        public ShareTicket(long remoteCourseId, CardClip document, string sendTo)
        {
            RemoteCourseId = remoteCourseId;
            Document = document;
            SendTo = sendTo;
        }

        public override TicketType TicketType
        {
            get
            {
                return TicketType.Share;
            }
        }

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            // Only the exact, case-sensitive string "all" selects Code_SentToAll. Any other value,
            // including null or "All", gets Code_Sent.
            if (String.Equals(SendTo, "all"))
            {
                return resourceLoader.GetString("Code_SentToAll");
            }

            return resourceLoader.GetString("Code_Sent");
        }

        public long RemoteCourseId { get; private set; }

        public CardClip Document { get; private set; }

        public string SendTo { get; private set; }
    }
}
