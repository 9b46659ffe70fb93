/*
 * Holds a single IKnownScreenRect for binding; assigning Value through SetProperty raises a change
 * notification when the new value differs.
 */
using Prism.Mvvm;

namespace QuataTix.UI.Transitions
{
    /// <summary>
    /// 領域情報を表すクラス。
    /// </summary>
    public sealed class KnownScreenRectProxy : BindableBase
    {
        /// <summary>
        /// 情報。
        /// </summary>
        private IKnownScreenRect _value;

        /// <summary>
        /// 情報を取得／設定する。
        /// </summary>
        public IKnownScreenRect Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }
    }
}
