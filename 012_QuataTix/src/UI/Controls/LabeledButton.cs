/*
 * A Button with an added Label string dependency property, null by default, and its own default
 * style key. How the label and Content are shown is left to that style.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace QuataTix.UI.Controls
{
    /// <summary>
    /// その下にラベル テキストが隠して用意された丸いボタンです。
    /// <see cref="Content" /> プロパティがそのまま丸い部分に据えられます。
    /// </summary>
    public class LabeledButton
        : Button
    {
        #region Label -- 依存関係プロパティ

        /// <summary>
        /// <see cref="Label" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty LabelProperty
            = DependencyProperty.Register(
                "Label",
                typeof(string),
                typeof(LabeledButton),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// 隠しボタンのラベル テキストを取得または設定します。
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        #endregion

        public LabeledButton()
        {
            // Looks up the default style keyed by LabeledButton instead of Button.
            this.DefaultStyleKey = typeof(LabeledButton);
        }
    }
}
