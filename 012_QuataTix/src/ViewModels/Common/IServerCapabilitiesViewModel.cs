/*
 * Reports which optional server features are available, such as screen sharing, its delegation and
 * multiple submissions. It raises an event when these flags change.
 */
namespace QuataTix.ViewModels.Common
{
    using System;

    public interface IServerCapabilitiesViewModel
    {
        bool IsScreenSharingSupported { get; }
        bool IsScreenSharingDelegationSupported { get; }
        bool IsDocumentAttachmentSupported { get; }
        bool IsMaterialBoxUploadDestinationSelectable { get; }
        bool IsMultiSubmissionSupported { get; }
        event EventHandler ServerCapabilitiesChanged;
    }
}
