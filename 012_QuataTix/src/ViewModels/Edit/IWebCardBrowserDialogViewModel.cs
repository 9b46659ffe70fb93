/*
 * Dialog source for a web page browser used for a web card. It has a settable Uri, a read-only
 * flag, home and cancel commands, async submit and copy commands that take a
 * WebViewCaptureCommandParameter, and a keyword-to-Uri search builder.
 */
using DravoNia.UI;
using System;
using System.Windows.Input;

namespace QuataTix.ViewModels.Edit
{
    public interface IWebCardBrowserDialogViewModel : IDialogSource
    {
        // ブラウザから移動ができるかどうか
        bool IsReadOnly { get; }

        // ビュー実装側では、描画完了の応答を WebView.NavigateToStringAsync の戻り値で実施します
        IAsyncCommand<WebViewCaptureCommandParameter> SubmitCommand { get; }

        // ビュー実装側では、focus out を実施します
        ICommand CancelCommand { get; }

        ICommand GoHomeCommand { get; }

        // ブラウザの表示URL
        Uri Uri { get; set; }

        // ビュー実装側では、描画完了の応答を WebView.NavigateToStringAsync の戻り値で実施します
        IAsyncCommand<WebViewCaptureCommandParameter> CopyCommand { get; }

        // 対象カードのカードID。コマンド発行時に指定する引数と同じもの
        Guid CardId { get; }

        Uri BuildSearchQuery(string keyword);
    }
}
