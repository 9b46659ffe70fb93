/*
 * Holds the state of one open note: its header wrapped with the course, its card data, and a
 * cancellation context. It also keeps the note id registered with the user context for as long as
 * the session lives. The constructor registers that id, ReplaceHeader moves it to a new header,
 * and Dispose clears it once. Save, upload and dispenser methods read Header.LocalNoteId at call
 * time and run under a token from the session's CancellationTokenContext, which Dispose cancels.
 * Methods that take a CancellationToken parameter use the caller's token instead.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Sessions.Dispensers;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
	/// <summary>
	/// ノートページビューの起動毎に1回生成されて全コード内から参照され最後に破棄されるクラスです。
	/// <see cref="INoteSession"/> の実装を行います。
	/// <para>
	/// メンバーのスレッド安全性に関して : 全メンバーは、1スレッド、タスク、またはオペレーション内にカプセル化された場合のみ安全に利用出来ます。
	/// </para>
	/// </summary>
	public sealed partial class NoteSession : INoteSession
	{
		/// <summary>
		/// 操作の取り消しトークンを管理するコンテキストです。
		/// </summary>
		private readonly CancellationTokenContext _cancellationTokenContext;

		/// <summary>
		/// コースセッション取得用のクラスです。
		/// </summary>
		private readonly ICourseSession _courseSession;

		/// <summary>
		/// ユーザーコンテキスト取得用のクラスです。
		/// </summary>
		private readonly IUserContext _userContext;

		/// <summary>
		/// <see cref="NoteSession" /> クラスをインスタンス化します。
		/// </summary>
		/// <param name="userContext">ユーザーコンテキスト取得用のクラスです。</param>
		/// <param name="courseSession">コースセッション取得用のクラスです。</param>
		/// <param name="header">ノートのヘッダー情報です。</param>
		/// <param name="data">ノートのデータです。</param>
		public NoteSession(IUserContext userContext, ICourseSession courseSession, LocalNoteView header, CardClip data)
		{
			// Created first, so that every later call asking for a token provider has a context to
			// draw from.
			_cancellationTokenContext = new CancellationTokenContext();
			_userContext = userContext;
			_courseSession = courseSession;
			// Pairs the course as it is at this moment with the given header. The course is read
			// again only when ReplaceHeader runs.
			Header = new LocalCourseNoteView(_courseSession.Course, header);
			// Keeps the caller's CardClip instance for the whole session. SaveAsync writes this
			// same object, so changes made to it are what gets saved.
			Data = data;
			// ノートのIDをコンテキストに記録する。
			_userContext.SetCurrentNoteId(header.LocalNoteId);
		}

		/// <summary>
		/// このオブジェクト内のすべてのリソースを破棄します。
		/// </summary>
		public void Dispose()
		{
			// A second Dispose returns here without cancelling or clearing again. IsDisposed is
			// set before those steps run, so the object is marked disposed even if one of them
			// throws.
			if (IsDisposed)
				return;
			IsDisposed = true;
			// Cancels the shared context, so operations running under tokens from its providers
			// can see the cancellation.
			_cancellationTokenContext.Cancel();
			// ノートのIDをクリアする。
			_userContext.ClearCurrentNoteId();
		}

		/// <summary>
		/// このオブジェクトが破棄されているかを取得します。
		/// </summary>
		public bool IsDisposed { get; private set; } //lint !e1591

		/// <summary>
		/// ノートのヘッダー情報を取得します。
		/// </summary>
		public LocalCourseNoteView Header { get; private set; }

		/// <summary>
		/// ノートのデータを取得します。
		/// </summary>
		public CardClip Data { get; }

		/// <summary>
		/// ユーザー宛ての一時ファイルを作成します。
		/// </summary>
		/// <param name="extension">ファイル拡張子の文字列です。</param>
		/// <returns>一時ファイルのファイルオブジェクトを返します。</returns>
		/// <exception cref="PlatformNotSupportedException">未対応です。</exception>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		/// <exception cref="InvalidOperationException">操作が当オブジェクト上で無効です。</exception>
		public async Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension)
		{
			// The provider is disposed when the block exits, whether the await completes or
			// throws.
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				return await _userContext.CreateUserTemporaryFileAsync(extension, tokenProvider.Token);
			}
		}

		/// <summary>
		/// ノートのヘッダーを置き換えます。
		/// </summary>
		/// <param name="header">置き換えるノートのヘッダーです。</param>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public void ReplaceHeader(LocalNoteView header)
		{
			// Reads the course again and moves the current-note registration to the new header's
			// id. Data is not changed.
			Header = new LocalCourseNoteView(_courseSession.Course, header);
			_userContext.SetCurrentNoteId(header.LocalNoteId);
		}

		/// <summary>
		/// 画像カード生成クラスを準備します。
		/// </summary>
		/// <returns>画像カード生成オブジェクトを返します。</returns>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task<PictureCardDispenser> PreparePictureCardAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				// Begins a transaction for the current note id and hands it to the dispenser,
				// which holds it from then on. The token covers only beginning the transaction,
				// because the provider is disposed as this method returns.
				var transaction = await _userContext.BeginTransactionAsync(Header.LocalNoteId, tokenProvider.Token);
				return new PictureCardDispenser(transaction);
			}
		}

		/// <summary>
		/// 動画カード生成クラスを準備します。
		/// </summary>
		/// <returns>動画カード生成クラスを返します。</returns>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task<VideoCardDispenser> PrepareVideoCardAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				// Same pattern as the picture dispenser: a transaction for the current note is
				// begun and given to the new dispenser.
				var transaction = await _userContext.BeginTransactionAsync(Header.LocalNoteId, tokenProvider.Token);
				return new VideoCardDispenser(transaction);
			}
		}

		/// <summary>
		/// 音声カード生成クラスを準備します。
		/// </summary>
		/// <returns>音声カード生成クラスを返します。</returns>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task<AudioCardDispenser> PrepareAudioCardAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				var transaction = await _userContext.BeginTransactionAsync(Header.LocalNoteId, tokenProvider.Token);
				return new AudioCardDispenser(transaction);
			}
		}

		/// <summary>
		/// PDFページカード生成クラスを準備します。
		/// </summary>
		/// <returns>PDFページカード生成クラスを返します。</returns>
		public Task<PdfPageCardsDispenser> PreparePdfPageCardAsync()
		{
			// Uses no transaction and no token. The dispenser gets the user context and note id
			// directly, and Task.FromResult wraps an already finished result.
			return Task.FromResult(new PdfPageCardsDispenser(_userContext, Header.LocalNoteId));
		}

		/// <summary>
		/// ウェブページカード生成クラスを準備します。
		/// </summary>
		/// <returns>ウェブページカード生成クラスを返します。</returns>
		public Task<WebPageCardDispenser> PrepareWebPageCardAsync()
		{
			// Built from the signed-in user alone, with no note id or transaction. The map, drawn
			// and title dispensers follow the same pattern.
			return Task.FromResult(new WebPageCardDispenser(_userContext.SignedInUser));
		}

		/// <summary>
		/// 地図カード生成クラスを準備します。
		/// </summary>
		/// <returns>地図カード生成クラスを返します。</returns>
		public Task<MapCardDispenser> PrepareMapCardAsync()
		{
			return Task.FromResult(new MapCardDispenser(_userContext.SignedInUser));
		}

		/// <summary>
		/// 図形カード生成クラスを準備します。
		/// </summary>
		/// <returns>図形カード生成クラスを返します。</returns>
		public Task<DrawnCardDispenser> PrepareDrawnCardAsync()
		{
			return Task.FromResult(new DrawnCardDispenser(_userContext.SignedInUser));
		}

		/// <summary>
		/// 描画ガジェット生成クラスを準備します。
		/// </summary>
		/// <returns>描画ガジェット生成クラスを返します。</returns>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task<DrawnGadgetDispenser> PrepareDrawnGadgetAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				var transaction = await _userContext.BeginTransactionAsync(Header.LocalNoteId, tokenProvider.Token);
				return new DrawnGadgetDispenser(transaction);
			}
		}

		/// <summary>
		/// 見出しカード生成クラスを準備します。
		/// </summary>
		/// <returns>見出しカード生成クラスを返します。</returns>
		public Task<TitleCardDispenser> PrepareTitleCardAsync()
		{
			return Task.FromResult(new TitleCardDispenser(_userContext.SignedInUser));
		}

		/// <summary>
		/// ウェブページ情報領域設定クラスを準備します。
		/// </summary>
		/// <returns>ウェブページ情報領域設定オブジェクトを返します。</returns>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task<WebPageContentDispenser> PrepareWebPageContentAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				// Content dispensers receive a transaction for the current note id, the same way
				// the card dispensers do.
				var transaction = await _userContext.BeginTransactionAsync(Header.LocalNoteId, tokenProvider.Token);
				return new WebPageContentDispenser(transaction);
			}
		}

		/// <summary>
		/// 地図情報領域設定クラスを準備します。
		/// </summary>
		/// <returns>地図情報領域設定オブジェクトを返します。</returns>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task<MapContentDispenser> PrepareMapContentAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				var transaction = await _userContext.BeginTransactionAsync(Header.LocalNoteId, tokenProvider.Token);
				return new MapContentDispenser(transaction);
			}
		}

		/// <summary>
		/// ナレーション ガジェット生成クラスを準備します。
		/// </summary>
		/// <returns>ナレーション ガジェットオブジェクトを返します。</returns>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task<NarrationGadgetDispenser> PrepareNarrationGadgetAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				var transaction = await _userContext.BeginTransactionAsync(Header.LocalNoteId, tokenProvider.Token);
				return new NarrationGadgetDispenser(transaction);
			}
		}

		/// <summary>
		/// ノートを保存します。
		/// </summary>
		/// <param name="immediateUpload">将来の非推奨機能。保存時即座にノートのアップロード開始を要求するのであれば true を保存完了直後にノートのアップロード開始を遅延させてノートの編集を再開した場合にノートのアップロードはより後まで遅延した後開始されます。</param>
		/// <exception cref="FormatException">本文のJSONデータの形式が不正です。</exception>
		/// <exception cref="InvalidOperationException">操作が当オブジェクト上で無効です。</exception>
		/// <exception cref="ObjectDisposedException">セッションまたは json ユーザートランザクションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		public async Task SaveAsync(bool immediateUpload)
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				// The note id is read when the call starts, so after ReplaceHeader the save
				// targets the new id. immediateUpload is passed through unchanged.
				await _userContext.SaveNoteDataAsync(Header.LocalNoteId, Data, immediateUpload, tokenProvider.Token);
			}
		}

		/// <exception cref="ObjectDisposedException">セッション、もしくは JSON ユーザトランザクションが解放されているため、操作を継続できません。</exception>
		public async Task TriggerUploadAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				// Uses the same note id and session token as SaveAsync. The wait for the upload
				// trigger ends when this call completes or throws.
				await _userContext.TriggerUploadNoteAsync(Header.LocalNoteId, tokenProvider.Token);
			}
		}

		/// <summary>
		/// ノートのアップロードを遅らせます。
		/// </summary>
		/// <exception cref="ObjectDisposedException">オブジェクトが破棄されたため、操作を続行出来ません。</exception>
		public async Task DelayUploadingAsync()
		{
			using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
			{
				// Forwards the current note id so that the user context can postpone that note's
				// upload.
				await _userContext.DelayNoteUploadingAsync(Header.LocalNoteId, tokenProvider.Token);
			}
		}
	}
}
