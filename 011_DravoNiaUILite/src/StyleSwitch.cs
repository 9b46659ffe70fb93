/*
 * Converts a bool binding source into one of two styles. The styles live in dependency properties,
 * so they can themselves be set from resources or bindings; the converter keeps no other state.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    public sealed class StyleSwitch
        : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Style returned for true; it is null by default, and Convert then yields null for true.
        /// </summary>
        public static readonly DependencyProperty CheckedStyleProperty =
            DependencyProperty.Register(
                nameof(CheckedStyle),
                typeof(Style),
                typeof(StyleSwitch),
                new PropertyMetadata(null));

        public Style CheckedStyle
        {
            get
            {
                return (Style)GetValue(CheckedStyleProperty);
            }
            set
            {
                SetValue(CheckedStyleProperty, value);
            }
        }

        /// <summary>
        /// Style returned for false; also null by default.
        /// </summary>
        public static readonly DependencyProperty UncheckedStyleProperty =
            DependencyProperty.Register(
                nameof(UncheckedStyle),
                typeof(Style),
                typeof(StyleSwitch),
                new PropertyMetadata(null));

        public Style UncheckedStyle
        {
            get
            {
                return (Style)GetValue(UncheckedStyleProperty);
            }
            set
            {
                SetValue(UncheckedStyleProperty, value);
            }
        }

        /// <summary>
        /// 指定された値を、バインディング ソースによって使用される値に変換します。
        /// </summary>
        /// <param name="value">バインディング ソースによって生成された値。</param>
        /// <param name="targetType">バインディング ターゲット プロパティの型。</param>
        /// <param name="parameter">使用するコンバーター パラメーター。</param>
        /// <param name="language">
        /// コンバーターで想定される言語。
        /// </param>
        /// <returns>変換された値。有効な変換ではない場合は null。</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed bool is accepted; true selects CheckedStyle and false selects
            // UncheckedStyle.
            if (value is bool)
            {
                return
                    ((bool)value) ?
                        this.CheckedStyle :
                        this.UncheckedStyle
                        ;
            }
            // Null or any non-bool input, such as an int 1 or the string "True", gives null
            // instead of a style.
            return null;
        }

        /// <summary>
        /// 指定された値を、バインディング ソースによって使用される値に変換します。
        /// </summary>
        /// <param name="value">バインディング ターゲットによって生成された値。</param>
        /// <param name="targetType">変換されたバインディング ソース オブジェクトの型。</param>
        /// <param name="parameter">使用するコンバーター パラメーター。</param>
        /// <param name="language">
        ///  コンバーターで想定される言語。
        /// </param>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Converting back is not supported; a binding that sends a target value back through
            // this converter gets NotImplementedException.
            throw new NotImplementedException();
        }
    }
}
