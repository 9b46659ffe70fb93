using System.Windows.Input;
using Windows.UI.Xaml.Controls;
namespace QuataTix.ViewModels.Common
{
    /// <summary>
    /// Nearby Servers を読み込むときに使うページの ViewModel
    /// </summary>
    public interface ISuggestionPageViewModel : IPageContentViewModel
    {
        /// <summary>
        /// デバイス名を読み込む対象のサーバーのデバイス名
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// サーバーを読み込む処理を始めるコマンド
        /// </summary>
        ICommand SubmitCommand { get; }

        /// <summary>
        /// Search Box のサーバーリストを更新する
        /// </summary>
        void ProvideSuggestion(SearchBoxSuggestionsRequestedEventArgs args);
    }
}
