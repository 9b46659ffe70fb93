/*
 * Declares the map card editor: a card id, an active flag, the initial MapLayout, and a plain
 * cancel command. Submit and copy are typed IAsyncCommand<MapViewCommandParameter>, so callers
 * pass the map view's state as the command parameter.
 */
using DravoNia.UI;
using QuataTix.Logic.Models.Cards.Contents;
using System;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>地図表示コンテンツの内容表示、編集を行うコンポーネントを定義する</summary>
    public interface IMapCardBrowserDialogViewModel
        : IDialogSource
    {
        /// <summary>
        /// A Guid, the same id type that IWebCardBrowserDialogViewModel.CardId uses.
        /// </summary>
        Guid CardId { get; }

        /// <summary>当該コンポーネントが表示状態であることを取得する</summary>
        bool IsActive { get; }

        /// <summary>地図表示の初期状態を取得する。地図領域クリックで適用される状態表示が得られる。</summary>
        MapLayout InitialLayout { get; }

        /// <summary>地図の表示状態を反映する。</summary>
        IAsyncCommand<MapViewCommandParameter> SubmitCommand { get; }

        /// <summary>編集を中止して、呼出し元に返る</summary>
        ICommand CancelCommand { get; }

        /// <summary>情報共有の成功を返す</summary>
        IAsyncCommand<MapViewCommandParameter> CopyCommand { get; }
    }
}
