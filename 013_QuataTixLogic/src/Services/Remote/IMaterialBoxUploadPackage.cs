/*
 * Everything one material-box upload sends: the course id, a string group id, referenced asset
 * ids, a name, the frame count, the content and thumbnail files, and annotation layers reached by
 * index.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface IMaterialBoxUploadPackage
    {
        long CourseId { get; }
        string GroupId { get; }

        IEnumerable<Guid> AssetReference { get; }
        string Name { get; }
        int FrameCount { get; }

        IStorageFile Content { get; }
        IEnumerable<IStorageFile> Thumbnails { get; }

        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
