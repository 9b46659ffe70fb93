/*
 * A ManualToggleButton subclass that adds a Label string dependency property, null by default,
 * alongside the inherited Content. It sets its default style key in the constructor, and only the
 * style decides how the label is shown.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace QuataTix.UI.Controls
{
    /// <summary>
    /// その下にラベル テキストが隠して用意された丸いスイッチ ボタンです。
    /// <see cref="Content" /> プロパティがそのまま丸い部分に据えられます。
    /// </summary>
    public class LabeledManualToggleButton
        : ManualToggleButton
    {
        #region Label -- 依存関係プロパティ

        /// <summary>
        /// <see cref="Label" /> 依存関係のプロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty LabelProperty
            = DependencyProperty.Register(
                "Label",
                typeof(string),
                typeof(LabeledManualToggleButton),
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

        public LabeledManualToggleButton()
        {
            // Points the default style key at ToggleButton, so the control takes the style
            // registered for ToggleButton rather than one keyed by this class.
            this.DefaultStyleKey = typeof(ToggleButton);
        }
    }
}
