/*
 * Serves one remote document both as a timeline thumbnail and as the source for a full preview. A
 * mipmap of the first page, built in the constructor, answers every thumbnail request and supplies
 * the placeholder image shown while the document is prepared. PrepareDocumentDataAsync downloads
 * the card clip through the note session, optionally overrides or clears each card's author, loads
 * it into a card clip view model, and hands grouped cards to the collection view source. Once that
 * source is set, the placeholder is no longer offered and later prepare calls only rewind the
 * view. Validate writes the current UTC time into ValidationTimestamp.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Auth;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Documents.Imaging;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	/// <summary>
	/// 時間割エントリー（アクティビティ）の共有用配布物のプレビュー用ソース ViewModel を表します。
	/// </summary>
	public sealed class TimelineDocumentPreviewSourceViewModel : BindableBase, IDocumentPreviewSourceViewModel, IUpdateTrackableDocumentSourceViewModel
	{
		Models.Documents.Document _document;
		/// <summary>
		/// When non-null, this replaces the author of every downloaded card and takes precedence
		/// over the hide flag.
		/// </summary>
		UserTag _overriteAuthor;
		/// <summary>
		/// When set and no overriding author is given, card authors are cleared; the flag also
		/// makes DefaultExportFileName use the no-name resource instead of the publisher's name,
		/// even when an overriding author is present.
		/// </summary>
		bool _hideAuthor;
		/// <summary>
		/// Its Source stays null until the document data has been loaded, and the other methods use
		/// that as the loaded flag.
		/// </summary>
		CollectionViewSource _documentViewSource;
		/// <summary>
		/// Built for page index 0 only, so every thumbnail request shows the first page whatever
		/// frame count the document has.
		/// </summary>
		DocumentPageMipmap _firstPageMipmap;
		IResourceLoader _resourceLoader;
		ICardClipViewModelFactory _clipViewModelFactory;
		DateTime _validationTimestamp;

		/// <summary>
		/// <see cref="TimelineDocumentPreviewSourceViewModel"/> クラスの新しいインスタンスを作成します。
		/// </summary>
		public TimelineDocumentPreviewSourceViewModel(Models.Documents.Document document, DocumentAttachment attachment, RemoteUser author, UserTag overriteAuthor, bool hideAuthor, IResourceLoader resourceLoader, ICardClipViewModelFactory clipViewModelFactory, INoteSession noteSession)
		{
			_document = document;
			_overriteAuthor = overriteAuthor;
			_hideAuthor = hideAuthor;
			_resourceLoader = resourceLoader;
			_clipViewModelFactory = clipViewModelFactory;

			this.Attachment = attachment;
			this.NoteSession = noteSession;
			this.Publisher = author;
			// Fixed at construction and never updated afterwards.
			this.ContentTimestamp = DateTime.UtcNow;
			_firstPageMipmap = new DocumentPageMipmap(document, 0, attachment, noteSession, DateTime.UtcNow);
			// Grouped because the source assigned later is a list of card group view models.
			_documentViewSource = new CollectionViewSource() { IsSourceGrouped = true };
			this.OriginRectProxy = new KnownScreenRectProxy();
		}

		/// <summary>
		/// このペアでの配布ファイル ID を取得します。
		/// </summary>
		public long DocumentId
		{
			get { return _document.RemoteId; }
		}

		/// <summary>
		/// 配布物の取得手段を取得します。
		/// </summary>
		public DocumentAttachment Attachment { get; }

		/// <summary>
		/// 配布カードビューを取得します。
		/// </summary>
		public Windows.UI.Xaml.Data.ICollectionView DocumentView
		{
			get { return _documentViewSource.View; }
		}

		/// <summary>
		/// 指定された『準備中画像』の取得を試みます。
		/// </summary>
		/// <param name="image">準備中画像の所在を受け取る変数です。</param>
		/// <returns>
		/// 『準備中画像』が用意されている場合は true。それ以外の場合は false。
		/// </returns>
		public bool TryGetPreparingImage(out BitmapImage image)
		{
			// Once the document data has been loaded, the real view replaces the placeholder, so
			// no preparing image is returned.
			if (_documentViewSource.Source != null)
			{
				image = null;
				return false;
			}

			MipmapLevel level;
			// Level400 is requested, and the level actually found in the cache is discarded.
			return _firstPageMipmap.TryGetCacheImage(MipmapLevel.Level400, out level, out image);
		}

		/// <summary>
		/// 指定された配布データの取得を試みます。
		/// </summary>
		/// <param name="cancellationToken">キャンセル通知を受け取るオブジェクトです。</param>
		/// <param name="downloadProgress">
		/// ダウンロードの進捗の通知を受け取るオブジェクトです。ダウンロードしない場合は null
		/// </param>
		public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// An already loaded document is not downloaded again; the view is only moved back to
			// its first item.
			if (_documentViewSource.Source != null)
			{
				_documentViewSource.View.MoveCurrentToFirst();
				return;
			}

			// The publisher's ID is passed to the download, so a null publisher fails here.
			Models.Cards.CardClip documentData = await this.NoteSession.GetDocumentDataAsync(_document, this.Publisher.Id, this.Attachment, cancellationToken, downloadProgress);
			if (documentData.Count == 0)
			{
				// An empty clip is rejected before anything is assigned, so a later call downloads
				// again from scratch.
				throw new InvalidDataException();
			}

			// Authors are rewritten on the downloaded cards before they are loaded, so the view
			// models only ever see the overridden or cleared author.
			if (_overriteAuthor != null)
			{
				foreach (ICard card in documentData)
				{
					card.Author = _overriteAuthor;
				}
			}
			else if (_hideAuthor)
			{
				foreach (ICard card in documentData)
				{
					card.Author = null;
				}
			}

			// A new clip view model with a fresh dirty state and boolean view model is created on
			// each successful load.
			this.DocumentData = _clipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
			this.DocumentData.LoadClip(documentData);
			// The first item's thumbnail cache is filled from the first-page mipmap cache, so
			// images already fetched for the timeline thumbnail can be reused there.
			this.DocumentData[0].FillThumbnailImageCache(_firstPageMipmap.Cache);
			// Setting Source is what later makes TryGetPreparingImage return false and sends
			// repeat prepare calls down the rewind path.
			_documentViewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(this.DocumentData[0]);
			// Both notifications are raised only after DocumentData and the view source are in
			// place, so listeners never read a half-loaded state.
			this.OnPropertyChanged(nameof(this.DocumentData));
			this.OnPropertyChanged(nameof(this.DocumentView));
		}

		/// <summary>
		/// 最終更新日時を取得します。
		/// </summary>
		public DateTime ContentTimestamp { get; }

		/// <summary>
		/// データ更新済み時刻を取得、設定します。
		/// </summary>
		public DateTime ValidationTimestamp
		{
			get
			{
				return _validationTimestamp;
			}
			private set
			{
				this.SetProperty(ref _validationTimestamp, value);
			}
		}

		#region IDXThumbnailSource 実装

		/// <summary>
		/// サムネイル イメージを保持しているかどうかを示す値を取得します。
		/// </summary>
		public bool HasThumbnailImage
		{
			get { return true; }
		}

		/// <summary>
		/// 推奨解像度を取得します。
		/// </summary>
		/// <param name="renderSize">投影描画サイズ。デバイスに依存しない単位。</param>
		/// <param name="isFilling">描画領域を満たす場合に true。そうでない場合は false。</param>
		/// <returns>推奨解像度。</returns>
		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			// Thumbnail sizing and cache lookups all delegate to the first-page mipmap.
			return _firstPageMipmap.GetLevel(renderSize, isFilling);
		}

		/// <summary>
		/// 指定されたサイズのためのキャッシュイメージを取得します。
		/// </summary>
		/// <param name="renderSize">投影描画サイズ。デバイスに依存しない単位。</param>
		/// <param name="isFilling">描画領域を満たす場合に true。そうでない場合は false。</param>
		/// <param name="requiredLevel">このサイズのために必要なMIPMAPレベルで埋められる変数。</param>
		/// <param name="dstLevel">このサイズのために取得されたキャッシュがどのMIPMAPレベルであるかを受け取る変数。</param>
		/// <param name="dstImage">取得されたイメージの格納先。見つからない時は null。</param>
		/// <returns>
		/// キャッシュが見つかったかどうかを示す値。
		/// </returns>
		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}

		/// <summary>
		/// 指定された MIPMAP レベルのためのキャッシュイメージを取得します。
		/// </summary>
		/// <param name="requiredLevel">必要なMIPMAPレベル。</param>
		/// <param name="dstLevel">キャッシュがどのMIPMAPレベルであるかを受け取る変数。</param>
		/// <param name="dstImage">取得されたイメージの格納先。見つからない時は null。</param>
		/// <returns>
		/// キャッシュが見つかったかどうかを示す値。
		/// </returns>
		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		/// <summary>
		/// 指定されたサイズでイメージの描画を行います。
		/// </summary>
		/// <param name="imageRendererHost">レンダラーホストです。</param>
		/// <param name="renderSize">投影描画サイズ。デバイスに依存しない単位。</param>
		/// <param name="isFilling">描画領域を満たす場合に true。そうでない場合は false。</param>
		/// <param name="cancellationToken">キャンセル通知を受け取るオブジェクトです。</param>
		/// <param name="progress">
		/// ダウンロードの進捗の通知を受け取るオブジェクトです。ダウンロードしない場合は null。
		/// </param>
		/// <returns>非同期操作。</returns>
		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				// The signed-in user's capability flag is read on every call and passed to the
				// mipmap.
				await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, this.NoteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown unchanged so callers can tell it apart from a failure.
				throw;
			}
			catch (Exception e)
			{
				// Any other error is wrapped in an exception with the localized thumbnail failure
				// message, keeping the original as the inner exception.
				throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), e);
			}
		}

		/// <summary>
		/// 指定された<see cref="MipmapLevel"/>でイメージの描画を行います。
		/// </summary>
		/// <param name="imageRendererHost">レンダラーホストです。</param>
		/// <param name="level">投影描画レベル。</param>
		/// <param name="cancellationToken">キャンセル通知を受け取るオブジェクトです。</param>
		/// <param name="progress">
		/// ダウンロードの進捗の通知を受け取るオブジェクトです。ダウンロードしない場合は null。
		/// </param>
		/// <returns>非同期操作。</returns>
		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				// Same flow as the size-based overload, but the caller names the mipmap level
				// directly.
				await _firstPageMipmap.GetImageAsync(imageRendererHost, level, this.NoteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception e)
			{
				// Errors are handled as in the other overload: cancellation passes through, and
				// other failures are wrapped with the localized message.
				throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), e);
			}
		}

		#endregion

		#region IDocumentPreviewSourceViewModel 実装

		/// <summary>
		/// アプリケーションセッションを取得します。
		/// </summary>
		public INoteSession NoteSession { get; }

		/// <summary>
		/// 起点となる画面領域へのプロキシを取得します。
		/// </summary>
		public KnownScreenRectProxy OriginRectProxy { get; }

		/// <summary>
		/// プレビューで使用する投稿者を取得します。
		/// </summary>
		public RemoteUser Publisher { get; }

		/// <summary>
		/// プレビューを閉じた後も情報を維持するかどうかを示す値を取得します。
		/// </summary>
		public bool IsMaterial
		{
			get { return false; }
		}

		/// <summary>
		/// 素材の名前を取得、設定します。
		/// </summary>
		public string MaterialName
		{
			get { return string.Empty; }
			set { }
		}

		/// <summary>
		/// 付随情報ではなくオリジナルの『リソースの一種』であることを示すかどうかを示す値を取得します。
		/// </summary>
		public bool IsAsset
		{
			get { return false; }
		}

		/// <summary>
		/// 想定するファイル拡張子を取得します。
		/// </summary>
		public string FileExtension
		{
			get { return _document.Extension; }
		}

		/// <summary>
		/// 規定のエクスポートファイル名を取得します。
		/// </summary>
		public string DefaultExportFileName
		{
			get
			{
				string subjectName = this.NoteSession.Course.SubjectName;
				string userGroupName = this.NoteSession.Course.UserGroupName;
				// The anonymous name depends only on the hide flag, not on the overriding author
				// applied to the cards.
				string authorName = _hideAuthor ? _resourceLoader.GetString("Code_NoName") : UserNameFormatter.Format(this.Publisher);

				// For example, subject "Math", group "3A" and a formatted author name give
				// "Math_3A_" followed by that name.
				return string.Format(
					System.Globalization.CultureInfo.CurrentUICulture,
					"{0}_{1}_{2}",
					subjectName,
					userGroupName,
					authorName);
			}
		}

		/// <summary>
		/// 複数のフレームを持っているかどうかを示す値を取得します。
		/// </summary>
		public bool HasMultipleFrames
		{
			// Reads the document's own frame count; a document with exactly one frame gives false.
			get { return _document.FrameCount > 1; }
		}

		/// <summary>
		/// 読み込まれたアクティビティセットを取得します。
		/// </summary>
		public CardClipViewModel DocumentData { get; private set; }

		/// <summary>
		/// 今開いているプレビューの位置を保存します。
		/// </summary>
		public void SaveCurrentFrameIndex()
		{
		}

		/// <summary>
		/// 今開いているプレビューの位置をリセットします。
		/// </summary>
		public void ResetCurrentFrameIndex()
		{
		}

		/// <summary>
		/// 読み込まれたドキュメントの位置を絶対位置で受信します。
		/// </summary>
		public void HandleCurrentFrameChanged()
		{
		}

		/// <summary>
		/// カードの作者がプレゼンしていることを通知します。
		/// </summary>
		public void DesignateAuthorToPresenter()
		{
		}

		/// <summary>
		/// アクティビティセットのプレビューが閉じられることを通知します。
		/// </summary>
		public void EndAuthorPresentation()
		{
		}

		#endregion

		/// <summary>
		/// 本リストビュー項目の変更済みフラグの保存を試みます。
		/// </summary>
		/// <param name="cardViewModel">保存対象のカード。</param>
		/// <param name="cancellationToken">キャンセル通知を受け取るオブジェクトです。</param>
		/// <param name="showProgressState">アップロードの表示状態を受け取るオブジェクトです。</param>
		/// <param name="uploadProgress">アップロードの進捗の通知を受け取るオブジェクトです。アップロードしない場合は null。</param>
		/// <returns>非同期操作。</returns>
		public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
		{
			// Nothing is uploaded; an already completed task is returned so awaiting callers carry
			// on at once.
			return Task.FromResult<int>(0);
		}

		/// <summary>
		/// 検証を行った時刻を設定します。
		/// </summary>
		public void Validate()
		{
			// SetProperty raises a change notification only when the new UTC time differs from the
			// stored one.
			this.ValidationTimestamp = DateTime.UtcNow;
		}
	}
}
