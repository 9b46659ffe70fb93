/*
 * Keeps the documents shown in comparison mode in step with each incoming screen-sharing command.
 * Show reads the screen size, grid, scrollable extent, scroll offset and item list from the
 * command. It reuses documents through an id-keyed index and fetches newly seen ones from the
 * cache. Documents the command no longer lists are dropped by a mark-and-sweep on IsMissing.
 * _documents and _index always hold the same entries and change together, and every held document
 * is subscribed so that its ready-state changes surface as IsReadiedChanged. Close, also run by
 * Dispose, unsubscribes everything and empties both collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DravoNia.Foundation;
using QuataTix.Services.Remote.ScreenSharing;
using Prism.Mvvm;
using Windows.Foundation;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing
{
	/// <summary>
	/// テレビ（比較モード）の表示用ビューモデルクラス
	/// </summary>
	public sealed class ComparisonReceiverViewViewModel : BindableBase, IDisposable, IComparisonReceiverViewViewModel
	{
		readonly ScreenSharingDocumentCache _documentCache;
		readonly ObservableCollection<ScreenSharingDocumentViewModel> _documents;
		/// <summary>
		/// Maps each document id to the view model held in _documents, so Show can find an existing
		/// entry without scanning the list; every add or remove must touch both.
		/// </summary>
		readonly Dictionary<long, ScreenSharingDocumentViewModel> _index;
		double _verticalOffset;
		GridSize _gridSize;
		Size _extentSize;
		double _screenWidth;
		double _screenHeight;
		bool _isShowing;

		public ComparisonReceiverViewViewModel(ScreenSharingDocumentCache documentCache)
		{
			_documentCache = documentCache;
			_documents = new ObservableCollection<ScreenSharingDocumentViewModel>();
			_index = new Dictionary<long, ScreenSharingDocumentViewModel>();
			LayoutTimestamp = DateTime.UtcNow;
		}

		/// <summary>
		/// 「テレビ」表示中であるならば真。
		/// </summary>
		public bool IsShowing
		{
			get { return _isShowing; }
			private set { SetProperty(ref _isShowing, value); }
		}

		public double ScreenWidth
		{
			get { return _screenWidth; }
			private set { SetProperty(ref _screenWidth, value); }
		}

		public double ScreenHeight
		{
			get { return _screenHeight; }
			private set { SetProperty(ref _screenHeight, value); }
		}

		public double VerticalOffset
		{
			get { return _verticalOffset; }
			private set { SetProperty(ref _verticalOffset, value); }
		}

		public GridSize GridSize
		{
			get { return _gridSize; }
			private set { SetProperty(ref _gridSize, value); }
		}

		public Size ExtentSize
		{
			get { return _extentSize; }
			private set { SetProperty(ref _extentSize, value); }
		}

		public ObservableCollection<ScreenSharingDocumentViewModel> Documents
		{
			get { return _documents; }
		}

		public bool IsReadied
		{
			get
			{
				// All over an empty collection is true, so with no documents shown IsReadied
				// reports true.
				return _documents.All(entry => entry.IsDocumentReadied);
			}
		}

		public event EventHandler IsReadiedChanged;

		void OnDocumentReadyStateChanged(object sender, EventArgs e)
		{
			// Raised on any single document's change, not only when IsReadied flips, so listeners
			// must read IsReadied themselves.
			IsReadiedChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// 比較図解の表示を行う。
		/// </summary>
		/// <param name="command"></param>
		public void Show(ScreenSharingCommandParser command)
		{
			// 画面サイズ
			ScreenWidth = command.ParseScreenWidth(ScreenWidth);
			ScreenHeight = command.ParseScreenHeight(ScreenHeight);
			var anonymous = command.ParseAnonymous();
			// main
			var comparison = command.ParseComparisonCommand();
			// グリッドサイズ
			var cols = comparison.ParseColumnCount();
			var rows = comparison.ParseRowCount();
			GridSize = new GridSize(cols, rows);
			// スクロール可能な範囲
			var height = comparison.ParseHeight();
			ExtentSize = new Size(ScreenWidth, height);
			// 縦スクロール
			var offset = comparison.ParseScrollOffset();
			VerticalOffset = offset;
			// 図解リスト
			var slides = comparison.ParseItems();
			// A null list clears everything directly; a non-null but empty list goes through the
			// mark-and-sweep below and ends with the same result.
			if (slides != null)
			{
				// スライドリストを削除対象にする
				foreach (var entry in _documents)
				{
					// Marks every current document for removal; each one the command still lists
					// is unmarked in the loop below.
					entry.IsMissing = true;
				}
				// 配置
				foreach (var slide in slides)
				{
					// ドキュメント ID
					var id = slide.ParseDocument();
					ScreenSharingDocumentViewModel vm;
					// If an id appears twice in one command, the second occurrence finds the entry
					// added by the first, so no duplicate is created and the later order and page
					// win.
					if (!_index.TryGetValue(id, out vm))
					{
						// 新規追加
						var authorId = slide.ParseAuthor();
						// Author and anonymous flag are used only when a document first appears;
						// later commands do not change them for an existing view model.
						vm = _documentCache.Get(id, authorId, anonymous);
						vm.ReadyStateChanged += OnDocumentReadyStateChanged;
						_index.Add(id, vm);
						_documents.Add(vm);
					}
					// 削除対象から外す
					vm.IsMissing = false;
					// 並び順
					var order = slide.ParseOrder();
					vm.Order = order;
					// 現在のページ
					var page = slide.ParsePage();
					vm.MovePage(page);
				}
				// 残りの削除対象スライドを削除する
				foreach (var vm in _documents.Where(entry => entry.IsMissing).ToList())
				{
					vm.ReadyStateChanged -= OnDocumentReadyStateChanged;
					_documents.Remove(vm);
					_index.Remove(vm.DocumentId);
				}
			}
			else
			{
				// スライドリストを全部削除する
				foreach (var entry in _documents)
				{
					// Unsubscribing before clearing stops dropped documents from raising
					// IsReadiedChanged on this view model.
					entry.ReadyStateChanged -= OnDocumentReadyStateChanged;
				}
				_documents.Clear();
				_index.Clear();
			}
			// 見えかた変更フラグ
			LayoutTimestamp = DateTime.UtcNow;
			// 表示フラグ ON
			IsShowing = true;
		}

		/// <summary>
		/// 比較図解の表示を止める。
		/// </summary>
		public void Close()
		{
			// 表示フラグ OFF
			IsShowing = false;
			// Same teardown as the null-list branch of Show: detach handlers first, then clear
			// both collections together.
			foreach (var entry in _documents)
			{
				entry.ReadyStateChanged -= OnDocumentReadyStateChanged;
			}
			// スライドの削除
			_documents.Clear();
			_index.Clear();
		}

		public void Dispose()
		{
			Close();
		}

		DateTime _layoutTimestamp;

		/// <summary>
		/// Set on construction and on every Show, even when nothing else changed, so a binding sees
		/// a new value each time a command is applied.
		/// </summary>
		public DateTime LayoutTimestamp
		{
			get { return _layoutTimestamp; }
			private set { SetProperty(ref _layoutTimestamp, value); }
		}
	}
}
