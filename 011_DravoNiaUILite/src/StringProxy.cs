using System;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// interop で String を受け渡ししたばあいのプロキシオブジェクト。
    /// </summary>
    public sealed class StringProxy : DependencyObject
    {
        /// <summary>
        /// <see cref="ValueProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof (string), typeof (StringProxy), new PropertyMetadata(null));

        /// <summary>
        /// 文字列値を取得または設定します。
        /// </summary>
        public string Value
        {
            get { return (string) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
