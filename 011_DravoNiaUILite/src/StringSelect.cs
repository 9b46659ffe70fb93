/*
 * Chooses between two strings by a bool: whenever Condition, TrueValue or FalseValue changes,
 * Result becomes TrueValue when Condition is true and FalseValue otherwise. All three inputs share
 * one change callback, so Result follows the latest values, but it stays at its default null until
 * one of them changes.
 */
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 条件値により文字列を選択する静的コントロールです．
    /// </summary>
    public sealed class StringSelect
        : DependencyObject
    {
        /// <summary>
        /// 条件値を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register(
                nameof(Condition),
                typeof(bool),
                typeof(StringSelect),
                new PropertyMetadata(false, OnOperandPropertyChanged));

        /// <summary>
        /// 真と判定されるときの結果値を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty TrueValueProperty =
            DependencyProperty.Register(
                nameof(TrueValue),
                typeof(string),
                typeof(StringSelect),
                new PropertyMetadata(null, OnOperandPropertyChanged));

        /// <summary>
        /// 偽と判定されるときの結果値を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty FalseValueProperty =
            DependencyProperty.Register(
                nameof(FalseValue),
                typeof(string),
                typeof(StringSelect),
                new PropertyMetadata(null, OnOperandPropertyChanged));

        /// <summary>
        /// プロパティ変更で呼び出されるハンドラです．
        /// </summary>
        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered from the sender; other owner
            // types are ignored.
            StringSelect caller = d as StringSelect;
            if (caller != null)
                caller.OnOperandChanged(e);
        }

        /// <summary>
        /// プロパティ変更で必ずが呼び出されるハンドラです．
        /// </summary>
        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            // E.g. Condition false, TrueValue "On", FalseValue "Off" gives "Off"; setting
            // Condition true then gives "On". A null chosen value makes Result null.
            Result = Condition ? TrueValue : FalseValue;
        }

        /// <summary>
        /// 条件を取得または設定します．
        /// </summary>
        public bool Condition
        {
            // A change in Condition recomputes Result through the shared callback; setting the
            // same value again raises no change.
            get
            {
                return (bool)GetValue(ConditionProperty);
            }
            set
            {
                SetValue(ConditionProperty, value);
            }
        }

        /// <summary>
        /// 真と判定されると結果値として選択される値を取得または設定します．
        /// </summary>
        public string TrueValue
        {
            // Changing TrueValue updates Result even while Condition is false; the result stays
            // FalseValue in that case.
            get
            {
                return (string)GetValue(TrueValueProperty);
            }
            set
            {
                SetValue(TrueValueProperty, value);
            }
        }

        /// <summary>
        /// 偽と判定されると結果値として選択される値を取得または設定します．
        /// </summary>
        public string FalseValue
        {
            get
            {
                return (string)GetValue(FalseValueProperty);
            }
            set
            {
                SetValue(FalseValueProperty, value);
            }
        }

        /// <summary>
        /// <see cref="Condition"/>の値により選択された結果値を提供するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register(
                nameof(Result),
                typeof(string),
                typeof(StringSelect),
                new PropertyMetadata(null));

        /// <summary>
        /// <see cref="Condition"/>の値により選択された結果値を取得します．
        /// </summary>
        public string Result
        {
            get
            {
                return (string)GetValue(ResultProperty);
            }
            // Private setter: Result is output only and is written only by OnOperandChanged.
            private set
            {
                SetValue(ResultProperty, value);
            }
        }
    }
}
