/*
 * Files for one asset upload: the content, its thumbnails and an optional id of an asset to
 * re-upload.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface IAssetUploadPackage
    {
        IStorageFile Content { get; }
        IEnumerable<IStorageFile> Thumbnails { get; }
        Guid? ReUploadTargetId { get; }
    }
}
