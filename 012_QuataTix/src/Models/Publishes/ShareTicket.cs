/*
 * A Share ticket that carries a card clip, a remote course id and a SendTo target whose value
 * picks the success message.
 */
using System;
using System.Text;
using QuataTix.Models.Cards;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Publishes
{
    public sealed class ShareTicket : Ticket
    {
        public ShareTicket(long remoteCourseId, CardClip document, string sendTo)
        {
            RemoteCourseId = remoteCourseId;
            Document = document;
            SendTo = sendTo;
        }

        public override TicketType TicketType => TicketType.Share;

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            // string.Equals with two strings is ordinal and case-sensitive, so only exactly all
            // gets Code_SentToAll. All, or a null SendTo, falls through to Code_Sent.
            if (string.Equals(SendTo, "all"))
            {
                return resourceLoader.GetString("Code_SentToAll");
            }
            return resourceLoader.GetString("Code_Sent");
        }

        public long RemoteCourseId { get; }

        public CardClip Document { get; }

        public string SendTo { get; }
    }
}
