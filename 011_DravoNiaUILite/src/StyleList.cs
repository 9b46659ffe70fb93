using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;

namespace DravoNia.UI.Lite
{
    [ContentProperty(Name = "Styles")]
    public sealed class StyleList
        : DependencyObject, IValueConverter
    {
        public StyleList()
        {
            Styles = new List<Style>();
        }

        /// <summary>
        /// <see cref="Convert"/> メソッドで返されるスタイルノクロクションを取得または設定します．
        /// </summary>
        public List<Style> Styles
        {
            get;
            set;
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
            // Styles has a public setter and can be replaced with null, in which case every value
            // converts to null.
            if (Styles == null)
                return null;

            // Only a boxed int is accepted as an index. Other types, null, and indexes outside 0
            // to Count-1 give null. For example, 3 with three styles gives null.
            if (value is int)
            {
                int index = (int)value;
                if (index < 0 || Styles.Count <= index)
                    return null;

                return Styles?[index];
            }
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
            throw new NotImplementedException();
        }
    }
}
