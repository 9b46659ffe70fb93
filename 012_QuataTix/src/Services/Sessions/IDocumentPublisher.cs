/*
 * Publishes cards and files to a course named by an explicit remoteCourseId on every call, unlike
 * the ICourseSession counterparts that take no course id. Every method except SendBackCardsAsync
 * returns void; only that one can be awaited and cancelled and reports UploadProgressInfo.
 */
namespace QuataTix.Services.Sessions
{
    using QuataTix.Models.Cards;
    using QuataTix.Models.Publishes;
    using QuataTix.Models.Remote;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;

    public interface IDocumentPublisher : ISignedInToken
    {
        void DistributeCards(long remoteCourseId, IEnumerable<ICard> cards);

		void ShareCards(long remoteCourseId, IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo);

        void ShareCardsWithAll(long remoteCourseId, IEnumerable<ICard> cards);

        void SubmitCards(long remoteCourseId, IEnumerable<ICard> cards);

        /// <summary>
        /// Material-box destinations are plain strings here rather than MaterialBoxFolder objects.
        /// </summary>
        void UploadCardsToMaterialBox(long remoteCourseId, string name, IEnumerable<ICard> cards, string destination);

        void UploadUnusableFilesToMaterialBox(long remoteCourseId, IEnumerable<StorageFile> files, string destination);

		Task SendBackCardsAsync(long remoteCourseId, long documentId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress);
	}
}
