using QuataTix.Models.Publishes;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using Windows.Storage;
using Windows.Foundation;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// Represents packaged upload content.
    /// </summary>
    public interface IAssetUploadPackage
    {
        /// <summary>
        /// Gets a resource file to be uploaded.
        /// </summary>
        IStorageFile Content { get; }

        /// <summary>
        /// Gets uploading content related thumbnail.
        /// </summary>
        /// <remarks>
        /// For image, which has no thumbnails, must be same as Content.
        /// </remarks>
        /// <remarks>
        /// -1 -> Created, 1 -> Small, 2 -> Medium, 3 -> Large.
        /// -> Faye/uploaders.rb: AssetUploader::THUMBNAIL_SIZE_PRESET
        /// </remarks>
        IEnumerable<IStorageFile> Thumbnails { get; }

        /// <summary>
        /// Gets target id for reupload.
        /// </summary>
        Guid? ReUploadTargetId { get; }
    }

    /// <summary>
    /// Package properties about annotation (drawing area) layer of current distribution.
    /// </summary>
    public interface IAnnotationLayerUploadPackage
    {
        /// <summary>
        /// Gets layer at index.
        /// </summary>
        /// <param name="index">Layer index.</param>
        /// <param name="canvasSize">Original canvas size provided by NoteService.</param>
        /// <param name="thumbnail">Target thumbnail.</param>
        /// <returns><c>false</c> if index exceeds.</returns>
        bool TryGetAt(int index, out Size canvasSize, out IStorageFile thumbnail);
    }

    /// <summary>
    /// Distribution context package.
    /// </summary>
    public interface IDistributeUploadPackage
    {
        /// <summary>
        /// Gets course id to distribute.
        /// </summary>
        long CourseId { get; }

        /// <summary>
        /// Gets standard document group id, or negative value if want to default.
        /// </summary>
        long? DocumentGroupId { get; }

        /// <summary>
        /// Gets asset reference.
        /// </summary>
        IEnumerable<Guid> AssetReference { get; }

        /// <summary>
        /// Gets distributing content.
        /// </summary>
        /// <remarks>
        /// For Distribute, <see cref="IStorageFile.FileType"/> be ".pdf" and uploading thumbnail file type be image.
        /// (document-pdf.rb -> PdfBuilder.rb)
        /// </remarks>
        /// <remarks>
        /// For share thumbnail -> App/Models/Distribute/PageCard.cs PageView.Thumbnail.
        /// </remarks>
        IStorageFile Content { get; }

        /// <summary>
        /// Gets frame count.
        /// </summary>
        int FrameCount { get; }

        /// <summary>
        /// Gets all page of thumbnails.
        /// </summary>
        IEnumerable<IStorageFile> Thumbnails { get; }

        /// <summary>
        /// Returns null or thumbnail layer resolver.
        /// </summary>
        IAnnotationLayerUploadPackage Annotations { get; }
    }

    /// <summary>
    /// Represents publishing material package.
    /// </summary>
    public interface IMaterialBoxUploadPackage
    {
        /// <summary>
        /// Gets course id to distribute.
        /// </summary>
        long CourseId { get; }

        /// <summary>
        /// Gets standard document group id, or negative value if want to default.
        /// </summary>
        string GroupId { get; }

        /// <summary>
        /// Gets asset reference.
        /// </summary>
        IEnumerable<Guid> AssetReference { get; }

        /// <summary>
        /// Gets uploading content display name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets frame count.
        /// </summary>
        int FrameCount { get; }

        /// <summary>
        /// Gets distributing content.
        /// </summary>
        /// <remarks>
        /// For Distribute, <see cref="IStorageFile.FileType"/> be ".pdf" and uploading thumbnail file type be image.
        /// (document-pdf.rb -> PdfBuilder.rb)
        /// </remarks>
        /// <remarks>
        /// For share thumbnail -> App/Models/Distribute/PageCard.cs PageView.Thumbnail.
        /// </remarks>
        IStorageFile Content { get; }

        /// <summary>
        /// Gets all page of thumbnails.
        /// </summary>
        IEnumerable<IStorageFile> Thumbnails { get; }

        /// <summary>
        /// Returns null or thumbnail layer resolver.
        /// </summary>
        IAnnotationLayerUploadPackage Annotations { get; }
    }

    /// <summary>
    /// Represents publishing note package.
    /// </summary>
    public interface INoteUploadPackage
    {
        /// <summary>
        /// Course id for note to assign.
        /// </summary>
        long? CourseId { get; }

        /// <summary>
        /// Target note id or null if new.
        /// </summary>
        long? NoteId { get; }

        /// <summary>
        /// Version to override.
        /// </summary>
        long Version { get; }

        /// <summary>
        /// Name property.
        /// </summary>
        string NoteName { get; }

        /// <summary>
        /// Gets asset reference.
        /// </summary>
        IEnumerable<Guid> AssetReference { get; }

        /// <summary>
        /// Gets packaged to be uploaded content file content. 
        /// </summary>
        /// <remarks>
        /// Must be nonexisting ordinary file without extension. FileType tells format.
        /// </remarks>
        IStorageFile Content { get; }
    }
}

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Represents resolvable remote submission task status.
    /// </summary>
    public enum RemoteSubmissionAction
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Submission has been closed.
        /// </summary>
        Close,

        /// <summary>
        /// Destroy all submissions.
        /// </summary>
        Delete,

        /// <summary>
        /// Create submission.
        /// </summary>
        New,

        /// <summary>
        /// Submission header information token update.
        /// </summary>
        UpdateMessage,
    }
}

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// Represents DownloadAssetAsync response.
    /// </summary>
    public enum DownloadResponseCode
    {
        /// <summary>
        /// File not found.
        /// </summary>
        Failed,
        /// <summary>
        /// File found and downloaded.
        /// </summary>
        Ok,
        /// <summary>
        /// On server's generation.
        /// </summary>
        Processing,
        /// <summary>
        /// Not supported or not handled value.
        /// </summary>
        Unknown,
    }
}
