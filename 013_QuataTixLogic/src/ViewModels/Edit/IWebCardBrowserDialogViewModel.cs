/*
 * Declares the web page card editor: a settable Uri, a read-only flag, a card id, home and cancel
 * commands, and async submit and copy commands that take a WebViewCaptureCommandParameter.
 * BuildSearchQuery turns a keyword string into a Uri.
 */
using DravoNia.UI;
using QuataTix.Logic.Services;
using System;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>外部 WEB ページ表示、編集を行うコンポーネントを定義する</summary>
    public interface IWebCardBrowserDialogViewModel
    : IDialogSource
    {
        /// <summary>冗長な Vectar を使わずに Uri を設定することを伝えるフラグ</summary>
        bool IsReadOnly { get; }

        /// <summary>WebView の状態を反映する。</summary>
        IAsyncCommand<WebViewCaptureCommandParameter> SubmitCommand { get; }

        /// <summary>編集を中止して、呼出し元に返る</summary>
        ICommand CancelCommand { get; }

        /// <summary>ホームボタン</summary>
        ICommand GoHomeCommand { get; }

        /// <summary>閲覧情報を取得、設定する。</summary>
        Uri Uri { get; set; }

        /// <summary>情報共有の成功を返す</summary>
        IAsyncCommand<WebViewCaptureCommandParameter> CopyCommand { get; }

        /// <summary>
        /// A Guid, matching the map editor's CardId type.
        /// </summary>
        Guid CardId { get; }

        /// <summary>
        /// Returns the Uri built from the keyword; nothing in the signature assigns it to Uri.
        /// </summary>
        Uri BuildSearchQuery(String keyword);
    }
}
