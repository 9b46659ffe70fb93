using System;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The text card presets: a tap runs SelectCommand and raises Selected.
    /// </summary>
    public sealed class TextCardPresetView : Control
    {
        public static readonly DependencyProperty SelectCommandProperty =
            DependencyProperty.Register(nameof(SelectCommand), typeof(ICommand), typeof(TextCardPresetView), new PropertyMetadata(null));

        public ICommand SelectCommand
        {
            get { return (ICommand)GetValue(SelectCommandProperty); }
            set { SetValue(SelectCommandProperty, value); }
        }

        public event EventHandler Selected;

        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            var command = SelectCommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
            Selected?.Invoke(this, EventArgs.Empty);
        }
    }
}
