/*
 * Converts a JSON message from the server into a typed remote course notification.
 * GetRemoteCourseNotification reads the "action" string and dispatches to one private builder per
 * action. Each builder pulls its fields with the Safe* JSON accessors and constructs the matching
 * notification. Screen-sharing actions and document layer or thumbnail actions are first gated on
 * the signed-in user's capabilities. Non-object input, a missing action, an unrecognised action or
 * an unsupported capability each produce null instead of an exception, so callers must handle a
 * null result.
 */
namespace QuataTix.Logic.Serializing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DravoNia.Foundation;
    using QuataTix.Logic.Models.Remote;
    using QuataTix.Logic.Services.Remote.ScreenSharing;
    using Windows.Data.Json;

	public static class RemoteCourseNotificationJsonExtension
    {
        /// <summary>
        /// A missing key gives a null string, and a switch on null goes to default. So null, or any
        /// text other than "share" or "distribute", maps to Unknown.
        /// </summary>
        private static UploadingNotificationType SafeGetUploadingNotificationType(this JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name, null))
            {
                case "share":
                    return UploadingNotificationType.Share;

                case "distribute":
                    return UploadingNotificationType.Distribute;

                default:
                    return UploadingNotificationType.Unknown;
            }
        }

        private static IRemoteCourseNotification GetUploadingNotification(this JsonObject jsonObject)
        {
            var type =
                SafeGetUploadingNotificationType(jsonObject, "uploading_type");
            // Left as a deferred Select. Each element is converted with SafeGetInt64 only when the
            // sequence is enumerated, and an absent "send_to" key gives an empty sequence.
            var sendTo =
                jsonObject.
                SafeGetNamedArray("send_to", new JsonArray()).
                Select(entry => entry.SafeGetInt64());
            // An absent duration defaults to 0.
            var duration =
                jsonObject.SafeGetNamedNumber("duration", 0);
            return new UploadingNotification(type, sendTo, duration);
        }

        /// <summary>
        /// Reads publisher, file and extension. The fourth constructor argument is fixed at 0 here,
        /// as it is in the distribute and submit builders.
        /// </summary>
        private static IRemoteCourseNotification GetShareNotification(this JsonObject jsonObject)
        {
            var publisher =
                jsonObject.SafeGetNamedInt64("publisher");
            var file =
                jsonObject.SafeGetNamedInt64("file");
            var extension =
                jsonObject.SafeGetNamedFileExtension("extension");
            // An absent "share_user_ids" key yields an empty sequence, which is also deferred.
            IEnumerable<long> shareUserIds =
                jsonObject.
                    SafeGetNamedArray("share_user_ids", new JsonArray()).
                    Select(entry => entry.SafeGetInt64());
            return new ShareNotification(publisher, file, extension, 0, shareUserIds);
        }

        /// <summary>
        /// Reads the same fields as the share builder, minus the recipient list.
        /// </summary>
        private static IRemoteCourseNotification GetDistributeNotification(this JsonObject jsonObject)
        {
            var publisher =
                jsonObject.SafeGetNamedInt64("publisher");
            var file =
                jsonObject.SafeGetNamedInt64("file");
            var extension =
                jsonObject.SafeGetNamedFileExtension("extension");
            return new DistributeNotification(publisher, file, extension, 0);
        }

        private static IRemoteCourseNotification GetSubmitNotification(this JsonObject jsonObject)
        {
            var publisher =
                jsonObject.SafeGetNamedInt64("publisher");
            var file =
                jsonObject.SafeGetNamedInt64("file");
            var extension =
                jsonObject.SafeGetNamedFileExtension("extension");
            var submissionNumber =
                jsonObject.SafeGetNamedInt64("submission_number");
            // Without a "timestamp" key, the local current time at parsing is used. So a message
            // lacking one is stamped when it arrives.
            var timestamp =
                jsonObject.ContainsKey("timestamp")
                ? jsonObject.SafeGetNamedDateTimeOffset("timestamp")
                : DateTimeOffset.Now;
            return new SubmitNotification(
                publisher, file, extension, 0, submissionNumber, timestamp);
        }

        /// <summary>
        /// A missing or unrecognised "submission_action" maps to Unknown. For example, "delete"
        /// gives Unknown.
        /// </summary>
        private static SubmissionNotificationAction SafeGetNamedSubmissionNotificationAction(
            this JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name, null))
            {
                case "close":
                    return SubmissionNotificationAction.Close;

                case "new":
                    return SubmissionNotificationAction.New;

                case "update_message":
                    return SubmissionNotificationAction.UpdateMessage;

                default:
                    return SubmissionNotificationAction.Unknown;
            }
        }

        private static IRemoteCourseNotification GetSubmissionNotification(this JsonObject jsonObject)
        {
            var action =
                jsonObject.SafeGetNamedSubmissionNotificationAction("submission_action");
            // The message stays null when "submission_message" is absent, unlike the empty-array
            // defaults used for the id lists.
            var message =
                jsonObject.SafeGetNamedString("submission_message", null);
            var currentSubmissionNumber =
                jsonObject.SafeGetNamedInt64("current_submission_number");
            return new SubmissionNotification(
                action, message, currentSubmissionNumber);
        }

        private static IRemoteCourseNotification GetEnableTunnelNotification(this JsonObject jsonObject)
        {
            var enabled =
                jsonObject.SafeGetNamedBoolean("enabled");
            return new EnableTunnelNotification(enabled);
        }

        private static IRemoteCourseNotification GetScreenLockNotification(this JsonObject jsonObject)
        {
            var value =
                jsonObject.SafeGetNamedBoolean("value");
            return new ScreenLockNotification(value);
        }

        /// <summary>
        /// The whole JSON object is kept as a string for later use. Only a parsed type of "ready"
        /// produces the dedicated ready notification, and any other result produces the general
        /// screen-sharing notification.
        /// </summary>
        private static IRemoteCourseNotification GetScreenSharingNotification(this JsonObject jsonObject)
        {
            var type = ScreenSharingCommandParser.ParseType(jsonObject);
            if (type == "ready") return new ScreenSharingReadyNotification(jsonObject.Stringify());
            return new ScreenSharingNotification(jsonObject.Stringify());
        }

        /// <summary>
        /// Builds an annotation-layer update and re-serialises the "data" object to a string for
        /// the notification.
        /// </summary>
        private static IRemoteCourseNotification GetDocumentAnnotationUpdateNotification(this JsonObject jsonObject)
        {
            var author =
                jsonObject.SafeGetNamedInt64("author");
            var document =
                jsonObject.SafeGetNamedInt64("document");
            var index =
                jsonObject.SafeGetNamedInt32("index");
            var data =
                jsonObject.SafeGetNamedObject("data");
            // A missing payload drops the whole update as null, instead of producing one with
            // empty data.
            if (data == null) return null;
            return new Models.Remote.DocumentAttachmentLayerUpdateNotification(
                Models.Documents.DocumentAttachmentLayerType.AnnotationLayer, 
                author, 
                document, 
                index, 
                data.Stringify());
        }
        
        /// <summary>
        /// Identical to the annotation-layer builder, except that the layer type is ExtensionLayer.
        /// </summary>
        private static IRemoteCourseNotification GetDocumentExtensionUpdateNotification(this JsonObject jsonObject)
        {
            var author =
                jsonObject.SafeGetNamedInt64("author");
            var document =
                jsonObject.SafeGetNamedInt64("document");
            var index =
                jsonObject.SafeGetNamedInt32("index");
            var data =
                jsonObject.SafeGetNamedObject("data");
            if (data == null) return null;
            return new Models.Remote.DocumentAttachmentLayerUpdateNotification(
                Models.Documents.DocumentAttachmentLayerType.ExtensionLayer, 
                author, 
                document, 
                index, 
                data.Stringify());
        }

        /// <summary>
        /// Reads document, page index and generation. The int32 index and int64 generation match
        /// the annotation-layer thumbnail builder below.
        /// </summary>
        private static IRemoteCourseNotification GetDocumentThumbnailUpdateNotification(this JsonObject jsonObject)
        {
            var document =
                jsonObject.SafeGetNamedInt64("document");
            var index =
                jsonObject.SafeGetNamedInt32("index");
            var generation =
                jsonObject.SafeGetNamedInt64("generation");
            return new Models.Remote.DocumentThumbnailUpdateNotificatoin(document, index, generation);
        }

        /// <summary>
        /// Reads the same fields as the document thumbnail builder, but yields the annotation-layer
        /// thumbnail notification.
        /// </summary>
        private static IRemoteCourseNotification GetDocumentAnnotationLayerThumbnailThumbnailUpdateNotification(this JsonObject jsonObject)
        {
            var document =
                jsonObject.SafeGetNamedInt64("document");
            var index =
                jsonObject.SafeGetNamedInt32("index");
            var generation =
                jsonObject.SafeGetNamedInt64("generation");
            return new Models.Remote.DocumentAnnotationLayerThumbnailUpdateNotification(document, index, generation);
        }
        
        public static IRemoteCourseNotification GetRemoteCourseNotification(
            this IJsonValue jsonValue, SignedInUser signedInUser)
        {
            // If SafeGetObject yields null, parsing stops with null.
            var jsonObject = jsonValue.SafeGetObject();
            if (jsonObject == null) return null;
            var action =
                jsonObject.SafeGetNamedString("action");
            // A message without an action string is ignored.
            if (action == null) return null;
            switch (action)
            {
                case "uploading" : return GetUploadingNotification(jsonObject); 
                case "share" : return GetShareNotification(jsonObject); 
                case "distribute" : return GetDistributeNotification(jsonObject);
                case "submit" : return GetSubmitNotification(jsonObject);
                case "submission" : return GetSubmissionNotification(jsonObject);
                case "enable_tunnel" : return GetEnableTunnelNotification(jsonObject); 
                case "screen_lock" : return GetScreenLockNotification(jsonObject); 
                // The capability check runs before any field is read, so an unsupported user never
                // parses the payload. For example, with IsScreenSharingSupported false, a
                // "screen_sharing" message returns null.
                case "screen_sharing": 
                {
                    var capabilities = signedInUser.GetCapabilities();
                    if (!capabilities.IsScreenSharingSupported) return null;
                    return GetScreenSharingNotification(jsonObject);
                }
                // All four document actions share the IsDocumentAttachmentSupported gate. Each one
                // calls GetCapabilities again when its case is reached.
                case "document_annotation_layer_update":
                {
                    var capabilities = signedInUser.GetCapabilities();
                    if (!capabilities.IsDocumentAttachmentSupported) return null;
                    return GetDocumentAnnotationUpdateNotification(jsonObject);
                }
                case "document_extension_layer_update":
                {
                    var capabilities = signedInUser.GetCapabilities();
                    if (!capabilities.IsDocumentAttachmentSupported) return null;
                    return GetDocumentExtensionUpdateNotification(jsonObject);
                }
                case "update_document_thumbnail":
                {
                    var capabilities = signedInUser.GetCapabilities();
                    if (!capabilities.IsDocumentAttachmentSupported) return null;
                    return GetDocumentThumbnailUpdateNotification(jsonObject);
                }
                case "update_annotation_layer_thumbnail":
                {
                    var capabilities = signedInUser.GetCapabilities();
                    if (!capabilities.IsDocumentAttachmentSupported) return null;
                    return GetDocumentAnnotationLayerThumbnailThumbnailUpdateNotification(jsonObject);
                }
                // Any other action returns null, including a differently cased one such as
                // "Share", because the switch compares strings exactly.
                default : return null;
            }
        }
    }
}
