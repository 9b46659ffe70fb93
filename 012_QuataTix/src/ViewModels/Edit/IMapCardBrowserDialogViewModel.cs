/*
 * Dialog source for editing a map card: it reports the target card id, whether the browser is
 * active and the layout to start from. It offers async submit and copy commands that take a
 * MapViewCommandParameter, plus a plain cancel command.
 */
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using System;
using System.Windows.Input;

namespace QuataTix.ViewModels.Edit
{
    public interface IMapCardBrowserDialogViewModel : IDialogSource
    {
        // 対象カードのカードID
        Guid CardId { get; }

        // 現在開いているブラウザの状態
        bool IsActive { get; }

        // ブラウザを開いたときのレイアウト
        MapLayout InitialLayout { get; }

        // ビュー実装側では、描画完了の応答を WebView.NavigateToStringAsync の戻り値で実施します
        IAsyncCommand<MapViewCommandParameter> SubmitCommand { get; }

        // ビュー実装側では、focus out を実施します
        ICommand CancelCommand { get; }

        // ビュー実装側では、描画完了の応答を WebView.NavigateToStringAsync の戻り値で実施します
        IAsyncCommand<MapViewCommandParameter> CopyCommand { get; }
    }
}
