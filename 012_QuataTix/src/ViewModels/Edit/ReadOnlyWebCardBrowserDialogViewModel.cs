/*
 * Shows a web page card in a browser dialog that cannot change the card. ShowDialogAsync stores
 * the card and picks a starting URI, which is the service's default page when the card has no URI,
 * and otherwise the card's own URI. GoHome resets the URI to that default page. Submit simply
 * closes the dialog as confirmed when a card is present. OnReleaseDialogAsync clears the card, so
 * CardId is valid only while a dialog is showing.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using System.Windows.Input;
using QuataTix.Services;
using QuataTix.ViewModels.Cards;


namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// WebAppのカードの閲覧を行うための <see cref="IDialogSource"/> の実装クラスです。
    /// </summary>
    /// <remarks>
    /// 読み取り専用のオペレーションに対応します。
    /// </remarks>
    public sealed class ReadOnlyWebCardBrowserDialogViewModel : DialogSource, IWebCardBrowserDialogViewModel
    {
        /// <summary>
        /// <see cref="ReadOnlyWebCardBrowserDialogViewModel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public ReadOnlyWebCardBrowserDialogViewModel(ISafeCommandFactory safeCommandFactory, IWebBrowseInformationService webBrowseInformationService)
        {
            _webBrowseInformationService = webBrowseInformationService;
            // A new ProcessState is created for each instance and shared by the submit, home and
            // cancel commands.
            var state = new ProcessState();
            this.SubmitCommand = safeCommandFactory.FromAsyncHandler<WebViewCaptureCommandParameter>(state, this.FinishAsync);
            this.GoHomeCommand = safeCommandFactory.FromSyncHandler(state, this.GoHome);
            this.CancelCommand = safeCommandFactory.FromSyncHandler(state, this.Cancel);
        }

        /// <summary>
        /// <see cref="ReadOnlyWebCardBrowserDialogViewModel"/> を表示します。
        /// </summary>
        /// <returns>
        /// この非同期操作のオブジェクト。
        /// </returns>
        public Task ShowDialogAsync(WebPageCardViewModel webPageCard)
        {
            return this.ShowDialogAsync(() =>
            {
                _webPageCard = webPageCard;
                
                // An empty card URI would give the browser nothing to load, so the default page
                // from the service is used instead.
                this.Uri = _webPageCard.IsUriEmpty
                    ? _webBrowseInformationService.GetDefaultPageUri()
                    : _webPageCard.Content.Uri;
            });
        }

        protected override Task OnReleaseDialogAsync()
        {
            _webPageCard = null;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Nothing is written back because the dialog is read-only; the capture parameter is
        /// ignored and a completed task is returned either way.
        /// </summary>
        private Task FinishAsync(WebViewCaptureCommandParameter parameter)
        {
            // A released or never-shown dialog has no card, so it cancels rather than confirms.
            if (_webPageCard == null)
            {
                this.Cancel();
                return Task.Delay(0);
            }

            this.Submit();
            return Task.Delay(0);
        }

        /// <summary>
        /// このビューモデルが読み取り専用かどうかを取得します。
        /// </summary>
        public bool IsReadOnly
            => true;

        /// <summary>
        /// <see cref="ReadOnlyWebCardBrowserDialogViewModel"/> の値を確定するためのコマンドと振る舞いを取得します。
        /// パラメーターとしてWebBrowserインスタンスが渡されます。
        /// </summary>
        public IAsyncCommand<WebViewCaptureCommandParameter> SubmitCommand { get; }

        /// <summary>
        /// <see cref="ReadOnlyWebCardBrowserDialogViewModel"/> を取消すためのコマンドと振る舞いを取得します。
        /// パラメーターにWebBrowserインスタンスが渡されます。
        /// </summary>
        public ICommand CancelCommand { get; }

        private void GoHome()
        {
            this.Uri = _webBrowseInformationService.GetDefaultPageUri();
        }

        /// <summary>
        /// <see cref="ReadOnlyWebCardBrowserDialogViewModel"/> のホームページに遷移するためのコマンドと振る舞いを取得します。
        /// </summary>
        public ICommand GoHomeCommand { get; }

        /// <summary>
        /// <see cref="ReadOnlyWebCardBrowserDialogViewModel"/> のURLを取得または設定します。
        /// </summary>
        public Uri Uri
        {
            get { return _uri; }
            // SetProperty raises change notification, so the bound browser navigates whenever the
            // initializer or GoHome assigns a new value.
            set { this.SetProperty(ref _uri, value); }
        }

        /// <summary>
        /// <see cref="ReadOnlyWebCardBrowserDialogViewModel"/> のキャプチャを取得/保持するためのコマンドと振る舞いを取得します。
        /// </summary>
        public IAsyncCommand<WebViewCaptureCommandParameter> CopyCommand { get; }

        /// <summary>
        /// 対象のカードのIDを取得します。
        /// </summary>
        public Guid CardId
            => _webPageCard.Id;

        /// <summary>
        /// 指定のキーワードで検索を行うURIを取得します。
        /// </summary>
        public Uri BuildSearchQuery(string keyword)
            => _webBrowseInformationService.BuildSearrchQuery(keyword);

        private readonly IWebBrowseInformationService _webBrowseInformationService;
        private WebPageCardViewModel _webPageCard;
        private Uri _uri;
    }
}
