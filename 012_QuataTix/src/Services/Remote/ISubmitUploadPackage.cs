/*
 * Bundles submission-upload inputs: course id, asset GUIDs, frame count, content file, thumbnails
 * and annotation layers, with neither a SendTo nor a DocumentId.
 */
namespace QuataTix.Services.Remote
{
    using System.Collections.Generic;
    using Windows.Storage;

    public interface ISubmitUploadPackage
    {
        long CourseId { get; }

        IEnumerable<System.Guid> AssetReference { get; }

        int FrameCount { get; }

        IStorageFile Content { get; }

        IEnumerable<IStorageFile> Thumbnails { get; }

        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
