/*
 * Builds serialized screen-sharing command strings for a single fullscreen card or a comparison
 * grid, using ScreenSharingCommandBuilder. The short CreateFullscreenCommand overload takes the
 * client id from ClientConstants and the signed-in user's id as publisher. It uses the document
 * author as delegated presenter and GetDefaultExpiration for expiration, then calls the full
 * overload. Both kinds of command set ready, screen size, anonymity and a document dependency, and
 * they add pointers only when the trajectory buffer is non-empty. One TrajectoryPointerSerializer
 * is shared by every builder this factory creates.
 */
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing.Trajectory;
using System.Collections.Generic;
using System.Linq;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters {
    public sealed class ScreenSharingCommandFactory {
        readonly TrajectoryPointerSerializer _trajectoryPointerSerializer;

        public ScreenSharingCommandFactory() {
            _trajectoryPointerSerializer = new TrajectoryPointerSerializer();
        }

        /// <summary>
        /// Returns 0 when the user's capabilities lack document attachment support and 30
        /// otherwise. The result is handed to the builder as its expiration.
        /// </summary>
        long GetDefaultExpiration(ISignedInUser signedInUser) {
            if (!signedInUser.GetCapabilities().IsDocumentAttachmentSupported) {
                return 0;
            } else {
                return 30;
            }
        }

        public string CreateFullscreenCommand(
            ISignedInUser signedInUser,
            long documentId,
            long documentAuthor,
            bool anonymous,
            int pageIndex,
            CardViewModel currentItem,
            ScreenSharingSyncState syncState,
            TrajectoryPointerBuffer trajectoryPointerBuffer,
            bool isDelegatedOwnershipToAuthor = false,
            IEnumerable<long> documentDependencyOverride = null
            )
        {
            // The documentAuthor argument is passed twice, once as the author and once as the
            // delegated presenter.
            var defaultExpiration = GetDefaultExpiration(signedInUser);
            return CreateFullscreenCommand(
                ClientConstants.ClientId,
                signedInUser.PersonalUser.Id,
                documentId,
                documentAuthor,
                anonymous,
                pageIndex,
                currentItem,
                syncState,
                trajectoryPointerBuffer,
                isDelegatedOwnershipToAuthor,
                documentAuthor,
                documentDependencyOverride,
                defaultExpiration
                );
        }

        public string CreateFullscreenCommand(
            string clientId,
            long publisher,
            long documentId,
            long documentAuthor,
            bool anonymous,
            int pageIndex,
            CardViewModel currentItem,
            ScreenSharingSyncState syncState,
            TrajectoryPointerBuffer trajectoryPointerBuffer,
            bool isDelegating,
            long delegatedPresenter,
            IEnumerable<long> documentDependencyOverride,
            long expiration
            )
        {
            // The card supplies screen size, zoom scale and center, the play-ended flag and
            // current seconds. The play token and user-playing flag come from syncState.
            var screenSize = currentItem.ScreenSize;

            var c = new ScreenSharingCommandBuilder(_trajectoryPointerSerializer, expiration)
            .SetClientId(clientId).SetPublisher(publisher)
            .SetPresenter(isDelegating, delegatedPresenter)
            .SetReady(true)
            .SetScreenSize(screenSize)
            .SetAnonymous(anonymous)
            ;
            var z = currentItem.CurrentZoom;
            c.AddFullscreen()
            .SetDocument(documentId)
            .SetPage(pageIndex)
            .SetAuthor(documentAuthor)
            .SetZoom(z.Scale, z.Center)
            .SetPlayState(syncState.PlayToken, syncState.IsUserPlaying, currentItem.IsPlayEnded)
            .SetCurrentSeconds(currentItem.CurrentSeconds)
            ;

            // A non-null override is used as given, even if it is empty. With null, the dependency
            // is set from documentId alone; for document 42, that is 42.
            if (documentDependencyOverride != null) {
                c.SetDocumentDependency(documentDependencyOverride);
            } else {
                c.SetDocumentDependency(documentId);
            }

            // An empty buffer adds no pointer data to the command.
            if (trajectoryPointerBuffer.Count > 0) {
                c.SetPointer(trajectoryPointerBuffer);
            }

            return c.Stringify();
        }

        public string CreateComparisonCommand(
            ISignedInUser signedInUser,
            bool anonymous,
            DravoNia.UI.Lite.GridLayout layout,
            List<DocumentTagWithOrder> documentsTags,
            TrajectoryPointerBuffer trajectoryPointerBuffer)
        {
            var defaultExpiration = GetDefaultExpiration(signedInUser);

            // The presenter is set as null here. Screen size is taken from the layout's visible
            // bounds rather than from a card.
            var c = new ScreenSharingCommandBuilder(_trajectoryPointerSerializer, defaultExpiration)
            .SetClientId(ClientConstants.ClientId).SetPublisher(signedInUser.PersonalUser.Id)
            .SetPresenterAsNull()
            .SetReady(true)
            .SetScreenSize(DravoNia.Foundation.Math2D.Size(layout.VisibleBounds))
            .SetAnonymous(anonymous)
            ;
            c.AddComparison()
                .SetLayout(layout)
                .SetItems(documentsTags)
                ;
            // Null entries are skipped for dependencies, but SetItems still receives the whole
            // list. This LINQ query is lazy, so documentsTags is read when the sequence is
            // enumerated, not at this line.
            var documentIds = documentsTags.Where(entry => entry != null).Select(entry => entry.DocumentPageTag.Id);
            c.SetDocumentDependency(documentIds);

            if (trajectoryPointerBuffer.Count > 0) {
                c.SetPointer(trajectoryPointerBuffer);
            }

            return c.Stringify();
        }
    }
}
