/*
 * Exposes the larger of two integers as a bindable Result. Each change to Value1 or Value2
 * recomputes Result from both current operands. Result is not recomputed when it is set directly,
 * so a direct assignment lasts only until the next operand change. With both operands defaulting
 * to 0, Result's default of 0 already matches their maximum.
 */
using System;
using System.Linq;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class IntMax : DependencyObject
    {
        /// <summary>
        /// Value1 and Value2 share one change callback, so either operand changing triggers the
        /// same recomputation.
        /// </summary>
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register(
                "Value1",
                typeof(int),
                typeof(IntMax),
                new PropertyMetadata(0, OnOperandPropertyChanged));

        public int Value1
        {
            get { return (int)GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register(
                "Value2",
                typeof(int),
                typeof(IntMax),
                new PropertyMetadata(0, OnOperandPropertyChanged));

        public int Value2
        {
            get { return (int)GetValue(Value2Property); }
            set { SetValue(Value2Property, value); }
        }

        private static void OnOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as IntMax;
            if (_this != null)
            {
            _this.OnOperandChanged(e);
            }
        }

        private void OnOperandChanged(DependencyPropertyChangedEventArgs e)
        {
            // Reads both operands after the change, so setting Value1 to -5 while Value2 is still
            // 0 gives Result 0.
            Result = Math.Max(Value1, Value2);
        }

        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register(
                "Result",
                typeof(int),
                typeof(IntMax),
                new PropertyMetadata(0));

        public int Result
        {
            get { return (int)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }
    }
}
