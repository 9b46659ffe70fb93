/*
 * Holds one asset upload as settable properties: the content file, its thumbnail files and an
 * optional re-upload target id.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    sealed class AssetUploadPackage
        : IAssetUploadPackage
    {
        public IStorageFile Content { get; set; }
        public IEnumerable<IStorageFile> Thumbnails { get; set; }
        public System.Guid? ReUploadTargetId { get; set; }
    }
}
