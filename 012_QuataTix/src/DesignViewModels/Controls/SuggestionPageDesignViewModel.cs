/*
 * Provides a suggestion page that returns empty texts with HasMessage false. The page holds one
 * settable Text value, has a null submit command and has a suggestion method that adds nothing to
 * the request.
 */
using QuataTix.ViewModels.Common;
using Windows.UI.Xaml.Controls;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed  class SuggestionPageDesignViewModel:ISuggestionPageViewModel
    {

        #region サジェスチョンページ呼び出し用プロパティ



        public string Title
        {
            // Every text on this page is empty and HasMessage is false, unlike the other
            // placeholders, which show sample strings.
            get { return string.Empty; }
        }

        public string Subtitle
        {
            get { return string.Empty; }
        }

        public bool HasMessage
        {
            get { return false; }
        }

        public string Message
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The only writable state: it starts null and keeps whatever a binding writes to it.
        /// </summary>
        public string Text
        {
            get;
            set;
        }


        /// <summary>
        /// Null, so submitting the text runs nothing.
        /// </summary>
        public ICommand SubmitCommand
        {
            get { return null; }
        }


        /// <summary>
        /// サジェスト生成用メソッド
        /// </summary>
        public void ProvideSuggestion(SearchBoxSuggestionsRequestedEventArgs args)
        {
            
        }
        #endregion

    }
}
