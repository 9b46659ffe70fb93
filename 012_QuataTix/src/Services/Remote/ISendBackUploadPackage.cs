/*
 * Has the same upload shape as the share package, with the same recipient string SendTo, plus a
 * long DocumentId that ties the upload to an existing document.
 */
namespace QuataTix.Services.Remote
{
    using System.Collections.Generic;
    using Windows.Storage;

    public interface ISendBackUploadPackage
    {
        long CourseId { get; }

        string SendTo { get; }

        IEnumerable<System.Guid> AssetReference { get; }

        int FrameCount { get; }

        long DocumentId { get; }

        IStorageFile Content { get; }

        IEnumerable<IStorageFile> Thumbnails { get; }

        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
