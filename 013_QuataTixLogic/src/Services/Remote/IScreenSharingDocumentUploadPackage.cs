/*
 * A read-only bundle of the files and identifiers for one screen-sharing document upload to a
 * course. It has the same shape as the submit package.
 */
using QuataTix.Logic.Services.Remote;
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface IScreenSharingDocumentUploadPackage
    {
        long CourseId { get; }
        IEnumerable<Guid> AssetReference { get; }
        int FrameCount { get; }
        IStorageFile Content { get; }
        IEnumerable<IStorageFile> Thumbnails { get; }
        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
