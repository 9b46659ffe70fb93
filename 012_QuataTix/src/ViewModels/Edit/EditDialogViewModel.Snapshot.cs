/*
 * Supplies the temporary file that a snapshot image is written to, by asking the note session view
 * model for a user temporary file with a ".jpg" extension.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Contents;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel
    {
        async Task<TemporaryFile> GetSnapshotTemporaryFileAsync()
            => await _noteSessionViewModel.CreateUserTemporaryFileAsync(".jpg");
    }
}
