/*
 * Holds a boolean IsChecked and two content values, one for the checked case and one for the
 * normal case. The class itself has no switching logic, and none of its properties has a change
 * callback, so which content shows depends on the default style picked through DefaultStyleKey.
 * Child content written in XAML goes into Content because of the ContentProperty attribute.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 別の値の入ったプロパティが、true/false をベースにして、条件切替で変化するようなプロパティを定義するコントロールです。
    /// 値の切替えに伴い、表示内容が入れ替わることもできます。
    /// </summary>
    [ContentProperty(Name = "Content")]
    public sealed class Switch : Control
    {
        /// <summary>
        /// <see cref="IsCheckedProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof (bool), typeof (Switch), new PropertyMetadata(default(bool)));

        /// <summary>
        /// <see cref="CheckedContentProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty CheckedContentProperty = DependencyProperty.Register(
            "CheckedContent", typeof (object), typeof (Switch), new PropertyMetadata(null));

        /// <summary>
        /// <see cref="ContentProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof (object), typeof (Switch), new PropertyMetadata(null));

        /// <summary>
        /// チェックを有効にするかどうかを取得または設定します。
        /// </summary>
        public bool IsChecked
        {
            // A plain stored value; changing it runs no code in this class.
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// チェックが有効になっているばあいに表示するコンテンツを取得または設定します。
        /// </summary>
        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        /// <summary>
        /// 通常時に表示するコンテンツを取得または設定します。
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// <see cref="Switch"/> クラスのインスタンスを生成します。
        /// </summary>
        public Switch()
        {
            // Selects the default style keyed by Switch. Without a template a Control renders
            // nothing of its own, so CheckedContent and Content appear only through that style.
            DefaultStyleKey = typeof(Switch);
        }
    }
}
