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
    }
}
