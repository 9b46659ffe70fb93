/*
 * Opens the system file picker in list view starting at the Pictures library, filtered to the
 * picture, media and PDF extensions from FileExtensions. The single-file method uses only those
 * three lists; the multiple-file method also adds UnusableFileExtensions when a signed-in user's
 * capabilities report direct upload to materials. Both turn the picker operation into a task bound
 * to the cancellation token, so cancelling the token ends the await with an
 * OperationCanceledException.
 */
using DravoNia.Foundation;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace QuataTix.Services
{
    public static class FilePickerLauncher
    {
        public static async Task<StorageFile> PickSingleFileAsync(CancellationToken cancellationToken)
        {
            var filePicker = new FileOpenPicker()
            {
                ViewMode = PickerViewMode.List,
                SuggestedStartLocation = PickerLocationId.PicturesLibrary,
            };
            foreach (var fileExtension in FileExtensions.PictureFileExtensions)
            {
                filePicker.FileTypeFilter.Add(fileExtension);
            }
            foreach (var fileExtension in FileExtensions.MediaFileExtensions)
            {
                filePicker.FileTypeFilter.Add(fileExtension);
            }
            foreach (var fileExtension in FileExtensions.PdfFileExtensions)
            {
                filePicker.FileTypeFilter.Add(fileExtension);
            }

            // Yields null when the user dismisses the picker without choosing a file.
            return await filePicker.PickSingleFileAsync().AsTask(cancellationToken);
        }

        public static async Task<IReadOnlyList<StorageFile>> PickMultipleFilesAsync(
            ISignedInUser signedInUser, CancellationToken cancellationToken)
        {
            var filePicker = new FileOpenPicker()
            {
                ViewMode = PickerViewMode.List,
                SuggestedStartLocation = PickerLocationId.PicturesLibrary,
            };
            foreach (var fileExtension in FileExtensions.PictureFileExtensions)
            {
                filePicker.FileTypeFilter.Add(fileExtension);
            }
            foreach (var fileExtension in FileExtensions.MediaFileExtensions)
            {
                filePicker.FileTypeFilter.Add(fileExtension);
            }
            foreach (var fileExtension in FileExtensions.PdfFileExtensions)
            {
                filePicker.FileTypeFilter.Add(fileExtension);
            }

            // A null user skips the capability check, so only the picture, media and PDF filters
            // are offered.
            if (signedInUser != null)
            {
                var capabilities = signedInUser.GetCapabilities();
                if (capabilities.IsDirectUploadToMaterialsSupported)
                {
                    foreach (var fileExtension in FileExtensions.UnusableFileExtensions)
                    {
                        filePicker.FileTypeFilter.Add(fileExtension);
                    }
                }
            }

            // Yields an empty list when the user dismisses the picker.
            return await filePicker.PickMultipleFilesAsync().AsTask(cancellationToken);
        }
    }
}
