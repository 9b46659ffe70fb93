/*
 * A read-only bundle for a share upload to one course. Besides the fields it shares with the
 * submit and screen-sharing packages, it adds a SendTo string.
 */
using QuataTix.Logic.Services.Remote;
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface IShareUploadPackage
    {
        long CourseId { get; }
        string SendTo { get; }
        IEnumerable<Guid> AssetReference { get; }
        int FrameCount { get; }
        IStorageFile Content { get; }
        IEnumerable<IStorageFile> Thumbnails { get; }
        IAnnotationLayerUploadPackage Annotations { get; }
    }
}
