/*
 * A PostMaterial ticket that holds what is needed to save a card clip into a material box: the
 * remote course id, a name, the clip and a destination string. Its success message is the resource
 * under Code_SavedToMaterialBox.
 */
using QuataTix.Models.Cards;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Publishes
{
    public sealed class PostMaterialTicket : Ticket
    {
        public PostMaterialTicket(long remoteCourseId, string name, CardClip document, string destination)
        {
            Destination = destination;
            RemoteCourseId = remoteCourseId;
            Name = name;
            Document = document;
        }

        public override TicketType TicketType => TicketType.PostMaterial;

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            return resourceLoader.GetString("Code_SavedToMaterialBox");
        }

        public long RemoteCourseId { get; }

        public string Name { get; }

        public CardClip Document { get; }

        public string Destination { get; }
    }
}
