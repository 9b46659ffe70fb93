/*
 * A DependencyObject that carries a single ICommand in a dependency property, null until set,
 * giving bindings an object to store and read a command through.
 */
using System.Windows.Input;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class CommandProxy : DependencyObject
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandProxy), new PropertyMetadata(null));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
