/*
 * Describes such an item by course session and document id, with its name, extension and name with
 * extension. It fetches the item as a StorageFile through a cancellable call that reports download
 * progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Services.Sessions;
using Windows.Storage;
namespace QuataTix.ViewModels.DataExchange
{
    public interface IMaterialBoxUnsupportedItemViewModel
    {
        ICourseSession CourseSession { get; }
        long DocumentId { get; }
        string MaterialName { get; set; }
        string FileExtension { get; }
        string MaterialNameWithExtension { get; }
        Task<StorageFile> GetAssetFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
