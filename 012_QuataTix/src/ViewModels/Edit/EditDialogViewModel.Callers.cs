using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI.Lite;
using QuataTix.Services.Print;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// Members that EditDialogViewModel's callers and interfaces use, handed on to the pieces' members that do the job.
    /// </summary>
    public sealed partial class EditDialogViewModel
    {
        public Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
            => CreatePreviewPageAsync(page, desc, cancellationToken, isContentLayoutAdjusting);

        public Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
            => CreateAutoModePageAsync(page, desc, isContentLayoutAdjusting, cancellationToken);

        public void NotifyVisibleState(VisibleState state, bool isClipped) => UpdateVisibleStateAsync(state, isClipped);

        /// <summary>Callers name the flag <c>immediate</c>, or call with none.</summary>
        private Task SaveDirtyAsync(bool immediate = false, bool isConfirmed = false) => SaveDirtyAsync(immediateUpload: immediate);

        private Task SubmitAsync(EditDialogResult result)
        {
            Submit(result);
            return Task.CompletedTask;
        }

        /// <summary>A photo or video from the app's camera dialog, as the desktop takes one; null when cancelled.</summary>
        private async Task<Windows.Storage.StorageFile> DravoNiaCameraCaptureAsync()
        {
            var result = await _cameraDialogViewModel.ShowDialogAsync(_noteSessionViewModel.Session);
            if (result.IsCancelled)
                return null;
            if (result.Data.Error != null)
                throw new System.Exception(result.Data.Error.HResult == DravoNia.Foundation.HResults.MF_E_HW_MFT_FAILED_START_STREAMING
                    ? _resourceLoader.GetString("Code_ErrorCameraAlreadyInUse") : result.Data.Error.Message, result.Data.Error);
            return result.Data.File;
        }

        /// <summary>A temporary file of the session for a shrunk photo (the shrink writes JPEG).</summary>
        private Task<DravoNia.Foundation.TemporaryFile> CreateTemporaryFileAsync() => _noteSessionViewModel.CreateUserTemporaryFileAsync(".jpg");
    }
}
