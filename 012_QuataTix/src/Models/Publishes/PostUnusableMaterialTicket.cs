/*
 * A PostUnusableMaterial ticket that carries a storage file instead of a card clip, along with a
 * remote course id and a destination. It reports Code_SavedToMaterialBox on success.
 */
using Windows.Storage;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Publishes
{
    public sealed class PostUnusableMaterialTicket : Ticket
    {
        public PostUnusableMaterialTicket(long remoteCourseId, IStorageFile file, string destination)
        {
            RemoteCourseId = remoteCourseId;
            File = file;
            Destination = destination;
        }

        public override TicketType TicketType => TicketType.PostUnusableMaterial;

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            return resourceLoader.GetString("Code_SavedToMaterialBox");
        }

        public long RemoteCourseId { get; }

        /// <summary>
        /// Name has no field of its own; it reads File.Name each time.
        /// </summary>
        public string Name => File.Name;

        public IStorageFile File { get; }

        public string Destination { get; }
    }
}
