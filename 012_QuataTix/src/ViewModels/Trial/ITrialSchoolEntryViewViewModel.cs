/*
 * Multi-page dialog for trial school registration. PageIndex holds the page, next and back move
 * between pages, register submits Entry, and the country and state commands fill the two combo box
 * views. Visibility flags drive the cancel, back and next buttons. Two highlight flags mark errors
 * on the first or second page after a move, and RegisteringState is tracked apart from
 * ProcessState.
 */
using System.Windows.Input;
using DravoNia.UI;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;

namespace QuataTix.ViewModels.Trial
{
    public interface ITrialSchoolEntryViewViewModel : IDialogSource
    {
        // 全体の処理状況
        ProcessState ProcessState { get; }

        // 画面操作: キャンセル
        ICommand CancelCommand { get; }

        // 画面操作: 次ページ
        ICommand NextCommand { get; }

        // 画面操作: 前ページ
        ICommand BackCommand { get; }

        // 画面操作: 新規登録・保存
        ICommand RegisterCommand { get; }

        // 画面操作: 国情報取得
        ICommand ListCountriesCommand { get; }

        // 画面操作: 州情報取得
        ICommand ListStatesCommand { get; }

        // 現在表示しているページ番号
        int PageIndex { get; }

        // バインド用プロパティ
        ITrialSchoolEntryViewModel Entry { get; }

        // キャンセルボタンを表示するかどうか
        bool IsVisibleCancelButton { get; }

        // 戻るボタンを表示するかどうか
        bool IsVisibleBackButton { get; }

        // 次へボタンを表示するかどうか
        bool IsVisibleNextButton { get; }

        // 国のリストを表示するコンボボックスのビュー
        ICollectionView CoutriesView { get; }

        // 州のリストを表示するコンボボックスのビュー
        ICollectionView StatesView { get; }

        // 次へボタン押下後、一ページ目にエラーがあったかどうか。
        bool HighlightFirstPageError { get; }

        // 戻るボタン押下後、二ページ目にエラーがあったかどうか。
        bool HighlightSecondPageError { get; }

        // 登録処理に関する状況
        ProcessState RegisteringState { get; }
    }
}
