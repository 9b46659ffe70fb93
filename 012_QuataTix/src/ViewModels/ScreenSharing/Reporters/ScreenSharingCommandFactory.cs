/*
 * Builds serialized screen-sharing command strings, either a fullscreen view of one document page
 * or a grid comparison of several. Each method sets client, publisher, presenter and screen
 * details on a ScreenSharingCommandBuilder, then adds one view section and the documents it
 * depends on. Pointer trails are attached only when some are buffered, and the builder's string is
 * returned. One TrajectoryPointerSerializer is created per factory and shared by every builder it
 * makes.
 */
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote.ScreenSharing;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing.Trajectory;
using Windows.Foundation;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public sealed class ScreenSharingCommandFactory
    {
        private readonly TrajectoryPointerSerializer _trajectoryPointerSerializer;

        public ScreenSharingCommandFactory()
        {
            _trajectoryPointerSerializer = new TrajectoryPointerSerializer();
        }

        private long GetDefaultExpiration(ISignedInUser signedInUser)
        {
            // Expiration is 30 when the user's capabilities support document attachments and 0
            // otherwise.
            return signedInUser.GetCapabilities().IsDocumentAttachmentSupported ? 30L : 0L;
        }

        public string CreateFullscreenCommand(ISignedInUser signedInUser, long documentId, long documentAuthor, bool anonymous, int pageIndex, CardViewModel currentItem, ScreenSharingSyncState syncState, TrajectoryPointerBuffer trajectoryPointerBuffer, bool isDelegatedOwnershipToAuthor = false, IEnumerable<long> documentDependencyOverride = null)
        {
            var expiration = GetDefaultExpiration(signedInUser);
            // Client and device both use ClientConstants.ClientId, and the signed-in user's
            // personal id is the publisher. The document author is passed as the delegated
            // presenter, with isDelegatedOwnershipToAuthor as the delegation flag.
            return CreateFullscreenCommand(ClientConstants.ClientId, signedInUser.PersonalUser.Id, documentId, documentAuthor, anonymous, pageIndex, currentItem, syncState, trajectoryPointerBuffer, isDelegatedOwnershipToAuthor, documentAuthor, documentDependencyOverride, expiration);
        }

        public string CreateFullscreenCommand(string clientId, long publisher, long documentId, long documentAuthor, bool anonymous, int pageIndex, CardViewModel currentItem, ScreenSharingSyncState syncState, TrajectoryPointerBuffer trajectoryPointerBuffer, bool isDelegating, long delegatedPresenter, IEnumerable<long> documentDependencyOverride, long expiration)
        {
            // Screen size, zoom, the play-ended flag and the playback position come from the card.
            // The play token and whether the user is playing come from syncState.
            var screenSize = currentItem.ScreenSize;

            var builder = new ScreenSharingCommandBuilder(_trajectoryPointerSerializer, expiration)
                .SetClientId(clientId)
                .SetDeviceId(clientId)
                .SetPublisher(publisher)
                .SetPresenter(isDelegating, delegatedPresenter)
                .SetReady(true)
                .SetScreenSize(screenSize)
                .SetAnonymous(anonymous);

            var zoom = currentItem.CurrentZoom;
            builder.AddFullscreen()
                .SetDocument(documentId)
                .SetPage(pageIndex)
                .SetAuthor(documentAuthor)
                .SetZoom(zoom.Scale, zoom.Center)
                .SetPlayState(syncState.PlayToken, syncState.IsUserPlaying, currentItem.IsPlayEnded)
                .SetCurrentSeconds(currentItem.CurrentSeconds);

            // A non-null override list replaces the single document id as the dependency set.
            if (documentDependencyOverride != null)
            {
                builder.SetDocumentDependency(documentDependencyOverride);
            }
            else
            {
                builder.SetDocumentDependency(documentId);
            }

            // trajectoryPointerBuffer must not be null, since Count is read. An empty buffer adds
            // no pointer section.
            if (trajectoryPointerBuffer.Count > 0)
            {
                builder.SetPointer(trajectoryPointerBuffer);
            }

            return builder.Stringify();
        }

        public string CreateComparisonCommand(ISignedInUser signedInUser, bool anonymous, GridLayout layout, List<DocumentTagWithOrder> documentsTags, TrajectoryPointerBuffer trajectoryPointerBuffer)
        {
            var expiration = GetDefaultExpiration(signedInUser);

            // Comparison commands set the presenter to null and take their screen size from the
            // layout's visible bounds.
            var builder = new ScreenSharingCommandBuilder(_trajectoryPointerSerializer, expiration)
                .SetClientId(ClientConstants.ClientId)
                .SetDeviceId(ClientConstants.ClientId)
                .SetPublisher(signedInUser.PersonalUser.Id)
                .SetPresenterAsNull()
                .SetReady(true)
                .SetScreenSize(Math2D.Size(layout.VisibleBounds))
                .SetAnonymous(anonymous);

            builder.AddComparison()
                .SetLayout(layout)
                .SetItems(documentsTags);

            // Null entries are skipped for the dependency ids, but the list given to SetItems
            // still contains them.
            var documentIds = documentsTags.Where(entry => entry != null).Select(entry => entry.DocumentPageTag.Id);
            builder.SetDocumentDependency(documentIds);

            if (trajectoryPointerBuffer.Count > 0)
            {
                builder.SetPointer(trajectoryPointerBuffer);
            }

            return builder.Stringify();
        }
    }
}
