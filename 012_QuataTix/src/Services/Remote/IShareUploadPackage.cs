/*
 * Bundles share-upload inputs: course id, a string SendTo, asset GUIDs, frame count, content file,
 * thumbnails and annotation layers; unlike the send-back package it carries no DocumentId.
 */
namespace QuataTix.Services.Remote
{
    using System.Collections.Generic;
    using Windows.Storage;

    public interface IShareUploadPackage
    {
        long CourseId { get; }

        string SendTo { get; }

        IEnumerable<System.Guid> AssetReference { get; }

        int FrameCount { get; }

        IStorageFile Content { get; }

        IEnumerable<IStorageFile> Thumbnails { get; }

        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
