/*
 * Extends the course session with one open note: its header view, its card data, saving, and a set
 * of Prepare methods that each return a dispenser for one card or gadget kind. SaveAsync takes an
 * immediateUpload flag, while TriggerUploadAsync and DelayUploadingAsync act on uploading
 * separately. CreateUserTemporaryFileAsync gains an overload with no cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using System.Runtime.InteropServices.WindowsRuntime;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Models.Local.Views;

namespace QuataTix.Logic.Services.Sessions
{
    public interface INoteSession : ICourseSession
    {
        bool IsDisposed { get; }

        Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension);
        LocalCourseNoteView Header { get; }
        /// <summary>
        /// Accepts a LocalNoteView, whereas Header returns the narrower LocalCourseNoteView type.
        /// </summary>
        void ReplaceHeader(Models.Local.Views.LocalNoteView header);

        CardClip Data { get; }

        Task SaveAsync(bool immediateUpload);

        Task<PictureCardDispenser> PreparePictureCardAsync();
        Task<VideoCardDispenser> PrepareVideoCardAsync();
        Task<AudioCardDispenser> PrepareAudioCardAsync();
        Task<PdfPageCardsDispenser> PreparePdfPageCardAsync();
        Task<WebPageCardDispenser> PrepareWebPageCardAsync();
        Task<WebPageContentDispenser> PrepareWebPageContentAsync();
        Task<MapCardDispenser> PrepareMapCardAsync();
        Task<MapContentDispenser> PrepareMapContentAsync();
        Task<DrawnCardDispenser> PrepareDrawnCardAsync();
        Task<DrawnGadgetDispenser> PrepareDrawnGadgetAsync();
        Task<TitleCardDispenser> PrepareTitleCardAsync();
        Task<NarrationGadgetDispenser> PrepareNarrationGadgetAsync();

        Task ResolveNoteVersionConflictAsync(CancellationToken cancellationToken);

        Task TriggerUploadAsync();
        Task DelayUploadingAsync();
    }
}
