/*
 * Dependency object that exposes one of two commands as Result, chosen by a Boolean Condition, so
 * a binding can switch which command it uses. Changes to Condition, TrueValue or FalseValue all
 * run the same static callback, which recomputes Result from the current values of all three.
 * Result has a private setter and no callback of its own. Until one of the three inputs changes,
 * Result keeps its registered default of null.
 */
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml;
namespace DravoNia.UI.Lite
{
    /// <summary>
    /// <see cref="CommandSelect.TrueValue"/> または <see cref="CommandSelect.FalseValue"/> から取得した
    /// 値を提示する機能を提供します。
    /// </summary>
    public sealed class CommandSelect : DependencyObject
    {
        /// <summary>
        /// <see cref="Condition"/> プロパティを識別する識別子。
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register(
            "Condition",
            typeof(bool),
            typeof(CommandSelect),
            new PropertyMetadata(false, new PropertyChangedCallback(OnOperandPropertyChanged)));
        /// <summary>
        /// <see cref="TrueValue"/> プロパティを識別する識別子。
        /// </summary>
        public static readonly DependencyProperty TrueValueProperty =
            DependencyProperty.Register(
            "TrueValue",
            typeof(ICommand),
            typeof(CommandSelect),
            new PropertyMetadata(null, new PropertyChangedCallback(OnOperandPropertyChanged)));
        /// <summary>
        /// <see cref="FalseValue"/> プロパティを識別する識別子。
        /// </summary>
        public static readonly DependencyProperty FalseValueProperty =
            DependencyProperty.Register(
            "FalseValue",
            typeof(ICommand),
            typeof(CommandSelect),
            new PropertyMetadata(null, new PropertyChangedCallback(OnOperandPropertyChanged)));
        /// <summary>
        /// <see cref="Result"/> プロパティを識別する識別子。
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register(
            "Result",
            typeof(ICommand),
            typeof(CommandSelect),
            new PropertyMetadata(null));
        /// <summary>
        /// 選択の条件を表す値を取得または設定します。
        /// </summary>
        public bool Condition
        {
            get
            {
                return (bool)this.GetValue(ConditionProperty);
            }
            set
            {
                this.SetValue(ConditionProperty, value);
            }
        }
        /// <summary>
        /// 条件が真の場合に提示される値を取得または設定します。
        /// </summary>
        public ICommand TrueValue
        {
            get
            {
                return (ICommand)this.GetValue(TrueValueProperty);
            }
            set
            {
                this.SetValue(TrueValueProperty, value);
            }
        }
        /// <summary>
        /// 条件が偽の場合に提示される値を取得または設定します。
        /// </summary>
        public ICommand FalseValue
        {
            get
            {
                return (ICommand)this.GetValue(FalseValueProperty);
            }
            set
            {
                this.SetValue(FalseValueProperty, value);
            }
        }
        /// <summary>
        /// <see cref="Condition"/> に設定されている値が反映された結果を取得します。
        /// </summary>
        public ICommand Result
        {
            get
            {
                return (ICommand)this.GetValue(ResultProperty);
            }
            // Private, so callers can read Result through this property but not assign it. It is
            // written only when an input changes.
            private set
            {
                this.SetValue(ResultProperty, value);
            }
        }
        /// <summary>
        /// Shared change callback for all three inputs. It does not look at which property changed
        /// and hands the work to the instance.
        /// </summary>
        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A sender that is not a CommandSelect is ignored.
            var calculation = d as CommandSelect;
            if (calculation != null)
            {
                calculation.OnOperandChanged(e);
            }
        }
        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            // Reads the current values of all three properties rather than e.NewValue, so one
            // routine serves every input. Example: with Condition false, setting TrueValue leaves
            // Result equal to FalseValue, and switching Condition to true then makes Result the
            // TrueValue command.
            this.Result = (this.Condition ? this.TrueValue : this.FalseValue);
        }
    }
}
