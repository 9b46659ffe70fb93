/*
 * Extends ICourseSession with a note being edited: its header view, its CardClip data, saving and
 * upload timing, version-conflict resolution, and Prepare methods that each asynchronously return
 * a dispenser for one card, content or gadget kind.
 */
namespace QuataTix.Services.Sessions
{
	using QuataTix.Models.Cards;
	using QuataTix.Models.Local.Views;
	using QuataTix.Services.Sessions.Dispensers;
	using System.Threading;
	using System.Threading.Tasks;
	using DravoNia.Foundation;

	public interface INoteSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher
	{
		bool IsDisposed { get; }

		/// <summary>
		/// An overload with no CancellationToken, declared beside the one inherited from
		/// ICourseSession.
		/// </summary>
		Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension);

		LocalCourseNoteView Header { get; }

		/// <summary>
		/// Accepts a LocalNoteView, a different type from the LocalCourseNoteView that Header
		/// returns.
		/// </summary>
		void ReplaceHeader(LocalNoteView header);

		CardClip Data { get; }

		/// <summary>
		/// The only argument is immediateUpload; this and the two upload-timing methods take no
		/// CancellationToken, unlike ResolveNoteVersionConflictAsync.
		/// </summary>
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
