/*
 * Presents a share timeline entry: text properties describe the author, the recipients and the
 * time, and a preview source view model built in the constructor serves both as the thumbnail
 * source and as the source for the full preview. ClickCommand runs ShowPreviewAsync, which stores
 * the tapped thumbnail's screen rectangle on the source's origin proxy, awaits the injected
 * preview function, and then clears the rectangle. Validate forwards to the source, so its
 * validation timestamp is refreshed together with this entry.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	/// <summary>
	/// 共有ビューの時間割エントリーを表す ViewModel を表します。
	/// </summary>
	public sealed class ShareTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel
	{
		/// <summary>
		/// May be null; in that case a click returns at once without touching the origin proxy.
		/// </summary>
		Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
		ShareTimeline2EntryValue _entryValue;
		IResourceLoader _resourceLoader;
		ServerClock _serverClock;
		TimelineDocumentPreviewSourceViewModel _sourceViewModel;
		DateTimeOffset _timestamp;

		/// <summary>
		/// <see cref="ShareTimeline2EntryViewModel"/> クラスの新しいインスタンスを作成します。
		/// </summary>
		public ShareTimeline2EntryViewModel(long timelineId, DateTimeOffset timestamp, ActivityType activityType, ShareTimeline2EntryValue entryValue, bool isNewItem, ServerClock serverClock, INoteSession noteSession, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ICardClipViewModelFactory clipViewModelFactory, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
		{
			_timestamp = timestamp;
			_entryValue = entryValue;
			_serverClock = serverClock;
			_resourceLoader = resourceLoader;
			_documentPreviewFunc = documentPreviewFunc;

			this.TimelineId = timelineId;
			this.ActivityType = activityType;
			this.IsNewItem = isNewItem;

			// Passing a null overriding author and false for hiding leaves card authors as
			// downloaded, and the resolved author is the publisher used when the document data is
			// fetched.
			_sourceViewModel = new TimelineDocumentPreviewSourceViewModel(entryValue.PreparedDocument, DocumentAttachment.Static, entryValue.ResolvedAuthor, null, false, resourceLoader, clipViewModelFactory, noteSession);

			// The command receives the thumbnail's screen rectangle as its parameter, and its
			// process state is created per entry.
			this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), this.ShowPreviewAsync);
		}

		/// <summary>
		/// 配布物タッチ時のアクションを取得します。
		/// </summary>
		public ICommand ClickCommand { get; }

		/// <summary>
		/// サムネイルのソースを取得します。
		/// </summary>
		public IDXThumbnailSource ThumbnailSource
		{
			get { return _sourceViewModel; }
		}

		/// <summary>
		/// 複数のフレームを持っているかどうかを示す値を取得します。
		/// </summary>
		public bool HasMultipleFrames
		{
			// The page count comes from the entry value, while the preview source decides its own
			// multiple-frame flag from the document's frame count.
			get { return _entryValue.DocumentPageCount > 1; }
		}

		/// <summary>
		/// 配布先の人数についてのみ記述された文章を取得します。
		/// </summary>
		public string SendToText
		{
			get
			{
				List<RemoteUser> shareWith = _entryValue.ResolvedShareWith;
				// A null or empty recipient list gives an empty string, so the view shows nothing
				// rather than a format with no name.
				if (shareWith == null || shareWith.Count <= 0)
				{
					return string.Empty;
				}

				// Only the first recipient is named. With three recipients the result is the
				// others format filled with that name and 2; with two it is the one-other format
				// filled with the name alone.
				string firstName = UserNameFormatter.Format(shareWith[0]);
				if (shareWith.Count == 1)
				{
					return firstName;
				}

				if (shareWith.Count == 2)
				{
					return string.Format(
						System.Globalization.CultureInfo.CurrentUICulture,
						_resourceLoader.GetString("Code_UserNameWithOneOtherFormat"),
						firstName);
				}

				return string.Format(
					System.Globalization.CultureInfo.CurrentUICulture,
					_resourceLoader.GetString("Code_UserNameWithOthersFormat"),
					firstName,
					shareWith.Count - 1);
			}
		}

		/// <summary>
		/// 配布先の詳細な情報を記述した文章を取得します。
		/// </summary>
		public string SendToDetailText
		{
			get
			{
				List<RemoteUser> shareWith = _entryValue.ResolvedShareWith;
				if (shareWith == null || shareWith.Count <= 0)
				{
					return string.Empty;
				}

				// Every recipient is formatted on its own line, in list order.
				return string.Join("\n", shareWith.Select(UserNameFormatter.Format));
			}
		}

		/// <summary>
		/// 作者が教師であるかどうかを示す値を取得します。
		/// </summary>
		public bool FromTeacher
		{
			get { return _entryValue.ResolvedAuthor?.Role == Role.Teacher; }
		}

		/// <summary>
		/// タイムスタンプの文字列表現を取得します。
		/// </summary>
		public string TimestampText
		{
			get { return TimelineHelper.GetTimestampText(_resourceLoader, _timestamp, _serverClock.ServerNow); }
		}

		/// <summary>
		/// エントリーに与えられたタイトルを取得します。
		/// </summary>
		public string Title
		{
			get { return _entryValue.AuthorDisplayName; }
		}

		/// <summary>
		/// エントリーを区別するための ID を取得します。
		/// </summary>
		public long TimelineId { get; }

		/// <summary>
		/// このアイテムに適用されるアクティビティの種類を取得します。
		/// </summary>
		public ActivityType ActivityType { get; }

		/// <summary>
		/// このアイテムが新着のものであることを示す値を取得します。
		/// </summary>
		public bool IsNewItem { get; }

		/// <summary>
		/// 検証を行った時刻を設定します。
		/// </summary>
		public void Validate()
		{
			_sourceViewModel.Validate();
		}

		/// <summary>
		/// 配布物のプレビューを表示します。
		/// </summary>
		/// <param name="knownScreenRect">配布物のサムネイルの位置。</param>
		/// <returns>非同期操作。</returns>
		async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect)
		{
			if (_documentPreviewFunc == null)
			{
				return;
			}

			// The rectangle is set before the preview opens so the dialog can find where the
			// thumbnail sits on screen.
			_sourceViewModel.OriginRectProxy.Value = knownScreenRect;
			try
			{
				var args = new DocumentPreviewDialogArgs(_sourceViewModel, true, false, false);
				// The preview source and the three flags are passed through unchanged; the preview
				// function decides what they mean.
				await _documentPreviewFunc(args);
			}
			finally
			{
				// Clearing in finally means the origin is reset even when the preview throws or is
				// cancelled.
				_sourceViewModel.OriginRectProxy.Value = null;
			}
		}
	}
}
