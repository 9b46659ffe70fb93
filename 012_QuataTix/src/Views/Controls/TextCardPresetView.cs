using System;
using System.Windows.Input;
using QuataTix.ViewModels.Edit;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The text card presets: a tap on one runs SelectCommand with its TextCardTemplate and raises
    /// Selected. The presets are the items of the default template.
    /// </summary>
    public sealed class TextCardPresetView : Control
    {
        public static readonly DependencyProperty SelectCommandProperty =
            DependencyProperty.Register(nameof(SelectCommand), typeof(ICommand), typeof(TextCardPresetView), new PropertyMetadata(null));

        public TextCardPresetView()
        {
            DefaultStyleKey = typeof(TextCardPresetView);
        }

        public ICommand SelectCommand
        {
            get { return (ICommand)GetValue(SelectCommandProperty); }
            set { SetValue(SelectCommandProperty, value); }
        }

        public event EventHandler Selected;

        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            // A tap outside the presets selects nothing.
            var template = (e.OriginalSource as FrameworkElement)?.DataContext as TextCardTemplate;
            if (template == null)
            {
                return;
            }
            var command = SelectCommand;
            if (command != null && command.CanExecute(template))
            {
                command.Execute(template);
            }
            Selected?.Invoke(this, EventArgs.Empty);
        }
    }
}
