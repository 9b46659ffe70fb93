/*
 * Holds bindable state for one entry in a list control: text, subtext, check, command and
 * navigation flags, a click command and selection. Each setter goes through SetProperty, which
 * raises PropertyChanged only when the value differs. IsSelected is the one property that also
 * reports outward: a real change calls NotifyChanged on the change event source given at
 * construction. IsEnabled answers from the ItemCaps flags whether the item is usable in a given
 * list mode.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using Prism.Mvvm;
using System.Windows.Input;

namespace QuataTix.ViewModels.Common
{
    /// <summary>
    /// <see cref="MaterialBoxItemView"/> のビューモデルです。
    /// </summary>
    public class ListItemViewModel : BindableBase, IListItemViewModel, ICheckableItem
    {
        #region フィールド

        /// <summary>
        /// 変更イベントのソースです。
        /// </summary>
        private readonly IChangedEventSource _changedEventSource;

        /// <summary>
        /// 選択されているかどうかの値です。
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// These fields back the bindable properties below, and each is written only through
        /// SetProperty.
        /// </summary>
        private bool _isCommand;
        private bool _hasNext;
        private bool _isItemChecked;
        private string _itemSubText;
        private string _itemText;
        private ICommand _clickCommand;
        private bool _isChoice;
        #endregion

        #region 初期化

        /// <summary>
        /// 指定した変更イベントソースで初期化します。
        /// </summary>
        /// <param name="changedEventSource">変更イベントソース</param>
        public ListItemViewModel(IChangedEventSource changedEventSource)
        {
            _changedEventSource = changedEventSource;
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public ListItemViewModel()
            : this(ChangedEventSources.Empty)
        {
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Defaults to all four capability flags combined; IsEnabled reads this value, so narrowing
        /// it changes which selection modes allow the item.
        /// </summary>
        public CompatListViewItemCaps ItemCaps { get; set; } =
            CompatListViewItemCaps.Tap |
            CompatListViewItemCaps.CheckBox |
            CompatListViewItemCaps.InEdit |
            CompatListViewItemCaps.InSelect;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        public string ItemText
        {
            get { return _itemText; }
            set { SetProperty(ref _itemText, value); }
        }

        public string ItemSubText
        {
            get { return _itemSubText; }
            set { SetProperty(ref _itemSubText, value); }
        }

        public bool IsItemChecked
        {
            get { return _isItemChecked; }
            set { SetProperty(ref _isItemChecked, value); }
        }

        public bool HasNext
        {
            get { return _hasNext; }
            set { SetProperty(ref _hasNext, value); }
        }

        /// <summary>
        /// ListItemGroupViewModel.HasCommand reports true when any item in its group has this flag
        /// set.
        /// </summary>
        public bool IsCommand
        {
            get { return _isCommand; }
            set { SetProperty(ref _isCommand, value); }
        }

        public bool IsChoice
        {
            get { return _isChoice; }
            set { SetProperty(ref _isChoice, value); }
        }

        public bool IsEnabled(CompatListViewMode mode)
        {
            return ItemCaps.IsEnabled(mode.SelectionMode);
        }

        /// <summary>
        /// 選択されているかどうかの値を取得または設定します。
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // value twice notifies the source only once.
                if (SetProperty(ref _isSelected, value))
                {
                    _changedEventSource.NotifyChanged();
                }
            }
        }

        #endregion
    }
}
