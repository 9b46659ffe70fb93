/*
 * Bindable string that raises a change notice for HasValue, which is true for non-empty text,
 * whenever Value changes.
 */
namespace DravoNia.UI
{
    public sealed class StringViewModel : BindableBase, IStringViewModel
    {
        /// <summary>
        /// Shared instance whose value stays null, so HasValue is false.
        /// </summary>
        public static readonly IStringViewModel Emptry = new StringViewModel();

        private string _value;

        public bool HasValue
        {
            get { return !string.IsNullOrEmpty(_value); }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                // HasValue is derived from _value, so it is notified only when the set reports a
                // change.
                if (SetProperty(ref _value, value))
                {
                    // HasValue プロパティの状態変更
                    OnPropertyChanged("HasValue");
                }
            }
        }

        public void Clear()
        {
            Value = null;
        }
    }
}
