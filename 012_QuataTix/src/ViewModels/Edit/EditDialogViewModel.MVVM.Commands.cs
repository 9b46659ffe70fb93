#pragma warning disable 1591, 1572, 1573

using System.Threading;
using System.Threading.Tasks;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel {
        /// <summary>
        /// Pauses the card and detaches the visibility handlers before preparing the submit, so
        /// that changes made during teardown raise no UI updates. The pause tolerates a null card,
        /// and so do the later unsubscriptions.
        /// </summary>
        public async Task<EditDialogResult> SubmitCore1Async(CancellationToken cancellationToken) {
            this.SelectedCard?.Pause();
            if (this.SelectedCard != null) this.SelectedCard.NarrationFileChanged -= this.PlayButton_OnVisibilitySourceChanged;
            if (this.SelectedCard != null) this.SelectedCard.EditModeChanged -= this.PlayButton_OnVisibilitySourceChanged;
            this.AudioRecorder.State.PropertyChanged -= this.PlayButton_OnVisibilitySourceChanged;
            if (this.SelectedCard != null) this.SelectedCard.EditModeChanged -= this.Thumbnails_OnVisibilitySourceChanged;
            if (this.SelectedCard != null) this.SelectedCard.EditModeChanged -= this.SeekSlider_OnVisibilitySourceChanged;
            if (this.SelectedCard != null) this.SelectedCard.NarrationFileChanged -= this.SeekSlider_OnVisibilitySourceChanged;
            this.AudioRecorder.State.PropertyChanged -= this.SeekSlider_OnVisibilitySourceChanged;
            await this.PrepareSubmitAsync(cancellationToken).ConfigureAwait(true);
            return EditDialogResult.Default;
        }
    }
}
