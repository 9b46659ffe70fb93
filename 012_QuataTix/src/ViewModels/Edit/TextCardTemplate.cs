/*
 * Holds the foreground and background brushes used to style a text card's data template, as two
 * dependency properties that default to null. Because the class is a DependencyObject, both can be
 * set or bound from markup.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// テキストカードのデータテンプレートを定義するための設定を定めます。
    /// </summary>
    public sealed class TextCardTemplate : DependencyObject
    {
        /// <summary>
        /// 文字列カードの前面色の依存関係プロパティを取得します。
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            nameof(Foreground), typeof(SolidColorBrush), typeof(TextCardTemplate),
            new PropertyMetadata(null));
        /// <summary>
        /// 文字列カードの前面色を取得または設定します。
        /// </summary>
        public SolidColorBrush Foreground
        {
            // The stored value is cast back to SolidColorBrush, which the registered property type
            // allows; the result is null when nothing has been set.
            get { return (SolidColorBrush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// 文字列カードの背景色の依存関係プロパティを取得します。
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            nameof(Background), typeof(SolidColorBrush), typeof(TextCardTemplate),
            new PropertyMetadata(null));
        /// <summary>
        /// 文字列カードの背景色を取得または設定します。
        /// </summary>
        public SolidColorBrush Background
        {
            get { return (SolidColorBrush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
    }
}
