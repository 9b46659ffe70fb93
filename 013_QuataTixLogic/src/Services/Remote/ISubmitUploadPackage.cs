/*
 * A read-only bundle of content, thumbnail files, asset references and annotation layers for one
 * course submission upload. Unlike the share package, it has no SendTo field.
 */
using QuataTix.Logic.Services.Remote;
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface ISubmitUploadPackage
    {
        long CourseId { get; }
        IEnumerable<Guid> AssetReference { get; }
        int FrameCount { get; }
        IStorageFile Content { get; }
        IEnumerable<IStorageFile> Thumbnails { get; }
        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
