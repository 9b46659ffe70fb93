/*
 * Everything one distribute upload sends: the course id and an optional document group id,
 * referenced asset ids, the frame count, the content and thumbnail files, and annotation layers
 * reached by index.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface IDistributeUploadPackage
    {
        long CourseId { get; }
        long? DocumentGroupId { get; }

        IEnumerable<Guid> AssetReference { get; }
        int FrameCount { get; }

        IStorageFile Content { get; }
        IEnumerable<IStorageFile> Thumbnails { get; }

        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
