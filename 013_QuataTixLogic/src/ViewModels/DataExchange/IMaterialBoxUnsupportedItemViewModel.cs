/*
 * The item behind that dialog: its course session, document id, settable name and extension.
 * GetAssetFileAsync asynchronously yields a StorageFile, takes a cancellation token and reports
 * download progress as AmountOfDataTransferred.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Services.Sessions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IMaterialBoxUnsupportedItemViewModel
    {
        ICourseSession CourseSession { get; }
        long DocumentId { get; }
        string MaterialName { get; set; }
        string FileExtension { get; }
        Task<StorageFile> GetAssetFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
