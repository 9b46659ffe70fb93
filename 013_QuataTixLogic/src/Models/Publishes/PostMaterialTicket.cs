/*
 * A ticket that posts a card clip under a given name to a destination within a remote course. On
 * success it shows the Code_SavedToMaterialBox string from the resource loader.
 */
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Cards;

namespace QuataTix.Logic.Models.Publishes
{
    public sealed class PostMaterialTicket : Ticket
    {
        /// <summary>
        /// Values are stored as given. The constructor checks none of them, so a null name,
        /// document or destination passes through.
        /// </summary>
        public PostMaterialTicket(long remoteCourseId, string name, CardClip document, string destination)
        {
            Destination = destination;
            RemoteCourseId = remoteCourseId;
            Name = name;
            Document = document;
        }

        public override TicketType TicketType
        {
            get
            {
                return TicketType.PostMaterial;
            }
        }

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            return resourceLoader.GetString("Code_SavedToMaterialBox");
        }

        public long RemoteCourseId { get; private set; }

        public string Name { get; private set; }

        public CardClip Document { get; private set; }

        public string Destination { get; private set; }
    }
}
