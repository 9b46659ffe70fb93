/*
 * Bindable state for one list row: text, sub-text, check mark, click command and flags, each
 * raising property change through SetProperty. A change to IsSelected also notifies the injected
 * change source, so an owner can react to selection changes.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.Common
{
    public class ListItemViewModel : BindableBase, IListItemViewModel
    {
        private readonly IChangedEventSource _changedEventSource;

        private bool _isSelected;

        private bool _canSelecting;

        private bool _isCommand;
        private bool _hasNext;
        private bool _isItemChecked;
        private string _itemSubText;
        private string _itemText;

        /// <summary>
        /// changedEventSource must not be null, because the IsSelected setter calls it without a
        /// check whenever the value changes.
        /// </summary>
        public ListItemViewModel(IBooleanViewModel isSelecting, IChangedEventSource changedEventSource)
        {
            _changedEventSource = changedEventSource;
            IsSelecting = isSelecting;
        }

        public ListItemViewModel()
            : this(BooleanViewModel.FalseValue, ChangedEventSources.Empty)
        {
        }

        public ICommand ClickCommand { get { return _clickCommand; } set { SetProperty(ref _clickCommand, value); } }
        private ICommand _clickCommand; // itemクリック時のcommand
        public string ItemText  // 項目のテキスト
        { get { return _itemText; } set { SetProperty(ref _itemText, value); } }
        public string ItemSubText  // 項目のサブテキスト
        { get { return _itemSubText; } set { SetProperty(ref _itemSubText, value); } }
        public bool IsItemChecked  // チェックマークがついているかどうか
        { get { return _isItemChecked; } set { SetProperty(ref _isItemChecked, value); } }
        public bool HasNext // コレクションの続き
        { get { return _hasNext; } set { SetProperty(ref _hasNext, value); } }
        public bool IsCommand
        { get { return _isCommand; } set { SetProperty(ref _isCommand, value); } }
        /// <summary>
        /// The IsSelecting object is set once at construction; only the value it holds can vary.
        /// </summary>
        public IBooleanViewModel IsSelecting { get; private set; }
        public bool CanSelecting { get { return (_canSelecting); } set { SetProperty(ref _canSelecting, value); } }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The change source is notified only when SetProperty reports a change, so
                // assigning the same selection twice notifies it once.
                if (SetProperty(ref _isSelected, value))
                {
                    _changedEventSource.NotifyChanged();
                }
            }
        }
    }
}
