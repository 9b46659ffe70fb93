/*
 * Backs a web browser dialog that shows a web page card without letting it be changed: IsReadOnly
 * is always true, and submitting only closes the dialog. ShowDialogAsync stores the card and picks
 * the starting URI. The commands then act on that state, and releasing the dialog clears the card.
 * Search queries and the home page both come from the web browse information service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Services;
using QuataTix.Logic.ViewModels.Cards;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>Webブラウザダイアログビューモデル(読み取り専用)。</summary>
    public sealed class ReadOnlyWebCardBrowserDialogViewModel : DialogSource, IWebCardBrowserDialogViewModel
    {
        /// <summary>Web閲覧情報サービス。</summary>
        private readonly IWebBrowseInformationService _webBrowseInformationService;

        /// <summary>Webページカード。</summary>
        private WebPageCardViewModel _webPageCard;

        /// <summary>ページURI。</summary>
        private Uri _uri;

        /// <summary>コンストラクター。</summary>
        /// <param name="safeCommandFactory">安全コマンド作成インターフェイス。</param>
        /// <param name="webBrowseInformationService">Web参照情報サービス。</param>
        public ReadOnlyWebCardBrowserDialogViewModel(ISafeCommandFactory safeCommandFactory, IWebBrowseInformationService webBrowseInformationService)
        {
            _webBrowseInformationService = webBrowseInformationService;

            // All three commands are built with this one ProcessState instance, so they share one
            // processing state instead of each having its own.
            var processState = new ProcessState();
            this.SubmitCommand = safeCommandFactory.FromAsyncHandler<WebViewCaptureCommandParameter>(processState, this.FinishAsync);
            this.GoHomeCommand = safeCommandFactory.FromSyncHandler(processState, this.GoHome);
            this.CancelCommand = safeCommandFactory.FromSyncHandler(processState, this.Cancel);
        }


        /// <summary>差し替え対象のカードをセットして初期化を行いダイアログを表示します。</summary>
        /// <param name="webPageCard">差し替え対象のWebカード。</param>
        /// <returns>ここでダイアログ表示が完了したかのTaskを返します。</returns>
        public Task ShowDialogAsync(WebPageCardViewModel webPageCard)
        {
            // The card and URI are set inside the callback handed to the base ShowDialogAsync, not
            // before that call.
            return this.ShowDialogAsync(() =>
            {
                _webPageCard = webPageCard;
                // A card with an empty URI opens the service's default page. Otherwise the page
                // stored in the card's content is shown.
                this.Uri = _webPageCard.IsUriEmpty
                            ? _webBrowseInformationService.GetDefaultPageUri()
                            : _webPageCard.Content.Uri;
            });
        }


        /// <summary>コンテキストを解放します。</summary>
        protected override Task OnReleaseDialogAsync()
        {
            // FinishAsync checks this field later: once the card is dropped here, finishing
            // cancels instead of submitting.
            _webPageCard = null;
            return Task.FromResult(0);
        }

        /// <summary>ダイアログの終了要求コマンド時に実行するコールバックです。</summary>
        /// <param name="parameter">コマンドのパラメーター。</param>
        /// <returns>処理を待機するタスク。</returns>
        private Task FinishAsync(WebViewCaptureCommandParameter parameter)
        {
            // The only choice made is Cancel when no card is held and Submit otherwise. Either way
            // an already completed task is returned.
            if (_webPageCard == null)
            {
                this.Cancel();
                return Task.Delay(0);
            }

            this.Submit();
            return Task.Delay(0);
        }



        #region IWebCardBrowserDialogViewModelの実装

        /// <summary>読み取り専用か。</summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>完了コマンド。</summary>
        public IAsyncCommand<WebViewCaptureCommandParameter> SubmitCommand { get; private set; }

        /// <summary>キャンセルコマンド。</summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>デフォルトのURIに戻るコマンド。</summary>
        public ICommand GoHomeCommand { get; private set; }

        /// <summary>デフォルトのURIに戻るコマンドの実装メソッド。</summary>
        private void GoHome()
        {
            // Resets to the service's default page, the same URI a card with no URI opens with.
            // Setting Uri goes through SetProperty, so listeners are told of the new value.
            this.Uri = _webBrowseInformationService.GetDefaultPageUri();
        }

        /// <summary>ページのURI。</summary>
        public Uri Uri
        {
            get { return _uri; }
            set { this.SetProperty(ref _uri, value); }
        }

        /// <summary>差し替え用コマンド。</summary>
        public IAsyncCommand<WebViewCaptureCommandParameter> CopyCommand { get; private set; }

        /// <summary>対象のカードID。</summary>
        public Guid CardId
        {
            // Comes from the card stored by ShowDialogAsync.
            get { return _webPageCard.Id; }
        }

        /// <summary>検索クエリーを構築します。</summary>
        /// <param name="keyword">検索キーワード。</param>
        /// <returns>検索クエリーURI。</returns>
        public Uri BuildSearchQuery(string keyword)
        {
            // Delegates to the service, so the query format is defined there.
            return _webBrowseInformationService.BuildSearrchQuery(keyword);
        }

        #endregion
    }
}
