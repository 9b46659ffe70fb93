using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;

namespace QuataTix.ViewModels.Common
{
    /// <summary>
    /// <see cref="MaterialBoxItemView"/> のビューモデルです。
    /// </summary>
    public sealed class ListItemViewModel<TTag> : ListItemViewModel, IListItemViewModel<TTag>
    {
        /// <summary>
        /// 指定した変更イベントソースで初期化します。
        /// </summary>
        /// <param name="changedEventSource">変更イベントソース</param>
        public ListItemViewModel(IChangedEventSource changedEventSource)
            : base(changedEventSource)
        {
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        public ListItemViewModel()
        {
        }

        /// <summary>
        /// タグを取得または設定します。
        /// </summary>
        public TTag Tag { get; set; }
    }
}
