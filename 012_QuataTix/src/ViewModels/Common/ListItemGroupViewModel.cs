using System.Collections.Generic;
using System.Linq;

namespace QuataTix.ViewModels.Common
{
    /// <summary>
    /// コントロールのグループ項目のビューモデルです。
    /// </summary>
    public sealed class ListItemGroupViewModel : IListItemGroupViewModel
    {
        #region フィールド

        /// <summary>
        /// 扱う項目です。
        /// </summary>
        private readonly List<IListItemViewModel> _items;

        #endregion

        #region 初期化

        /// <summary>
        /// 指定した見出しと関係付けられた項目により
        /// <see cref="ListItemGroupViewModel"/> を生成します。
        /// </summary>
        /// <param name="headerText">見出し</param>
        /// <param name="items">項目を格納しているコレクション</param>
        /// <returns><see cref="ListItemGroupViewModel"/></returns>
        public static IListItemGroupViewModel Create(string headerText, List<IListItemViewModel> items)
        {
            return new ListItemGroupViewModel(headerText, items);
        }

        /// <summary>
        /// 指定したコレクションにより <see cref="ListItemGroupViewModel"/> を生成します。
        /// </summary>
        /// <param name="items">項目を格納しているコレクション</param>
        /// <returns><see cref="ListItemGroupViewModel"/></returns>
        public static IListItemGroupViewModel Create(List<IListItemViewModel> items)
        {
            return new ListItemGroupViewModel(items);
        }

        /// <summary>
        /// 指定した見出しにより <see cref="ListItemGroupViewModel"/> を生成します。
        /// </summary>
        /// <param name="headerText">見出し</param>
        /// <returns><see cref="ListItemGroupViewModel"/></returns>
        public static IListItemGroupViewModel Create(string headerText)
        {
            return new ListItemGroupViewModel(headerText);
        }

        /// <summary>
        /// 指定した値により <see cref="ListItemGroupViewModel"/> を初期化します。
        /// </summary>
        /// <param name="headerText">見出し</param>
        /// <param name="items">項目を格納しているコレクション</param>
        private ListItemGroupViewModel(string headerText, List<IListItemViewModel> items)
        {
            HeaderText = headerText;
            // The list passed in is held as is and not copied. Changes the caller makes later, and
            // AddItem calls, therefore affect the same list.
            _items = items;
        }

        /// <summary>
        /// 指定した項目リストにより <see cref="ListItemGroupViewModel"/> を初期化します。
        /// </summary>
        /// <param name="courses">項目</param>
        private ListItemGroupViewModel(List<IListItemViewModel> courses)
            : this(string.Empty, courses)
        {
        }

        /// <summary>
        /// 指定した見出しにより <see cref="ListItemGroupViewModel"/> を初期化します。
        /// </summary>
        /// <param name="headerText">グループ見出し</param>
        private ListItemGroupViewModel(string headerText)
            : this(headerText, new List<IListItemViewModel>())
        {
        }

        /// <summary>
        /// <see cref="ListItemGroupViewModel"/> を初期化します。
        /// </summary>
        public ListItemGroupViewModel()
            : this(string.Empty)
        {
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 見出しを取得します。
        /// </summary>
        public string HeaderText { get; }

        /// <summary>
        /// グループに属するアイテムのビューモデルのコレクションを取得します。
        /// </summary>
        public IEnumerable<IListItemViewModel> Items => _items;

        #endregion

        #region メソッド

        /// <summary>
        /// 項目を追加します。
        /// </summary>
        /// <param name="course">追加する項目</param>
        public void AddItem(IListItemViewModel course)
        {
            _items.Add(course);
        }

        /// <summary>
        /// グループにコマンド項目が含まれているかを取得します。
        /// </summary>
        public bool HasCommand => _items.Any(it => it.IsCommand);

        #endregion
    }
}
