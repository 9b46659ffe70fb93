/*
 * Drives a Windows print document through its three events. Pagination stores the print task
 * options, asks the callback for target information and reports a preview page count. Preview
 * requests and the final page-adding pass map page numbers to content indexes and fetch each page
 * from the callback asynchronously. Callers set the range, selection and layout-adjust flag on a
 * nested option object that the handlers read when they run. A shared cancellation context lets
 * Dispose stop pending page requests, and Dispose also detaches the handlers and tells the
 * callback that printing has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Printing;
using DravoNia.Logging;

namespace QuataTix.Services.Print {
	/// <summary>印刷シーンを扱うクラス</summary>
	internal sealed partial class PrintScene : IDisposable {

		/// <summary>
		/// Set once by Dispose; each event handler checks it first, so events raised after disposal
		/// do nothing.
		/// </summary>
		private bool _isDisposed;

		readonly IExceptionHandlingService _exceptionHandlingService;

		readonly IPrintCallback _callback;

		/// <summary>キャンセレーショントークン情報</summary>
		private readonly CancellationTokenContext _cancellationTokenContext;

		/// <summary>印刷内容</summary>
		PrintDocument _document;

		/// <summary>ページ分けオプション</summary>
		PrintTaskOptions _paginateOptions;

		/// <summary>
		/// Filled by Paginate; until then TotalPageCount reads 0 and the Current range yields no
		/// pages.
		/// </summary>
		readonly Holder<PrintTargetInformaion> _targetInformationHolder;

		readonly PrintCustomOption _customOption;

		public PrintScene(IExceptionHandlingService exceptionHandlingService, IPrintCallback callback) {
			_exceptionHandlingService = exceptionHandlingService;
			_callback = callback;
			_cancellationTokenContext = new CancellationTokenContext();
			_targetInformationHolder = new Holder<PrintTargetInformaion>();
			_customOption = new PrintCustomOption();
			_document = new PrintDocument();
			_document.Paginate += _document_Paginate;
			_document.GetPreviewPage += _document_GetPreviewPage;
			_document.AddPages += _document_AddPages;
		}

		/// <summary>Detaches the document's events, cancels the pages still being made and ends the callback's printing.</summary>
		public void Dispose() {
			if (_isDisposed) return;
			_isDisposed = true;
			_document.Paginate -= _document_Paginate;
			_document.GetPreviewPage -= _document_GetPreviewPage;
			_document.AddPages -= _document_AddPages;
			_cancellationTokenContext.Cancel();
			_callback.OnEndPrinting();
		}

		/// <summary>印刷ソースを取得する</summary>
		public IPrintDocumentSource Source {
			get { return _document.DocumentSource; }
		}

		/// <summary>
		/// Reads 0 before the first pagination has stored target information.
		/// </summary>
		public int TotalPageCount {
			get {
				PrintTargetInformaion information;
				if (_targetInformationHolder.TryGetValue(out information)) {
					return information.TotalPageCount;
				}
				return 0;
			}
		}

		public void SetContentLayoutAdjusting(bool isEnabled) {
			_customOption.IsContentLayoutAdjusting = isEnabled;
		}

		public void SetPrintRange(PrintRange range) {
			_customOption.PrintRange = range;
		}

		public void SetPageSelection(IEnumerable<int> selection) {
			_customOption.PageSelection = selection;
		}

		/// <summary>
		/// Awaits and adds each page from EnumeratePrintPages in order; content index n is
		/// described by the 1-based page number n+1, so index 0 gets description 1.
		/// </summary>
		async void _document_AddPages(object sender, AddPagesEventArgs e) {
			if (_isDisposed) return;

			var document = (PrintDocument)sender;

			using (var cancellationToken = _cancellationTokenContext.GetTokenProvider()) {

				try {
					
					foreach (var pageNumber in EnumeratePrintPages()) {
						var pageDescription = _paginateOptions.GetPageDescription((uint)(pageNumber + 1));
						var contentElement = await _callback.GetPrintPageAsync(pageNumber, pageDescription, _customOption.IsContentLayoutAdjusting, cancellationToken.Token);
						// A cancel that arrives during the await, for example from Dispose, stops
						// the loop before the page is added.
						cancellationToken.Token.ThrowIfCancellationRequested();
						document.AddPage(contentElement);
					}
				
				} catch (OperationCanceledException) {
					
				} catch (Exception ex) {
					
					_exceptionHandlingService.HandleException(ex);
				}

				// Reached after cancellation or an error too, so the document is always told that
				// adding has finished.
				document.AddPagesComplete();
			}

			return;
		}

		/// <summary>
		/// The platform's page number is 1-based; with a selection of {4, 7}, preview page 2 maps
		/// to content index 7 but keeps description 2.
		/// </summary>
		async void _document_GetPreviewPage(object sender, GetPreviewPageEventArgs e) {
			if (_isDisposed) return;

			Log.Debug("Print GetPreviewPage");

			var document = (PrintDocument)sender;

			try {

				using (var cancellationToken = _cancellationTokenContext.GetTokenProvider()) {

					var pageNumber = GetContentPageIndex(e.PageNumber);
					var pageDescription = _paginateOptions.GetPageDescription((UInt32)e.PageNumber);
					var contentElement = await _callback.GetPrintPreviewPageAsync(pageNumber, pageDescription, _customOption.IsContentLayoutAdjusting, cancellationToken.Token);
					cancellationToken.Token.ThrowIfCancellationRequested();
					document.SetPreviewPage(e.PageNumber, contentElement);
				}

			} catch (OperationCanceledException) {
				
			} catch (Exception ex) {
				
				_exceptionHandlingService.HandleException(ex);
			}

			return;
		}

		void _document_Paginate(object sender, PaginateEventArgs e) {
			if (_isDisposed) return;

			Log.Debug("Print Paginate");

			var document = (PrintDocument)sender;

			try {

				// Stored here for the other two handlers, which read these options to describe
				// pages.
				_paginateOptions = e.PrintTaskOptions;
				var information = _callback.QueryTargetInformation();
				_targetInformationHolder.SetValue(information);

				var previewPageCount = GetPrintPageCount();
				document.SetPreviewPageCount(previewPageCount, PreviewPageCountType.Intermediate);

			} catch(OperationCanceledException) {
				
			} catch (Exception ex) {

				_exceptionHandlingService.HandleException(ex);
			}

		}

		/// <summary>
		/// Returns zero-based content indexes: the current page alone, the caller's selection as
		/// given with its order and duplicates, or 0 to TotalPageCount-1 for any other range.
		/// </summary>
		IEnumerable<int> EnumeratePrintPages() {

			var selectedPages = new List<int>();

			var printRange = _customOption.PrintRange;

			switch (printRange) {
				case PrintRange.Current:

					PrintTargetInformaion targetInformation;
					if (_targetInformationHolder.TryGetValue(out targetInformation)) {
						selectedPages.Add(targetInformation.CurrentPageIndex);
					}
					break;

				case PrintRange.SelectRange:

					var pageSelection = _customOption.PageSelection;

					if (pageSelection != null) {
						selectedPages.AddRange(pageSelection);
					}
					break;

				default:

					var totalPageCount = this.TotalPageCount;

					for(var i = 0; i < totalPageCount; i++) {
						selectedPages.Add(i);
					}
					break;
			}

			return selectedPages;
		}

		/// <summary>
		/// Maps a 1-based preview number to a content index; for the default range page 1 gives 0.
		/// For Current, every preview number maps to the current page.
		/// </summary>
		int GetContentPageIndex(int pageNumber) {
			var range = _customOption.PrintRange;

			switch (range) {
				case PrintRange.Current:

					PrintTargetInformaion targetInformation;
					if(_targetInformationHolder.TryGetValue(out targetInformation)) {
						return targetInformation.CurrentPageIndex;
					}
					
					return 0;

				case PrintRange.SelectRange:

					var selectedPages = _customOption.PageSelection;

					if (selectedPages == null) {
						return 0;
					}

					var list = selectedPages.ToList();
					if(list.Count <= 0) {
						return 0;
					}

					// Assumes pageNumber is at most the selection's count, which GetPrintPageCount
					// reports as the preview count.
					var index = pageNumber - 1;
					
					return list[index];

				default:
					return pageNumber - 1;
			}

		}

		/// <summary>
		/// Current always gives 1. A null or empty selection also gives 1, so preview still shows
		/// one page, which GetContentPageIndex maps to index 0.
		/// </summary>
		public int GetPrintPageCount() {
			var range = _customOption.PrintRange;
			switch (range) {
				case PrintRange.Current:
					return 1;

				case PrintRange.SelectRange:

					var selectedPages = _customOption.PageSelection;
					if (selectedPages == null) {
						return 1;
					}

					return Math.Max(1, selectedPages.Count());
					
				default:
					return this.TotalPageCount;
			}
		}

		/// <summary>
		/// Asks the document to rebuild its preview so that changed options are used.
		/// </summary>
		public void InvalidatePreview() {
			if (_isDisposed) return;

			_document.InvalidatePreview();
		}

		/// <summary>
		/// Holds the settings the callers change; the event handlers read them each time they run.
		/// </summary>
		sealed class PrintCustomOption {

			public PrintCustomOption() {
				this.Clear();
			}

			public bool IsContentLayoutAdjusting { get; set; }

			public PrintRange PrintRange { get; set; }

			public IEnumerable<int> PageSelection { get; set; }

			/// <summary>
			/// Restores the defaults by parsing the option names "On" and "All" through
			/// PrintCustomOptionDefine.
			/// </summary>
			public void Clear() {
				this.IsContentLayoutAdjusting = PrintCustomOptionDefine.ContentLayoutAdjusting.Parse("On");
				this.PrintRange = PrintCustomOptionDefine.PrintRange.Parse("All");
				// A null selection makes AddPages add nothing under SelectRange, while preview
				// still counts one page.
				this.PageSelection = null;
			}

		}

	}
}
