/*
 * Part of the desktop page view model that brings content into the open note session through
 * dialogs. The tag-edit path runs while cards are being uploaded: it asks the user to pick a
 * submission and either marks the upload as cancelled or submits the uploaded cards to the chosen
 * one. The material-box path lets the user pick material and adds it to the session as a document
 * while the page shows its progress state. Both dialog paths return straight away when the page is
 * not open, so no dialog appears for a closed page.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Foundation.Helpers;
using Windows.Storage;
using Windows.System;
using Windows.UI.Core;
using DravoNia.UI;
using DravoNia.UI.Uwp;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.SubmissionPicking;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Services.Imaging;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Clip;
using QuataTix.Logic.ViewModels.Desktop;
using QuataTix.Logic.ViewModels.SelectNote;
using Windows.UI.Popups;
using QuataTix.Logic.Services.Recording.Voices;
using QuataTix.Logic.Services.Recording;
using QuataTix.Logic.Services.VoiceRecording;
using QuataTix.Logic.Services.SidePane;
using QuataTix.Logic.ViewModels.Converters;
using DravoNia.UI.Desktop;
using DravoNia.Windows.Foundation;
using DravoNiaDX;
using QuataTix.Logic.Services.Recording.Voices.New;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml.Controls;
using DravoNia.Foundation.Recording;
using DravoNia.Series.Working;
using DravoNia.Series.Offering;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps;
using DravoNiaPdf;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.Sessions;
using QuataTix.Logic.Services.LineArt;
using QuataTix.Logic.Services.LineArt.v1;
using QuataTix.Logic.Services.LineArt.v2;
using DravoNia.Logging;
using QuataTix.Logic.Models.Offerings;
using Windows.UI;
using QuataTix.Logic.ViewModels.Camera;
using QuataTix.Logic.Services.Camera;
using DravoNia.UI.Uwp.Desktop;
using QuataTix.Logic.ViewModels.NoteBox.Desktop;
using DravoNiaDX.Media;
using static QuataTix.Logic.Services.Print.PrintJob;
using QuataTix.Logic.ViewModels.Behaviors;

namespace QuataTix.Logic.ViewModels
{
    using QuataTix.Logic.Models.Submissions;

    public sealed partial class DesktopPageViewModel
        : ViewModel
        , IDesktopPageViewModel
        , ICurrentNoteProxy
        , IPrintCallback
    {

        private async Task SelectSubmissionTagEditAsync(CardsUploadingArgs args)
        {
            if (IsOpened == false) return;

            // The dialog is given the current session so the user picks from that session's
            // submissions.
            var result = await _selectSubmissionDialogViewModel.ShowDialogAsync(NoteSessionViewModel.Session);
            // A cancelled dialog sets the upload args' cancel flag, so the upload code that raised
            // these args can see that no submission was chosen.
            if (result.IsCancelled)
            {
                args.IsCanceled = true;
                return;
            }

            // Each uploaded item is cast to CardViewModel to get its model card; an item of
            // another type throws InvalidCastException.
            _noteSessionViewModel.Session.SubmitCardsToSelected(result.Data, args.Cards.Select(item => ((CardViewModel)item).Card));
        }

        private async Task ImportMaterialBox()
        {
            if (IsOpened == false) return;

            // Cancelling the material dialog returns without adding anything.
            var result = await _materialBoxDialogViewModel.ShowDialogAsync(NoteSessionViewModel.Session);
            if (result.IsCancelled) return;
            // The handle from BeginProcessing is disposed when the add finishes or throws, so the
            // progress scope ends on either outcome.
            using (_viewSwitch.ShowProgressBarState.BeginProcessing())
            {
                // CancellationToken.None means this add cannot be cancelled through a token once
                // the material is chosen.
                await NoteSessionViewModel.AddDocumentAsync(
                    result.Data,
                    false,
                    "Material",
                    false,
                    CancellationToken.None
                );
            }
        }

        private async Task ImportExternalFileAsync(StorageFile file)
        {
            Func<Task<TemporaryFile>> creator = async () =>
            {
                return await _userSession.CreateUserTemporaryFileAsync(
                    ".jpg",
                    this.cancellationToken
                );
            };

            Func<TemporaryFile, Task> worker = async shrinkedFile =>
            {
                await PictureCardDispenser.ShrinkAsync(
                    file,
                    shrinkedFile.Ref,
                    this.cancellationToken
                );

                await NoteSessionViewModel.AddPictureCardAsync(
                    shrinkedFile.Ref,
                    true,
                    "Picture"
                 );
                shrinkedFile.Detach();
            };
        }
    }
}
