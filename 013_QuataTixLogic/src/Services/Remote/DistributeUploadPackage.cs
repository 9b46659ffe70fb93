/*
 * A mutable property bag holding the inputs for an upload. It carries a course id, an optional
 * document group id, asset GUIDs, a frame count, a content file, thumbnail files and a per-index
 * annotation package.
 */
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public sealed class DistributeUploadPackage:IDistributeUploadPackage
    {
        public long CourseId
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a package can leave the group unset while CourseId is always present.
        /// </summary>
        public long? DocumentGroupId
        {
            get;
            set;
        }

        public IEnumerable<System.Guid> AssetReference
        {
            get;
            set;
        }

        public int FrameCount
        {
            get;
            set;
        }

        public IStorageFile Content
        {
            get;
            set;
        }

        public IEnumerable<IStorageFile> Thumbnails
        {
            get;
            set;
        }

        /// <summary>
        /// Per-index canvas sizes and thumbnails, such as those filled through
        /// AnnotationLayerUploadPackage.Add.
        /// </summary>
        public IAnnotationLayerUploadPackage Annotations
        {
            get;
            set;
        }
    }
}
