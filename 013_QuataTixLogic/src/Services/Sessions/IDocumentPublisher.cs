/*
 * Sends cards within a course by distribution, by sharing to chosen users or to all, by submission
 * and by upload to the material box; each method takes the course id explicitly. Only
 * ImmediateShareCardsAsync returns a task, with cancellation and UploadProgressInfo progress; the
 * others return void. ICourseSession has members of the same names without the course id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    public interface IDocumentPublisher : ISignedInToken
    {
        void DistributeCards(long remoteCourseId, IEnumerable<ICard> cards);
        void ShareCards(long remoteCourseId, IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo);
        void ShareCardsWithAll(long remoteCourseId, IEnumerable<ICard> cards);
        void SubmitCards(long remoteCourseId, IEnumerable<ICard> cards);
        void UploadCardsToMaterialBox(long remoteCourseId, string name, IEnumerable<ICard> cards, string destination);
        Task ImmediateShareCardsAsync(long remoteCourseId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, System.IProgress<UploadProgressInfo> progress);

    }
}
