/*
 * Exposes three read-only capability flags: screen sharing, its delegation, and document
 * attachment.
 */
namespace QuataTix.Logic.ViewModels.Global
{
    public interface IServerCapabilitiesViewModel
    {
        bool IsScreenSharingSupported { get; }
        bool IsScreenSharingDelegationSupported { get; }
 
        bool IsDocumentAttachmentSupported { get; }
    }
}
