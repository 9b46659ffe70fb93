/*
 * Bundles the inputs for a screen-sharing document upload: course id, referenced asset GUIDs,
 * frame count, a content file, thumbnail files and an annotation-layer package.
 */
namespace QuataTix.Services.Remote
{
    using System.Collections.Generic;
    using Windows.Storage;

    public interface IScreenSharingDocumentUploadPackage
    {
        long CourseId { get; }

        IEnumerable<System.Guid> AssetReference { get; }

        int FrameCount { get; }

        IStorageFile Content { get; }

        IEnumerable<IStorageFile> Thumbnails { get; }

        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
